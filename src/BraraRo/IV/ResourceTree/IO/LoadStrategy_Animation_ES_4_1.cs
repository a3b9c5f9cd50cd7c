/*
 * Loads animation data written by SaveStrategy_Animation_ES_4_1: a header read by the inherited
 * ReadHeader, a bool flag, then curve data without the three strings that the 4.0 layout has.
 * Bytes always come through WWWBytesReader, whatever the scheme. The resource is chosen by its
 * Info rather than its Uri scheme.
 */
using System;
using System.IO;
using System.Collections.Generic;
using BraraRo.IV.Common;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_Animation_ES_4_1 : LoadStrategy_ES<AnimationResource>
    {
        public LoadStrategy_Animation_ES_4_1(Uri uri) : base(uri)
        {

        }

        public override void Load(AnimationResource resource, ContainerNode root)
        {
            Action<byte[]> action = (bytes) =>
            {
                using (ES2Reader reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    // The header must be consumed first because the saver writes it ahead of the
                    // flag; skipping it would shift every later read.
                    ReadHeader(reader);
                    bool state = reader.Read<bool>();
                    if (!state)
                    {
                        Load(reader, resource);
                        resource.Clip = resource.ClipData.GetClip();
                    }
                }
                Loaded();
            };
            Singleton<WWWBytesReader>.Instance.Load(uri, action);
        }

        /// <summary>
        /// The same curve layout as the 4.0 reader, starting directly at the curve count.
        /// </summary>
        protected void Load(ES2Reader reader, AnimationResource resource)
        {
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
        /// The saver sets Info to Available, "ANI", version 1 after writing, so a freshly saved
        /// resource satisfies this predicate.
        /// </summary>
        public static Predicate<IResourceNode> Match =
             resource => (resource is AnimationResource && resource.Info.state != ResourceState.Unexist && resource.Info.version == 1 && resource.Info.typeName == "ANI");
    }
}
