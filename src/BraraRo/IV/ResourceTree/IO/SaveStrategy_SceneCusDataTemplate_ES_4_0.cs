/*
 * Writes a scene custom-data template to a local file in the 4.0 layout: the strings "STUDIO",
 * "SceneTemplate" and "4.0", then Description, Name and the field list. resource.Info is left
 * untouched, and Saved runs after the writer is disposed.
 */
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_SceneCusDataTemplate_ES_4_0 : SaveStrategy_CustomDataTemplate_ES_4_0<SceneCustomDataTemplateResource>
    {
        public SaveStrategy_SceneCusDataTemplate_ES_4_0(Uri uri) : base(uri)
        {
        }

        public override void Save(SceneCustomDataTemplateResource resource, ContainerNode root)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            using (ES2Writer writer = ES2Writer.Create(path))
            {
                // The 4.0 scene loader reads these three strings and discards them, so their count
                // must stay at three.
                writer.Write("STUDIO");
                writer.Write("SceneTemplate");
                writer.Write("4.0");
                writer.Write(resource.CustomDataTemplate.Description);
                writer.Write(resource.CustomDataTemplate.Name);
                SaveCustomFields(resource.CustomDataTemplate, writer);
                writer.Save(false);
            }
            Saved();
        }

        public new static Predicate<IResourceNode> Match = resource => resource is SceneCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
