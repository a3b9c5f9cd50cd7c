/*
 * Reads an animation custom data template from a local file in the ES2 4.0 layout. The public Load
 * opens a reader on the unescaped file path and the protected Load fills the resource; Loaded is
 * signalled after the reader is closed. Match selects this strategy only for animation template
 * resources whose URI scheme is file.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// 动画自定义数据模板加载策略-本地加载-ES2数据格式(4.0)
    /// </summary>
    public class LoadStrategy_AnimationCusDataTemplate_ES_4_0 : LoadStrategy_CustomDataTemplate_ES_4_0<AnimationCustomDataTemplateResource>
    {
        /// <summary>
        /// 构造动画自定义数据模板加载策略
        /// </summary>
        /// <param name="uri">路径</param>
        public LoadStrategy_AnimationCusDataTemplate_ES_4_0(Uri uri) : base(uri)
        {
        }
        /// <summary>
        /// 加载动画自定义数据模板
        /// </summary>
        /// <param name="resource">动画自定义数据模板资源</param>
        /// <param name="root">资源树根节点</param>
        public override void Load(AnimationCustomDataTemplateResource resource, ContainerNode root)
        {
            // If reading throws, the using block still disposes the reader, but Loaded is not
            // called.
            using (var reader = ES2Reader.Create(Uri.UnescapeDataString(uri.AbsolutePath)))
            {
                Load(resource, reader, root);
            }
            Loaded();
        }

        protected void Load(AnimationCustomDataTemplateResource resource, ES2Reader reader, ContainerNode root)
        {
            // The three leading strings that the 4.0 saver writes are read only to move the reader
            // past them, and their values are not checked.
            var studioStr = reader.Read<string>();
            var dataFlagStr = reader.Read<string>();
            var dataVersionStr = reader.Read<string>();

            // A new template is assigned before LoadCustomFields runs, because that method appends
            // field definitions to resource.CustomDataTemplate.Defines.
            resource.CustomDataTemplate = new CustomDataTemplate();
            resource.CustomDataTemplate.Description = reader.Read<string>();
            resource.CustomDataTemplate.Name = reader.Read<string>();

            //加载自定义数据模板字段
            LoadCustomFields(resource, reader, root);
        }


        static public Predicate<IResourceNode> Match = delegate (IResourceNode resource)
        {
            return resource is AnimationCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "file";
        };
    }
}
