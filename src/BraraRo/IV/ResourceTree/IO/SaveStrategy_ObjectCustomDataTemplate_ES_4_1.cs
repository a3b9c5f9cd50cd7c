/*
 * Saves an object custom-data template to a local file in the 4.1 layout: a header tagged "ote"
 * with version 1, then Description, Name and the field list from SaveCustomFields. After the
 * writer is disposed, resource.Info is replaced to mark the resource available as type "OTE",
 * version 1, at this URI, and Saved is called.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_ObjectCustomDataTemplate_ES_4_1 : SaveStrategy_CustomDataTemplate_ES_4_0<ObjectCustomDataTemplateResource>
    {
        public SaveStrategy_ObjectCustomDataTemplate_ES_4_1(Uri uri) : base(uri)
        {
        }

        public override void Save(ObjectCustomDataTemplateResource resource, ContainerNode root)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            using (ES2Writer writer = ES2Writer.Create(path))
            {
                WriteHeader(writer, "ote", 1);
                writer.Write(resource.CustomDataTemplate.Description);
                writer.Write(resource.CustomDataTemplate.Name);
                SaveCustomFields(resource.CustomDataTemplate, writer);
                writer.Save(false);
            }

            // Info is set only after the using block, so it stays unchanged if writing throws.
            resource.Info = new ResourceInfo()
            {
                state = ResourceState.Available,
                typeName = "OTE",
                version = 1,
                localUri = uri,
            };

            Saved();
        }

        public new static Predicate<IResourceNode> Match = resource => resource is ObjectCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme,UriFormat.SafeUnescaped) == "file";
    }
}
