/*
 * Loads the same project template layout from bytes fetched for an http or jar URI, and parses
 * them with the protected Load inherited from the file-based loader.
 */
using BraraRo.IV.Common;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_ProjectCusDataTemplate_ES_4_0_www : LoadStrategy_ProjectCusDataTemplate_ES_4_0
    {
        public LoadStrategy_ProjectCusDataTemplate_ES_4_0_www(Uri uri) : base(uri)
        {
        }

        public override void Load(ProjectCustomDataTemplateResource resource, ContainerNode root)
        {
            // Parsing and the Loaded signal both happen inside this callback once the bytes
            // arrive, not at the end of Load.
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

        /// <summary>
        /// This predicate hides the base one: file URIs go to the base class and http or jar URIs
        /// come here.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is ProjectCustomDataTemplateResource && (resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "http" || resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "jar");
    }
}
