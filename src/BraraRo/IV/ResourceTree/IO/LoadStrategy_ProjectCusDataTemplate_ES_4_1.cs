/*
 * Loads a project template saved with the 4.1 header layout. Bytes are fetched through
 * WWWBytesReader whatever the URI scheme, and they are parsed in the callback. Loaded is signalled
 * after the reader is disposed. ReadHeader consumes the header; Description, Name and the custom
 * fields follow in the order the 4.1 save writes them.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_ProjectCusDataTemplate_ES_4_1 : LoadStrategy_CustomDataTemplate_ES_4_0<ProjectCustomDataTemplateResource>
    {
        public LoadStrategy_ProjectCusDataTemplate_ES_4_1(Uri uri) : base(uri)
        {
        }

        public override void Load(ProjectCustomDataTemplateResource resource, ContainerNode root)
        {
            Action<byte[]> onLoaded = bytes =>
            {
                using (ES2Reader reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    Load(resource, reader, root);
                }
                Loaded();
            };

            Singleton<WWWBytesReader>.Instance.Load(uri, onLoaded);
        }

        protected void Load(ProjectCustomDataTemplateResource resource, ES2Reader reader, ContainerNode root)
        {
            // The header must be consumed first, because Description sits right after it in the
            // stream.
            ReadHeader(reader);

            resource.CustomDataTemplate = new CustomDataTemplate();

            resource.CustomDataTemplate.Description = reader.Read<string>();
            resource.CustomDataTemplate.Name = reader.Read<string>();
            LoadCustomFields(resource, reader, root);
        }

        /// <summary>
        /// The loader is chosen by resource info, not by URI: a resource the 4.1 save stamped
        /// "PTE", version 1, Available passes.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is ProjectCustomDataTemplateResource && resource.Info.state != ResourceState.Unexist && resource.Info.version == 1 && resource.Info.typeName == "PTE";
    }
}
