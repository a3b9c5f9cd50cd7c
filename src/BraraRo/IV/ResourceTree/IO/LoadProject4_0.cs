/*
 * Reads a project file in the 4.0 layout and rebuilds the resource tree, unit scale and custom
 * data on the given ProjectResource. The local class opens the file at the strategy's URI, and the
 * web class fetches the same bytes through WWWBytesReader; both then run the shared protected Load
 * and call Loaded once it returns. Load reads three header strings, then the node tree
 * depth-first, then the unit scale and the custom-data list, so the field order must match what
 * SaveStrategy_Project_ES_4_0 writes. Each class has a static Match predicate that selects it by
 * URI scheme.
 */
using System;

using UnityEngine;
using UnityEngine.Networking;


using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree.IO
{
    using System.IO;//
    using System;
    using ResourceTree;
    using IV.RuntimeData;
    using IV.Common;

    /// <summary>
    /// 工程资源读取(本地)
    /// </summary>
    public class LoadStrategy_Project_ES_4_0 : LoadStrategy_ES<ProjectResource>
    {
        public LoadStrategy_Project_ES_4_0(Uri uri) : base(uri)
        {

        }
        public override void Load(ProjectResource resource, ContainerNode root)
        {
            // The file path comes from the strategy's own URI, while relative child paths are
            // later resolved against the directory of resource.Uri.
            string loadFilePath = Uri.UnescapeDataString(uri.AbsolutePath);
            // Any failure is logged and rethrown, so Loaded is raised only when the whole file was
            // read without an exception.
            try
            {
                using (var reader = ES2Reader.Create(loadFilePath))
                {
                    Load(resource, reader);
                }
                Loaded();
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                throw;
            }
        }

        protected void Load(ProjectResource resource, ES2Reader reader)
        {
            {
                Func<string, string[]> split = o => o.Split(new char[] { '/', '\\' });
                string[] pathCut = split(Uri.UnescapeDataString(resource.Uri.AbsoluteUri));
                string currUri = string.Empty;
                for (int i = 0; i < pathCut.Length - 1; i++)
                {
                    currUri += pathCut[i] + "/";
                }
                //用当前工程文件的路径来初始化Uri，不获取该Uri
                Uri currentProjectUri = new Uri(currUri);
                // Declared null first so the lambda can call itself. Each call consumes exactly
                // one node record and attaches it under inode; a null inode means the record is
                // the tree root.
                Action<INode> recursivelyLoad = null;
                recursivelyLoad = inode =>
                {

                    int nodeType = reader.Read<int>();

                    // -1 marks a node instance the saver had already written; only the code is
                    // consumed and nothing is added.
                    if (nodeType == -1)
                    { return; }

                    if (nodeType != 0)//ResourceNode
                    {
                        // Non-zero codes are resource records, which GetNodeResource maps to a
                        // concrete class. The record continues with a GUID string, a name, a
                        // local-path flag and the path.
                        ResourceNode resourceNode = GetNodeResource(nodeType);
                        resourceNode.Guid = new Guid(reader.Read<string>());
                        resourceNode.Name = reader.Read<string>();
                        bool isLocalPath = reader.Read<bool>();
                        if (isLocalPath)
                        {
                            resourceNode.Uri = new Uri(currentProjectUri + reader.Read<string>());
                        }
                        else
                        {
                            // Otherwise the stored string is already a full URI.
                            resourceNode.Uri = new Uri(reader.Read<string>());
                        }
                        ((inode as ContainerNode).Nodes).Add(resourceNode);
                    }
                    else//ContainerNode
                    {
                        // Code 0 is a container record: GUID string, name, child count, then that
                        // many child records.
                        ContainerNode containerNode = new ContainerNode();
                        if (inode == null)
                        {
                            // The root record fills the project's existing Resources container
                            // instead of the fresh one, so the tree loads in place. The first
                            // record must be a container, or later resource records have no parent
                            // to join.
                            containerNode = resource.Resources;
                        }
                        containerNode.Guid = new Guid(reader.Read<string>());
                        containerNode.Name = reader.Read<string>();
                        if (inode != null)
                        {
                            (inode as ContainerNode).Nodes.Add(containerNode);
                        }
                        // Each child record uses up one of these calls, including a -1 record.
                        int count = reader.Read<int>();
                        for (int i = 0; i < count; i++)
                        {
                            recursivelyLoad(containerNode);
                        }
                    }
                };
                // Consumes the three header strings written before the tree so that the reader
                // reaches the root record.
                string createTime = reader.Read<string>();
                string modifiedTime = reader.Read<string>();
                string editorVersion = reader.Read<string>();
                // A null parent makes the first record load into resource.Resources.
                recursivelyLoad(null);
            }
            //单位比例
            resource.ProjectData.UnitScale = reader.Read<string>();
            //读取工程 自定义数据
            int count_customdata = reader.Read<int>();
            // Each entry holds a name and a field count, then per field a type string, a name and
            // a value, then the template GUID as a byte array.
            for (int i = 0; i < count_customdata; i++)
            {
                CustomData customData = new CustomData();
                customData.Name = reader.Read<string>();
                //读取 自定义变量
                int count_field = reader.Read<int>();
                for (int j = 0; j < count_field; j++)
                {
                    string type = reader.Read<string>();
                    string fieldname = reader.Read<string>();
                    // The type string chooses how ReadUntypedValue decodes the value, and through
                    // GetCustomField it also chooses which field object holds it.
                    object value = ReadUntypedValue(reader, type, resource.Resources, null);
                    var field = type.GetCustomField();
                    field.Name = fieldname;
                    field.Value = value;
                    customData.Fields.Add(field);
                }
                //读取guid
                Guid guid = new Guid(reader.ReadArray<byte>());
                // The template is looked up by GUID anywhere below the studio container, including
                // nested nodes.
                CustomDataTemplateResource res = resource.Resources["studio"].FindNodeByID<CustomDataTemplateResource>(guid, true);
                // An uninitialized template is loaded first, and the entry is added only in the
                // WaitResource callback on success, so it may join CustomDataList after entries
                // that follow it. If no template is found, the entry is not added.
                if (res != null && !res.Initialized)
                {
                    //读取模板
                    res.Load(resource.Resources);
                    res.WaitResource(delegate (Result result)
                    {
                        if (result.success)
                        {
                            customData.Template = res.CustomDataTemplate;
                            resource.ProjectData.CustomDataList.Add(customData);
                        }
                    });
                }
                else if (res != null)
                {
                    customData.Template = res.CustomDataTemplate;
                    resource.ProjectData.CustomDataList.Add(customData);
                }
            }
        }


        /// <summary>
        /// Turns a stored node code into an empty resource of the matching class, mirroring the
        /// saver's GetNodeType. Codes without a case, such as 7, yield null.
        /// </summary>
        private ResourceNode GetNodeResource(int type)
        {
            if (type == 1)//Project1
                return new ProjectResource();
            if (type == 2)//Material2
                return new MaterialResource();
            if (type == 3)//Scene3
                return new SceneResource();
            if (type == 4)//Animation4
                return new AnimationResource();
            if (type == 5)//File5
                return new FileResource();
            if (type == 6)//Mesh6
                return new MeshResource();
            if (type == 8)//Texture8
                return new TextureResource();
            if (type == 9)//ProjectCustomDataTemplateResoure9
                return new ProjectCustomDataTemplateResource();
            if (type == 10)//SceneCustomDataTemplateResoure10
                return new SceneCustomDataTemplateResource();
            if (type == 11)//AnimationCustomDataTemplateResoure11
                return new AnimationCustomDataTemplateResource();
            if (type == 12)//ObjectCustomDataTemplateResource12
                return new ObjectCustomDataTemplateResource();
            if (type == 13)
                return new TimelineCustomDataTemplateResource();
            return null;
        }

        /// <summary>
        /// Picks this local reader for project resources whose URI scheme is file.
        /// </summary>
        public readonly static Predicate<IResourceNode> Match = (resource) =>
        {
            return resource is ProjectResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == Uri.UriSchemeFile;
        };

    }

    /// <summary>
    /// 工程资源读取(网络)
    /// </summary>
    public class LoadStrategy_Project_ES_4_0_www : LoadStrategy_Project_ES_4_0
    {
        public LoadStrategy_Project_ES_4_0_www(Uri uri)  : base(uri)
        {

        }
        /// <summary>
        /// The tree is filled, and Loaded raised, only when WWWBytesReader invokes this callback
        /// with the downloaded bytes.
        /// </summary>
        public override void Load(ProjectResource resource, ContainerNode root)
        {         
            Action<byte[]> a = delegate (byte[] bytes) {
                using (var reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    Load(resource, reader);
                }
                Loaded();
            };
            WWWBytesReader.Instance.Load(uri, a);
        }

        /// <summary>
        /// new hides the base Match; this one selects project resources whose scheme is http or
        /// jar.
        /// </summary>
        public new readonly static Predicate<IResourceNode> Match = (resource) =>
        {
            return resource is ProjectResource && (resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == Uri.UriSchemeHttp || resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "jar");
        };
    }
}
