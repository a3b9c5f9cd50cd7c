/*
 * Parses the same scene stream for "http" and "jar" URIs: the bytes are fetched through the
 * WWWBytesReader singleton, and the inherited parse runs in its callback.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// 场景资源加载策略
    /// </summary>
    public class LoadStrategy_Scene_ES_4_0_www : LoadStrategy_Scene_ES_4_0
    {
        public new static Predicate<IResourceNode> Match = resource => resource is SceneResource
        && (resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "http"
        || resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "jar");

        public LoadStrategy_Scene_ES_4_0_www(Uri uri) : base(uri)
        {
        }

        public override void Load(SceneResource resource, ContainerNode root)
        {
            // Parsing starts only when the bytes arrive, so Finish and Loaded() follow the
            // download.
            Action<byte[]> callback = bytes =>
            {
                using (ES2Reader reader = ES2Reader.Create(bytes,new ES2Settings()))
                {
                    this.Load(root, reader, resource);
                }
            };
            Singleton<WWWBytesReader>.Instance.Load(uri, callback);
        }
    }
}
