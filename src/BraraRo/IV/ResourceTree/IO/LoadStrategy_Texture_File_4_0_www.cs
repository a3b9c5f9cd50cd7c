/*
 * Decodes a .jpg or .png fetched from an http or jar URI into a Texture2D. The class inherits from
 * the disk-based image loader but replaces Load entirely, so no disk read happens here.
 */
using System;
using System.IO;
using UnityEngine;
using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_Texture_File_4_0_www : LoadStrategy_Texture_File_4_0
    {
        public LoadStrategy_Texture_File_4_0_www(Uri uri) : base(uri) { }

        public override void Load(TextureResource resource, ContainerNode root)
        {
            Action<byte[]> onLoaded = bytes =>
            {
                // Decoding runs inside the callback, and the texture is on the resource before
                // Loaded is called.
                Texture2D tex = new Texture2D(2, 2); ;
                tex.LoadImage(bytes);
                tex.Apply();
                resource.Texture2D = tex;
                Loaded();
            };

            Singleton<WWWBytesReader>.Instance.Load(uri, onLoaded);
        }

        /// <summary>
        /// Requires an http or jar scheme and a .jpg or .png extension, compared in lower case.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is TextureResource && (resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "http" || resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "jar") && (System.IO.Path.GetExtension(Uri.UnescapeDataString(resource.Uri.AbsolutePath)).ToLower() == ".jpg" || System.IO.Path.GetExtension(Uri.UnescapeDataString(resource.Uri.AbsolutePath)).ToLower() == ".png");
    }
}
