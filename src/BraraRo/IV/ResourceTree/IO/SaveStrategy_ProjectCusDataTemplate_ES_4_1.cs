/*
 * Saves a project template to a local file in the 4.1 layout: a "pte" version-1 header,
 * Description, Name and the fields from SaveCustomFields. Once the writer is disposed,
 * resource.Info records the resource as available type "PTE", version 1, at this URI, and then
 * Saved is called.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_ProjectCusDataTemplate_ES_4_1 : SaveStrategy_CustomDataTemplate_ES_4_0<ProjectCustomDataTemplateResource>
    {
        public SaveStrategy_ProjectCusDataTemplate_ES_4_1(Uri uri) : base(uri)
        {
        }

        public override void Save(ProjectCustomDataTemplateResource resource, ContainerNode root)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            using (ES2Writer writer = ES2Writer.Create(path))
            {
                WriteHeader(writer, "pte", 1);
                writer.Write(resource.CustomDataTemplate.Description);
                writer.Write(resource.CustomDataTemplate.Name);
                SaveCustomFields(resource.CustomDataTemplate, writer);
                writer.Save(false);
            }

            // These are exactly the values the 4.1 project loader's Match checks, so the resource
            // will be read back through that loader.
            resource.Info = new ResourceInfo()
            {
                state = ResourceState.Available,
                typeName = "PTE",
                version = 1,
                localUri = uri,
            };

            Saved();
        }

        public new static Predicate<IResourceNode> Match = resource => resource is ProjectCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
