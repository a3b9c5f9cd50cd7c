/*
 * Reads a single Texture2D from a local file that the ES 4.0 texture save wrote; no header
 * precedes it.
 */
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_Texture_ES_4_0 : LoadStrategy<TextureResource>
    {
        public LoadStrategy_Texture_ES_4_0(Uri uri) : base(uri)
        {
        }

        public override void Load(TextureResource resource, ContainerNode root)
        {
            using (ES2Reader reader = ES2Reader.Create(Uri.UnescapeDataString(uri.AbsolutePath)))
            {
                resource.Texture2D = reader.Read<Texture2D>();
            }
            Loaded();
        }

        /// <summary>
        /// Only file URIs whose extension is not .jpg or .png match; "a.PNG" lowercases to ".png"
        /// and goes to the image-file loader.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is TextureResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file" && System.IO.Path.GetExtension(Uri.UnescapeDataString(resource.Uri.AbsolutePath)).ToLower() != ".jpg" && System.IO.Path.GetExtension(Uri.UnescapeDataString(resource.Uri.AbsolutePath)).ToLower() != ".png";
    }
}
