/*
 * Writes an AnimationResource's ClipData to a local ES2 file in the 4.0 layout read by the ES_4_0
 * loaders. When any of the four lists is null or empty, nothing is written and Saved is not
 * raised, so an existing file stays as it was. Otherwise it writes a false flag, three strings and
 * the curves, then raises Saved.
 */
using System;
using System.IO;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_Animation_ES_4_0 : SaveStrategy<AnimationResource>
    {
        public SaveStrategy_Animation_ES_4_0(Uri uri) : base(uri)
        {
        }

        public override void Save(AnimationResource resource, ContainerNode root)
        {
            string savePath = Uri.UnescapeDataString(uri.AbsolutePath);
            // True when any list is null or empty, which ends the method before a writer is
            // created.
            bool state = resource.ClipData.RelativePaths == null || resource.ClipData.RelativePaths.Count <= 0
                || resource.ClipData.Types == null || resource.ClipData.Types.Count <= 0
                || resource.ClipData.PropertyNames == null || resource.ClipData.PropertyNames.Count <= 0
                || resource.ClipData.Curves == null ||  resource.ClipData.Curves.Count <= 0
                ;

            if (state)
            {
                return;
            }
            using (var writer = ES2Writer.Create(savePath))
            {
                // Always false at this point, because a true state has already returned; the
                // loaders read this flag first.
                writer.Write(state);

                if (!state)
                {
                    // The loader reads these three strings back as resource type, file type and
                    // version.
                    writer.Write("STUDIO");

                    writer.Write("Animation");
                    writer.Write("4.0");

                    // The curve count comes from RelativePaths, so Curves must have at least that
                    // many entries; 3 paths with 3 curves write 3 curve blocks.
                    int Length = resource.ClipData.RelativePaths.Count;
                    writer.Write(Length);
                    writer.Write(resource.ClipData.RelativePaths);
                    writer.Write(resource.ClipData.Types);
                    writer.Write(resource.ClipData.PropertyNames);

                    for (int i = 0; i < Length; i++)
                    {
                        writer.Write(resource.ClipData.Curves[i].PostWrapMode);
                        writer.Write(resource.ClipData.Curves[i].PreWrapMode);
                        // A curve's Length is written as its key count, and Keys must hold that
                        // many entries; the loader reads it back as KeyLength.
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
            Saved();
        }

        /// <summary>
        /// The same scheme test as the 4.0 loader, so a file Uri selects both save and load in this
        /// layout.
        /// </summary>
        public static Predicate<IResourceNode> Match =
            resource => resource is AnimationResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.UriEscaped) == "file";

    }
}
