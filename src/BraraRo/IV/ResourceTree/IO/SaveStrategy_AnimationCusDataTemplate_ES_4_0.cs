/*
 * Writes an animation custom data template to a local file in the 4.0 layout: three fixed strings,
 * Description, Name, and then the field list from SaveCustomFields. The 4.0 animation load
 * strategy reads the same sequence, so the order of these writes must stay in step with it. Match
 * accepts file URIs only.
 */
using System;

namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// 动画自定义数据模板保存策略-ES2数据格式(4.0)
    /// </summary>
    public class SaveStrategy_AnimationCusDataTemplate_ES_4_0 : SaveStrategy_CustomDataTemplate_ES_4_0<AnimationCustomDataTemplateResource>
    {
        /// <summary>
        /// 构造动画自定义数据模板保存策略
        /// </summary>
        /// <param name="uri">路径</param>
        public SaveStrategy_AnimationCusDataTemplate_ES_4_0(Uri uri) : base(uri)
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
                writer.Write("STUDIO");
                writer.Write("AnimationTemplate");
                writer.Write("4.0");
                writer.Write(resource.CustomDataTemplate.Description);
                writer.Write(resource.CustomDataTemplate.Name);

                //保存自定义数据模板字段
                SaveCustomFields(resource.CustomDataTemplate, writer);

                // writer.Save runs inside the using block, before the writer is disposed, and
                // Saved is raised only after that block completes.
                writer.Save();
            }
            Saved();
        }

        static public Predicate<IResourceNode> Match = delegate (IResourceNode resource)
        {
            return resource is AnimationCustomDataTemplateResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "file";
        };
    }
}
