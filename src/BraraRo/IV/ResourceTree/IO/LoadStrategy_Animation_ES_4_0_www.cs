/*
 * Reads the same 4.0 layout as its base class, but from bytes handed to a callback by
 * WWWBytesReader instead of from a file path. Parsing, building the Clip and raising OnLoaded all
 * happen inside that callback.
 */
using System;
using BraraRo.IV.Common;
using UnityEngine;
using System.IO;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_Animation_ES_4_0_www : LoadStrategy_Animation_ES_4_0
    {
        public LoadStrategy_Animation_ES_4_0_www(Uri uri) : base(uri)
        {
        }

        public override void Load(AnimationResource resource, ContainerNode root)
        {
            Action<byte[]> action = (bytes) =>
            {
                using (ES2Reader reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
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
        /// "new" hides the base Match, so the predicate used depends on the class it is read
        /// through. This one takes http and jar schemes.
        /// </summary>
        public new static Predicate<IResourceNode> Match =
            resource => resource is AnimationResource && (resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.UriEscaped) == "http" || resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.UriEscaped) == "jar");
    }
}
