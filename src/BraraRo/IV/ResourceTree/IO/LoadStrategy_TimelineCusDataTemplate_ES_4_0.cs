/*
 * Reads a timeline custom-data template from a local file. The outer Load opens a reader on the
 * unescaped path and calls the protected Load. That method skips three header strings, builds a
 * new CustomDataTemplate, reads Description then Name, and leaves the custom fields to
 * LoadCustomFields.
 */
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_TimelineCusDataTemplate_ES_4_0 : LoadStrategy_CustomDataTemplate_ES_4_0<TimelineCustomDataTemplateResource>
    {
        public LoadStrategy_TimelineCusDataTemplate_ES_4_0(Uri uri) : base(uri)
        {
        }

        public override void Load(TimelineCustomDataTemplateResource resource, ContainerNode root)
        {
            using (ES2Reader reader = ES2Reader.Create(Uri.UnescapeDataString(uri.AbsolutePath)))
            {
                Load(resource, reader, root);
            }
            Loaded();
        }

        protected void Load(TimelineCustomDataTemplateResource resource, ES2Reader reader, ContainerNode root)
        {
            // The timeline 4.0 save writes "STUDIO", "TimelineTemplate" and "4.0" here; they are
            // read only to move past them.
            var reserve1 = reader.Read<string>();
            var reserve2 = reader.Read<string>();

            var reserve3 = reader.Read<string>();

            resource.CustomDataTemplate = new CustomDataTemplate();

            resource.CustomDataTemplate.Description = reader.Read<string>();
            resource.CustomDataTemplate.Name = reader.Read<string>();
            LoadCustomFields(resource, reader, root);

        }

        public new static Predicate<IResourceNode> Match = resource => resource is TimelineCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
