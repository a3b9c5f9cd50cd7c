/*
 * Encodes a texture as PNG or JPEG, chosen by the lowercase extension of the target path, and
 * writes the bytes to disk before calling Saved.
 */
using System;
using System.IO;
using UnityEngine;


namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_Texture_File_4_0 : SaveStrategy<TextureResource>
    {
        public SaveStrategy_Texture_File_4_0(Uri uri) : base(uri)
        {
        }

        public override void Save(TextureResource resource, ContainerNode root)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);

            // The array starts empty, so an extension other than .png or .jpg, such as ".jpeg",
            // writes a zero-length file.
            byte[] data = new byte[0];
            if (Path.GetExtension(path).ToLower() == ".png") // save as Png Image
            {
                data = resource.Texture2D.EncodeToPNG();
            } else if (Path.GetExtension(path).ToLower() == ".jpg") // save as Jpeg image
            {
                data = resource.Texture2D.EncodeToJPG();
            }

            System.IO.File.WriteAllBytes(path, data); 
            Saved();
        }

        public new static Predicate<IResourceNode> Match = resource => resource is TextureResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
