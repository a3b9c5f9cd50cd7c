/*
 * Serializes a resource's Texture2D to a local file with no header, the layout the ES 4.0 texture
 * loaders read; resource.Info is left as it was.
 */
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_Texture_ES_4_0 : SaveStrategy<TextureResource>
    {
        public SaveStrategy_Texture_ES_4_0(Uri uri) : base(uri)
        {
        }

        public override void Save(TextureResource resource, ContainerNode root)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);

            using (ES2Writer writer = ES2Writer.Create(path))
            {
                writer.Write(resource.Texture2D);
                writer.Save(false);
            }

            Saved();
        }

        public new static Predicate<IResourceNode> Match = resource => resource is TextureResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
