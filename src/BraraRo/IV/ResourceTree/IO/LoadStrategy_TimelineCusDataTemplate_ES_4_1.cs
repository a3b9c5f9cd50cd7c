/*
 * Loads a timeline template written in the 4.1 header layout. Bytes come from WWWBytesReader for
 * any URI scheme, and the callback parses them with ReadHeader, then Description, Name and the
 * custom fields. Loaded follows after the reader is disposed.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_TimelineCusDataTemplate_ES_4_1 : LoadStrategy_CustomDataTemplate_ES_4_0<TimelineCustomDataTemplateResource>
    {
        public LoadStrategy_TimelineCusDataTemplate_ES_4_1(Uri uri) : base(uri)
        {
        }

        public override void Load(TimelineCustomDataTemplateResource resource, ContainerNode root)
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

        protected void Load(TimelineCustomDataTemplateResource resource, ES2Reader reader, ContainerNode root)
        {
            // Description directly follows the header in the 4.1 layout, so the header must be
            // consumed first.
            ReadHeader(reader);

            resource.CustomDataTemplate = new CustomDataTemplate();

            resource.CustomDataTemplate.Description = reader.Read<string>();
            resource.CustomDataTemplate.Name = reader.Read<string>();
            LoadCustomFields(resource, reader, root);
        }

        /// <summary>
        /// The match is by resource info: type "TTE", version 1 and a state other than Unexist, the
        /// values the 4.1 timeline save stamps.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is TimelineCustomDataTemplateResource && resource.Info.state != ResourceState.Unexist && resource.Info.version == 1 && resource.Info.typeName == "TTE";
    }
}
