/*
 * Loads a texture written by the 4.1 texture save: the fetched bytes are parsed by ReadHeader
 * first, and then one Texture2D is read.
 */
using BraraRo.IV.Common;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_Texture_ES_4_1 : LoadStrategy_ES<TextureResource>
    {
        public LoadStrategy_Texture_ES_4_1(Uri uri) : base(uri)
        {
        }

        public override void Load(TextureResource resource, ContainerNode root)
        {
            Action<byte[]> onLoaded = bytes =>
            {
                using (ES2Reader reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    // This call must come before the texture read, since the header sits in front
                    // of the texture in the stream.
                    ReadHeader(reader);
                    resource.Texture2D = reader.Read<Texture2D>();
                }
                Loaded();
            };

            Singleton<WWWBytesReader>.Instance.Load(uri, onLoaded);
        }

        /// <summary>
        /// Selected by the "TEX" type name and version 1 that the 4.1 texture save stamps on
        /// resource info.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is TextureResource && resource.Info.state != ResourceState.Unexist && resource.Info.version == 1 && resource.Info.typeName == "TEX";
    }
}
