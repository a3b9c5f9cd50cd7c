/*
 * Decodes a .jpg or .png file from disk into a new Texture2D with Unity's image decoder, then
 * assigns it to the resource and signals Loaded.
 */
using System;
using System.IO;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_Texture_File_4_0 : LoadStrategy<TextureResource>
    {
        public LoadStrategy_Texture_File_4_0(Uri uri) : base(uri)
        {
        }

        public override void Load(TextureResource resource, ContainerNode root)
        {
            byte[] fileData = System.IO.File.ReadAllBytes(Uri.UnescapeDataString(uri.AbsolutePath));
            // LoadImage replaces the 2x2 size with the image's own dimensions.
            Texture2D tex = new Texture2D(2, 2); ;
            tex.LoadImage(fileData);
            tex.Apply();
            resource.Texture2D = tex;

            Loaded();
        }

        /// <summary>
        /// Requires a file scheme and a .jpg or .png extension compared in lower case; this is the
        /// complement of the ES texture file loader.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is TextureResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file" && (System.IO.Path.GetExtension(Uri.UnescapeDataString(resource.Uri.AbsolutePath)).ToLower() == ".jpg" || System.IO.Path.GetExtension(Uri.UnescapeDataString(resource.Uri.AbsolutePath)).ToLower() == ".png");
    }
}
