/*
 * Saves a project resource to a local file in the 4.1 layout, which LoadStrategy_Project_ES_4_1
 * reads back. It writes the shared header and the editor version, then the resource tree
 * depth-first, the unit scale and each custom-data entry with fields and template GUID. A
 * dictionary of written nodes turns repeats into -1 records, and resource paths under the target
 * file's directory are stored relative to it. Only after a complete write does it stamp the
 * resource's Info as an available PRO version 1 record and raise Saved; failures are logged and
 * rethrown.
 */
using System.IO;

using UnityEngine;

using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree.IO
{
    using RuntimeData;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 工程资源保存
    /// </summary>
    public class SaveStrategy_Project_ES_4_1 : SaveStrategy_ES<ProjectResource>
    {

        public SaveStrategy_Project_ES_4_1(Uri uri) : base(uri)
        {
        }

        public override void Save(ProjectResource resource, ContainerNode root)
        {
            try
            {
                // The unescaped path of the strategy URI is both the file written and the source
                // of the base directory for relative paths.
                string saveToFilePath = Uri.UnescapeDataString(uri.AbsolutePath);
                using (var writer = ES2Writer.Create(saveToFilePath))
                {
                    Action<INode> recursivelySave = null;
                    // Maps each GUID to the node instances already written under it; instance
                    // identity, not the GUID alone, decides whether a node is a repeat.
                    Dictionary<Guid, List<INode>> guidDic = new Dictionary<Guid, List<INode>>();

                    Func<string, string[]> split = o => o.Split(new char[] { '/', '\\' });
                    string[] pathCut = split(Uri.UnescapeDataString(uri.AbsolutePath));
                    string currUri = string.Empty;
                    // Keeps every segment but the last, each followed by a slash, so the file name
                    // is dropped from the path.
                    for (int i = 0; i < pathCut.Length - 1; i++)
                    {
                        currUri += pathCut[i] + "/";
                    }
                    // Built from the save target, so relative paths written here are relative to
                    // where the file is written. The loader resolves them against the loaded
                    // resource's own directory.
                    Uri currentProjectUri = new Uri("file:///" + currUri);
                    bool isRelativePath = true;
                    recursivelySave = inode =>
                    {
                        // Compares stored instances by reference: a second visit of the same
                        // object writes -1. The loader consumes that record without adding a node,
                        // and it also ends any cycle back to an ancestor.
                        if (guidDic.ContainsKey(inode.Guid))
                        {
                            for (int i = 0; i < guidDic[inode.Guid].Count; i++)
                            {
                                if (guidDic[inode.Guid][i] == inode)
                                {
                                    writer.Write(-1);
                                    return;
                                }
                            }
                        }
                        // The node is registered before its children are written, so a descendant
                        // that points back to it is caught above.
                        if (!guidDic.ContainsKey(inode.Guid))
                        {
                            guidDic.Add(inode.Guid, new List<INode>());
                            guidDic[inode.Guid].Add(inode);
                        }
                        else
                        {
                            guidDic[inode.Guid].Add(inode);
                        }
                        if (inode is ResourceNode)
                        {
                            // Resource record: type code, GUID string, name, then a bool flag and
                            // the path.
                            writer.Write(GetNodeType(inode));
                            writer.Write(inode.Guid.ToString());
                            writer.Write(inode.Name);
                            var resourceUri = (inode as ResourceNode).Uri;
                            // URIs with a type query parameter are tested with Uri.IsBaseOf;
                            // others get a substring check on the unescaped absolute URIs.
                            if (resourceUri.Params().ContainsKey("type"))
                            {
                                if (currentProjectUri.IsBaseOf(resourceUri))
                                {
                                    // The directory path text is removed wherever it occurs in the
                                    // resource path, leaving the part that the loader appends to
                                    // its own base.
                                    string relativePath = Uri.UnescapeDataString((inode as ResourceNode).Uri.AbsolutePath).Replace(Uri.UnescapeDataString(currentProjectUri.AbsolutePath), string.Empty);
                                    isRelativePath = true;
                                    writer.Write(isRelativePath);
                                    writer.Write(relativePath);
                                }
                                else
                                {
                                    isRelativePath = false;
                                    writer.Write(isRelativePath);
                                    // Paths outside the directory are stored as the full URI
                                    // string with the flag false, and the loader builds the URI
                                    // from it directly.
                                    writer.Write((inode as ResourceNode).Uri.ToString());
                                }
                            }
                            else
                            {
                                if (Uri.UnescapeDataString(resourceUri.AbsoluteUri).Contains(Uri.UnescapeDataString(currentProjectUri.AbsoluteUri)))
                                {
                                    string relativePath = Uri.UnescapeDataString((inode as ResourceNode).Uri.AbsolutePath).Replace(Uri.UnescapeDataString(currentProjectUri.AbsolutePath), string.Empty);
                                    isRelativePath = true;
                                    writer.Write(isRelativePath);
                                    writer.Write(relativePath);
                                }
                                else
                                {
                                    isRelativePath = false;
                                    writer.Write(isRelativePath);
                                    writer.Write((inode as ResourceNode).Uri.ToString());
                                }

                            }

                        }
                        else if (inode is ContainerNode)
                        {
                            // Container record: code 0, GUID string, name, child count; a null
                            // Nodes list counts as no children.
                            writer.Write(0);
                            writer.Write(inode.Guid.ToString());
                            writer.Write(inode.Name);
                            if ((inode as ContainerNode).Nodes == null)
                            {
                                writer.Write(0);
                                return;
                            }

                            // Null children are left out of both the count and the recursion,
                            // keeping the count equal to the records that follow.
                            writer.Write((inode as ContainerNode).Nodes.Where(x => x != null).ToList().Count);// 保存个数
                            (inode as ContainerNode).Nodes.ForEach(x =>
                            {
                                if (x == null) return;// x不能为空
                                recursivelySave(x); // 递归保存类型 
                            });
                        }
                    };
                    // Header with tag pro and version 1, then the editor version, in the order the
                    // 4.1 loader reads them.
                    WriteHeader(writer, "pro", 1);
                    writer.Write(resource.ProjectData.EditorVersion);
                    // The root container is written first, so on load its record fills the
                    // project's Resources container.
                    recursivelySave(resource.Resources);
                    //单位比例
                    ProjectData projectData = resource.ProjectData;
                    // The unit scale follows the tree as a single string.
                    writer.Write(projectData.UnitScale);

                    //工程 自定义数据
                    writer.Write(projectData.CustomDataList.Count);
                    // Each entry is written as name and field count, then per field the type
                    // string, name and a value that SaveUntypedValue writes according to that type
                    // string.
                    foreach (var cd in projectData.CustomDataList)
                    {
                        writer.Write(cd.Name);
                        //自定义变量
                        writer.Write(cd.Fields.Count);
                        for (int i = 0; i < cd.Fields.Count; i++)
                        {
                            //类型+变量名+值
                            writer.Write(cd.Fields[i].Type.ToString());
                            writer.Write(cd.Fields[i].Name);
                            SaveUntypedValue(writer, cd.Fields[i].Type.ToString(), cd.Fields[i].Value);
                        }
                        //GUID
                        byte[] bytes = cd.Template == null || resource.Resources.FindResource(cd.Template) == null ? Guid.Empty.ToByteArray() : resource.Resources.FindResource(cd.Template).Guid.ToByteArray();
                        // Template GUID as bytes, or Guid.Empty when the entry has no template or
                        // FindResource cannot find it in the tree.
                        writer.Write(bytes);
                    }
                    writer.Save();
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                throw;
            }
            // Reached only when no exception escaped, so a failed write leaves Info unchanged. The
            // typeName and version set here are what the 4.1 loader's Match checks.
            resource.Info = new ResourceInfo()
            {
                state = ResourceState.Available,
                typeName = "PRO",
                version = 1,
                localUri = uri,
            };
            Saved();
        }
        /// <summary>
        /// 获取Node的类型
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private int GetNodeType(INode node)
        {
            // Type codes shared with the loader's table. Checks run in order and the first
            // is-match wins, so a subclass of an earlier-listed class takes that class's code, and
            // unknown nodes get -2.
            if (node is ProjectResource)//Project1
                return 1;
            if (node is MaterialResource)//Material2
                return 2;
            if (node is SceneResource)//Scene3
                return 3;
            if (node is AnimationResource)//Animation4
                return 4;
            if (node is FileResource)//File5
                return 5;
            if (node is MeshResource)//Mesh6
                return 6;
            if (node is TextureResource)//Texture8
                return 8;
            if (node is ProjectCustomDataTemplateResource)//ProjectCustomDataTemplateResoure9
                return 9;
            if (node is SceneCustomDataTemplateResource)//SceneCustomDataTemplateResoure10
                return 10;
            if (node is AnimationCustomDataTemplateResource)//AnimationCustomDataTemplateResoure11
                return 11;
            if (node is ObjectCustomDataTemplateResource)//ObjectCustomDataTemplateResource12
                return 12;
            if (node is TimelineCustomDataTemplateResource)//TimelineCustomDataTemplateResource13
                return 13;
            return -2;
        }

        /// <summary>
        /// Picks this saver for project resources with a file scheme URI.
        /// </summary>
        public readonly static Predicate<IResourceNode> Match = (resource) =>
        {
            return resource is ProjectResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == Uri.UriSchemeFile;
        };
    }
}
