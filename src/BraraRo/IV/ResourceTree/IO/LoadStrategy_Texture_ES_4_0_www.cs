/*
 * Downloads a serialized Texture2D from an http or jar URI and reads it from the fetched bytes.
 * The texture is assigned to the resource inside the callback, before Loaded is signalled.
 */
using BraraRo.IV.Common;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_Texture_ES_4_0_www : LoadStrategy<TextureResource>
    {
        public LoadStrategy_Texture_ES_4_0_www(Uri uri) : base(uri)
        {
        }

        public override void Load(TextureResource resource, ContainerNode root)
        {
            Action<byte[]> onLoaded = bytes =>
            {
                using (ES2Reader reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    resource.Texture2D = reader.Read<Texture2D>();
                }
                Loaded();
            };

            Singleton<WWWBytesReader>.Instance.Load(uri, onLoaded);
        }

        /// <summary>
        /// The extension test matches the file-based ES loader: .jpg and .png in any case go to the
        /// raw image loader, so "t.jpeg" still lands here.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is TextureResource && (resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "http" || resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "jar") && System.IO.Path.GetExtension(Uri.UnescapeDataString(resource.Uri.AbsolutePath)).ToLower() != ".jpg" && System.IO.Path.GetExtension(Uri.UnescapeDataString(resource.Uri.AbsolutePath)).ToLower() != ".png";
    }
}
