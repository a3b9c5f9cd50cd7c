/*
 * Loads the same 4.0 animation template layout from an http or jar URI. Load passes the URI to the
 * WWWBytesReader singleton. A callback parses the returned bytes with default ES2Settings through
 * the inherited protected Load and then signals Loaded. This Match does not overlap the base
 * class's file-only Match.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;
namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// 动画自定义数据模板加载策略-网络加载-ES2数据格式(4.0)
    /// </summary>
    public class LoadStrategy_AnimationCusDataTemplate_ES_4_0_www : LoadStrategy_AnimationCusDataTemplate_ES_4_0
    {
        /// <summary>
        /// 构造动画自定义数据模板加载策略1.0
        /// </summary>
        /// <param name="uri">路径</param>
        public LoadStrategy_AnimationCusDataTemplate_ES_4_0_www(Uri uri) : base(uri)
        {
        }

        /// <summary>
        /// 加载动画自定义数据模板
        /// </summary>
        /// <param name="resource">动画自定义数据模板资源</param>
        /// <param name="root">资源树根节点</param>
        public override void Load(AnimationCustomDataTemplateResource resource, ContainerNode root)
        {
            Action<byte[]> callBack = delegate (byte[] bytes)
            {
                using (var reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    Load(resource, reader, root);
                }
                // Loaded is raised inside the callback, so it follows parsing of the received
                // bytes and not the issuing of the request.
                Loaded();
            };
            Singleton<WWWBytesReader>.Instance.Load(uri, callBack);
        }

        static public Predicate<IResourceNode> Match = delegate (IResourceNode resource)
        {
            return resource is AnimationCustomDataTemplateResource
            && (resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "http"
            || resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "jar");
        };
    }
}
