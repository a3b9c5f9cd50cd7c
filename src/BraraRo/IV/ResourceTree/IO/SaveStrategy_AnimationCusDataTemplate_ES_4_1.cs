/*
 * Writes an animation custom data template to a local file in the 4.1 layout, using WriteHeader in
 * place of the three 4.0 strings, followed by Description, Name and the field list. After the file
 * is saved, it replaces resource.Info with state Available, type ATE, version 1 and the target
 * URI. These are exactly the values that the 4.1 animation load strategy's Match checks.
 */
using System;
using BraraRo.IV.RuntimeData;
namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// 动画自定义数据模板保存策略-ES2数据格式(4.1)
    /// </summary>
    public class SaveStrategy_AnimationCusDataTemplate_ES_4_1 : SaveStrategy_CustomDataTemplate_ES_4_0<AnimationCustomDataTemplateResource>
    {
        /// <summary>
        /// 构造动画自定义数据模板保存策略
        /// </summary>
        /// <param name="uri">路径</param>
        public SaveStrategy_AnimationCusDataTemplate_ES_4_1(Uri uri) : base(uri)
        {
        }

        /// <summary>
        /// 保存动画自定义数据模板
        /// </summary>
        /// <param name="resource">动画自定义数据模板资源</param>
        /// <param name="root">资源树根节点</param>
        public override void Save(AnimationCustomDataTemplateResource resource, ContainerNode root)
        {
            var uriString = Uri.UnescapeDataString(uri.AbsolutePath);
            using (var writer = ES2Writer.Create(uriString))
            {
                WriteHeader(writer, "ate", 1);
                writer.Write(resource.CustomDataTemplate.Description);
                writer.Write(resource.CustomDataTemplate.Name);

                //保存自定义数据模板字段
                SaveCustomFields(resource.CustomDataTemplate, writer);

                writer.Save();
            }

            // Info is assigned only after writer.Save has returned, so an exception during the
            // write leaves the previous Info in place and skips Saved.
            resource.Info = new ResourceInfo()
            {
                state = ResourceState.Available,
                typeName = "ATE",
                version = 1,
                localUri = uri
            };

            Saved();
        }
        static public Predicate<IResourceNode> Match = delegate (IResourceNode resource)
        {
            return resource is AnimationCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "file";
        };
    }
}
