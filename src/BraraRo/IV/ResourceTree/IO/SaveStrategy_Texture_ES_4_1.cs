/*
 * Writes an "tex" version-1 header followed by the Texture2D to a local file. Then it stamps
 * resource.Info as an available "TEX" version-1 resource at this URI and calls Saved.
 */
using BraraRo.IV.Common;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_Texture_ES_4_1 : SaveStrategy_ES<TextureResource>
    {
        public SaveStrategy_Texture_ES_4_1(Uri uri) : base(uri)
        {
        }

        public override void Save(TextureResource resource, ContainerNode root)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);

            using (ES2Writer writer = ES2Writer.Create(path))
            {
                // The header goes first because the 4.1 texture loader calls ReadHeader before
                // reading the texture.
                WriteHeader(writer, "tex", 1);
                writer.Write(resource.Texture2D);
                writer.Save(false);
            }

            // These info values are the ones the 4.1 texture loader's Match tests.
            resource.Info = new ResourceInfo()
            {
                state = ResourceState.Available,
                typeName = "TEX",
                version = 1,
                localUri = uri,
            };

            Saved();
        }

        public new static Predicate<IResourceNode> Match = resource => resource is TextureResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
