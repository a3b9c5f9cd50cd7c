/*
 * Reads an animation clip from a local ES2 file into an AnimationResource and builds its Clip from
 * the parsed ClipData. The file starts with a bool flag; when it is false, three strings and the
 * curve data follow. OnLoaded is raised after the reader is disposed, whether or not curve data
 * was read.
 */
using System;
using BraraRo.IV.Common;
using System.Collections.Generic;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_Animation_ES_4_0 : LoadStrategy<AnimationResource>
    {
        public LoadStrategy_Animation_ES_4_0(Uri uri) : base(uri)
        {
        }

        public override void Load(AnimationResource resource, ContainerNode root)
        {
            using (var reader = ES2Reader.Create(Uri.UnescapeDataString(uri.AbsolutePath)))
            {
                // A true flag means no curve data follows, and the resource is left untouched.
                bool state = reader.Read<bool>();
                if (!state)
                {
                    Load(reader, resource);
                    resource.Clip = resource.ClipData.GetClip();
                }
            }
            Loaded();
        }

        /// <summary>
        /// The read order must mirror SaveStrategy_Animation_ES_4_0 exactly: three strings, a curve
        /// count, three string lists, then for each curve both wrap modes, a key count and four
        /// floats per key. With a count of 2 and key counts 3 and 1, 16 floats are read.
        /// </summary>
        protected void Load(ES2Reader reader, AnimationResource resource)
        {
            // These three values are read only to move past them; they are not checked.
            string resourceType = reader.Read<string>();
            string fileType = reader.Read<string>();
            string version = reader.Read<string>();

            // The saver writes RelativePaths.Count here, so this is both the curve count and the
            // expected length of each list.
            int Length = reader.Read<int>();
            resource.ClipData.RelativePaths = reader.ReadList<string>();
            resource.ClipData.Types = reader.ReadList<string>();
            resource.ClipData.PropertyNames = reader.ReadList<string>();
            resource.ClipData.Curves = new List<AnimationCurveData>();
            for (int i = 0; i < Length; i++)
            {
                resource.ClipData.Curves.Add(new AnimationCurveData());
                resource.ClipData.Curves[i].PostWrapMode = reader.Read<WrapMode>();
                resource.ClipData.Curves[i].PreWrapMode = reader.Read<WrapMode>();
                int KeyLength = reader.Read<int>();
                List<KeyframeData> keyFrameDatas = new List<KeyframeData>();
                for (int j = 0; j < KeyLength; j++)
                {
                    KeyframeData keyFrameData = new KeyframeData();
                    keyFrameData.Time = reader.Read<float>();
                    keyFrameData.Value = reader.Read<float>();
                    keyFrameData.InTangent = reader.Read<float>();
                    keyFrameData.OutTangent = reader.Read<float>();
                    keyFrameDatas.Add(keyFrameData);
                }
                resource.ClipData.Curves[i].Keys = keyFrameDatas.ToArray();
            }
        }

        /// <summary>
        /// Picks local resources by comparing the Uri scheme with "file".
        /// </summary>
        public static Predicate<IResourceNode> Match =
            resource => resource is AnimationResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.UriEscaped) == "file";
    }
}
