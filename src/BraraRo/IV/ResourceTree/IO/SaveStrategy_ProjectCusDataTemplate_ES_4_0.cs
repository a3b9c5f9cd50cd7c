/*
 * Writes a project custom-data template to a local file in the 4.0 layout: three fixed header
 * strings, Description, Name and the field list, saved before Saved is called. Unlike the 4.1
 * save, it leaves resource.Info unchanged.
 */
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_ProjectCusDataTemplate_ES_4_0 : SaveStrategy_CustomDataTemplate_ES_4_0<ProjectCustomDataTemplateResource>
    {
        public SaveStrategy_ProjectCusDataTemplate_ES_4_0(Uri uri) : base(uri)
        {
        }

        public override void Save(ProjectCustomDataTemplateResource resource, ContainerNode root)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            using (ES2Writer writer = ES2Writer.Create(path))
            {
                // These three strings are what the 4.0 project loader reads and discards before
                // Description.
                writer.Write("STUDIO");
                writer.Write("ProjectTemplate");
                writer.Write("4.0");
                writer.Write(resource.CustomDataTemplate.Description);
                writer.Write(resource.CustomDataTemplate.Name);

                SaveCustomFields(resource.CustomDataTemplate, writer);
                writer.Save(false);
            }
            Saved();
        }

        public new static Predicate<IResourceNode> Match = resource => resource is ProjectCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
