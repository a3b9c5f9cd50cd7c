/*
 * Reads an object custom data template in the 4.1 layout, where a header read by ReadHeader takes
 * the place of the three 4.0 strings. Load fetches the bytes through the WWWBytesReader singleton,
 * parses them in a callback and then signals Loaded. Match checks the resource's Info instead of
 * its URI scheme. It requires a state other than Unexist, version 1 and type name OTE.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// 物体自定义数据模板加载策略-本地加载-ES2数据格式(4.1)
    /// </summary>
    public class LoadStrategy_ObjectCusDataTemplate_ES_4_1 : LoadStrategy_CustomDataTemplate_ES_4_0<ObjectCustomDataTemplateResource>
    {
        /// <summary>
        /// 构造物体自定义数据模板加载策略
        /// </summary>
        /// <param name="uri">路径</param>
        public LoadStrategy_ObjectCusDataTemplate_ES_4_1(Uri uri) : base(uri)
        {
        }
        /// <summary>
        /// 加载物体自定义数据模板
        /// </summary>
        /// <param name="resource">物体自定义数据模板资源</param>
        /// <param name="root">资源树根节点</param>
        public override void Load(ObjectCustomDataTemplateResource resource, ContainerNode root)
        {
            Action<byte[]> callBack = delegate (byte[] bytes)
            {
                using (var reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    Load(resource, reader, root);
                }
                Loaded();
            };
            Singleton<WWWBytesReader>.Instance.Load(uri, callBack);
        }

        protected void Load(ObjectCustomDataTemplateResource resource, ES2Reader reader, ContainerNode root)
        {
            // The header is read first so that the reader sits at Description and then Name, the
            // same order the 4.0 layout uses after its three strings.
            ReadHeader(reader);

            resource.CustomDataTemplate = new CustomDataTemplate();
            resource.CustomDataTemplate.Description = reader.Read<string>();
            resource.CustomDataTemplate.Name = reader.Read<string>();

            //加载自定义数据模板字段
            LoadCustomFields(resource, reader, root);
        }

        static public Predicate<IResourceNode> Match = delegate (IResourceNode resource)
        {
            return resource is ObjectCustomDataTemplateResource
            && resource.Info.state != ResourceState.Unexist
            && resource.Info.version == 1
            && resource.Info.typeName == "OTE";
        };
    }
}
