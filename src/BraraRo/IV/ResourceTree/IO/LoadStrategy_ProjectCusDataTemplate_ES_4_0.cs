/*
 * Reads a project custom-data template from a local file. The outer Load opens a reader on the
 * unescaped path and passes it to the protected Load. That method skips a three-string header,
 * reads Description and then Name into a new CustomDataTemplate, and leaves the field list to
 * LoadCustomFields.
 */
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_ProjectCusDataTemplate_ES_4_0 : LoadStrategy_CustomDataTemplate_ES_4_0<ProjectCustomDataTemplateResource>
    {
        public LoadStrategy_ProjectCusDataTemplate_ES_4_0(Uri uri) : base(uri)
        {
        }

        public override void Load(ProjectCustomDataTemplateResource resource, ContainerNode root)
        {
            // AbsolutePath keeps percent escapes, so a path containing "%20" must be unescaped to
            // a space before the file can be opened.
            using (ES2Reader reader = ES2Reader.Create(Uri.UnescapeDataString(uri.AbsolutePath)))
            {
                Load(resource, reader, root);
            }
            Loaded();
        }

        protected void Load(ProjectCustomDataTemplateResource resource, ES2Reader reader, ContainerNode root)
        {
            // These three strings are read only to step past the header; every later read depends
            // on this offset.
            var reserve1 = reader.Read<string>();
            var reserve2 = reader.Read<string>();

            var reserve3 = reader.Read<string>();

            resource.CustomDataTemplate = new CustomDataTemplate();

            resource.CustomDataTemplate.Description = reader.Read<string>();
            resource.CustomDataTemplate.Name = reader.Read<string>();
            LoadCustomFields(resource, reader, root);

        }

        public new static Predicate<IResourceNode> Match = resource => resource is ProjectCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";
    }
}
