/*
 * Writes a timeline custom-data template to a local file in the 4.0 layout: "STUDIO",
 * "TimelineTemplate" and "4.0", then Description, Name and the field list. resource.Info is not
 * changed, and Saved follows disposal of the writer.
 */
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_TimelineCusDataTemplate_ES_4_0 : SaveStrategy_CustomDataTemplate_ES_4_0<TimelineCustomDataTemplateResource>
    {
        public SaveStrategy_TimelineCusDataTemplate_ES_4_0(Uri uri) : base(uri)
        {
        }

        public override void Save(TimelineCustomDataTemplateResource resource, ContainerNode root)
        {
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            using (ES2Writer writer = ES2Writer.Create(path))
            {
                // The timeline 4.0 loader skips exactly these three strings before reading
                // Description.
                writer.Write("STUDIO");
                writer.Write("TimelineTemplate");
                writer.Write("4.0");
                writer.Write(resource.CustomDataTemplate.Description);
                writer.Write(resource.CustomDataTemplate.Name);
                SaveCustomFields(resource.CustomDataTemplate, writer);
                writer.Save(false);
            }
            Saved();
        }

        public new static Predicate<IResourceNode> Match = resource => resource is TimelineCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
