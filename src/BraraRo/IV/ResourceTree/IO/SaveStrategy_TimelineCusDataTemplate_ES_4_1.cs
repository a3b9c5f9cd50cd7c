/*
 * Saves a timeline template to a local file in the 4.1 layout: a "tte" version-1 header,
 * Description, Name and the custom fields. After the writer is disposed, resource.Info is set to
 * available "TTE", version 1, at this URI, and then Saved is called.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_TimelineCusDataTemplate_ES_4_1 : SaveStrategy_CustomDataTemplate_ES_4_0<TimelineCustomDataTemplateResource>
    {
        public SaveStrategy_TimelineCusDataTemplate_ES_4_1(Uri uri) : base(uri)
        {
        }

        public override void Save(TimelineCustomDataTemplateResource resource, ContainerNode root)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            using (ES2Writer writer = ES2Writer.Create(path))
            {
                WriteHeader(writer, "tte", 1);
                writer.Write(resource.CustomDataTemplate.Description);
                writer.Write(resource.CustomDataTemplate.Name);
                SaveCustomFields(resource.CustomDataTemplate, writer);
                writer.Save(false);
            }

            // These values match what the 4.1 timeline loader's Match requires, so the saved
            // resource is routed back to it.
            resource.Info = new ResourceInfo()
            {
                state = ResourceState.Available,
                typeName = "TTE",
                version = 1,
                localUri = uri,
            };

            Saved();
        }

        public new static Predicate<IResourceNode> Match = resource => resource is TimelineCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
