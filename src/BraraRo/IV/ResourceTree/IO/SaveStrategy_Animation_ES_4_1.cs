/*
 * Writes ClipData to a local ES2 file in the 4.1 layout: header, false flag, curve count, three
 * string lists, then per curve its wrap modes and keys. The same null-or-empty check as the 4.0
 * saver skips writing, the Info update and Saved. After a write the resource's Info is replaced so
 * that the 4.1 loader's Match accepts it.
 */
using System;
using BraraRo.IV.Common;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_Animation_ES_4_1 : SaveStrategy_ES<AnimationResource>
    {
        public SaveStrategy_Animation_ES_4_1(Uri uri) : base(uri)
        {

        }

        public override void Save(AnimationResource resource, ContainerNode root)
        {
            string savePath = Uri.UnescapeDataString(uri.AbsolutePath);
            // True when any list is null or empty; then no file is created and Info stays as it
            // was.
            bool state = resource.ClipData.RelativePaths == null || resource.ClipData.RelativePaths.Count <= 0
                || resource.ClipData.Types == null || resource.ClipData.Types.Count <= 0
                || resource.ClipData.PropertyNames == null || resource.ClipData.PropertyNames.Count <= 0
                || resource.ClipData.Curves == null || resource.ClipData.Curves.Count <= 0;
            if (state)
            {
                return;
            }

            using (var writer = ES2Writer.Create(savePath))
            {
                // Written before the flag so that the loader's ReadHeader consumes it first.
                WriteHeader(writer, "ani", 1);
                writer.Write(state);
                if (!state)
                {
                    // The curve count comes from RelativePaths, so Curves and each curve's Keys
                    // must be at least as long as the counts written.
                    int Length = resource.ClipData.RelativePaths.Count;
                    writer.Write(Length);
                    writer.Write(resource.ClipData.RelativePaths);
                    writer.Write(resource.ClipData.Types);
                    writer.Write(resource.ClipData.PropertyNames);

                    for (int i = 0; i < Length; i++)
                    {
                        writer.Write(resource.ClipData.Curves[i].PostWrapMode);
                        writer.Write(resource.ClipData.Curves[i].PreWrapMode);
                        writer.Write(resource.ClipData.Curves[i].Length);
                        for (int j = 0; j < resource.ClipData.Curves[i].Length; j++)
                        {
                            writer.Write(resource.ClipData.Curves[i].Keys[j].Time);
                            writer.Write(resource.ClipData.Curves[i].Keys[j].Value);
                            writer.Write(resource.ClipData.Curves[i].Keys[j].InTangent);
                            writer.Write(resource.ClipData.Curves[i].Keys[j].OutTangent);
                        }
                    }
                }
                writer.Save(false);
            }
            // Set only after a successful write, marking the resource as available at this Uri
            // with typeName "ANI" and version 1.
            resource.Info = new ResourceInfo() { state = ResourceState.Available, typeName = "ANI", version = 1, localUri = uri };
            Saved();
        }

        public static Predicate<IResourceNode> Match =
            resource => resource is AnimationResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.UriEscaped) == "file";
    }
}
