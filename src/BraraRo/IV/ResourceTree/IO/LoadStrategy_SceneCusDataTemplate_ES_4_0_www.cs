/*
 * Fetches a scene template from an http or jar URI and parses it with the protected Load inherited
 * from the file-based 4.0 scene loader.
 */
using BraraRo.IV.Common;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_SceneCusDataTemplate_ES_4_0_www : LoadStrategy_SceneCusDataTemplate_ES_4_0
    {
        public LoadStrategy_SceneCusDataTemplate_ES_4_0_www(Uri uri) : base(uri)
        {
        }

        public override void Load(SceneCustomDataTemplateResource resource, ContainerNode root)
        {
            Action<byte[]> onLoaded = bytes =>
            {
                // The reader wraps the downloaded bytes with default settings; Loaded is called
                // only after this reader is disposed.
                using (ES2Reader reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    Load(resource, reader, root);
                }
                Loaded();
            };

            Singleton<WWWBytesReader>.Instance.Load(uri, onLoaded);
        }

        /// <summary>
        /// This predicate hides the base one, so http and jar URIs reach this class and file URIs
        /// reach its parent.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is SceneCustomDataTemplateResource && (resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "http" || resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "jar");
    }
}
