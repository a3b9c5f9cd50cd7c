/*
 * Represents a project as a ProjectData package plus a tree of container and resource nodes rooted
 * at Resources. CreatePreparedTree builds the fixed folder layout, and the project counts as
 * initialized as soon as that root holds any node. Load runs a strategy and, when it finishes,
 * loads every node in the screenshots container. Save first gives resource nodes of the listed
 * kinds that lack a URI one derived from the project's own URI, then saves the project. SaveAll
 * also walks the tree calling Save on each resource node. Unload walks the tree unloading
 * resources, then clears both the data and the tree.
 */
using System;
using System.Collections.Generic;
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree.IO;
using BraraRo.IV.RuntimeData;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// 工程资源包含工程数据包与工程的资源树
    /// </summary>
    public class ProjectResource : ResourceNode
    {
        /* -----内存加载的工程数据对象，手机端可节省相应的内存----- */
        protected ProjectData projectdata = new ProjectData();
        //工程数据包对外访问修改
        public ProjectData ProjectData
        {
            get { return projectdata; }
            set { projectdata = value; }
        }

        /* -----内存加载的工程资源树结构对象，手机端可节省相应的内存----- */
        protected ContainerNode resources = new ContainerNode();
        public ContainerNode Resources
        {
            get { return resources; }
        }

        /* -----构造方法----- */
        public ProjectResource(){}

        /* -----初始化与卸载方法----- */
        public override bool Initialized
        {
            get
            {
                // Only the top level is counted, so a tree fresh from CreatePreparedTree counts as
                // initialized even though no resource has been loaded.
                return resources.Nodes.Count > 0;
            }
        }
        public override void Unload()
        {
            //卸载工程资源树结构
            Action<INode> action = null;
            // Guids already visited; a node whose Guid has been seen is skipped, so repeated nodes
            // are unloaded once and the walk cannot loop.
            List<Guid> guidList = new List<Guid>();
            action = (inode) =>
            {
                if (inode == null)
                {
                    return;
                }
                if (guidList.Contains(inode.Guid))
                {
                    return;
                }
                guidList.Add(inode.Guid);
                // Any node that is not a resource is treated as a container and recursed into.
                if (inode is ResourceNode)
                {
                    (inode as ResourceNode).Unload();
                }
                else
                {
                    (inode as ContainerNode).Nodes.ForEach(action);
                }
            };
            // The walk runs before the data and the tree are cleared, so each node is still
            // reachable when it gets its Unload call.
            action(resources);

            //卸载工程数据包
            projectdata.Clear();
            //重置工程资源树结构
            resources.Nodes.Clear();
        }
        /// <summary>
        /// 加载工程，完成后加载截图节点下的资源
        /// </summary>
        public override void Load(ContainerNode root = null)
        {
            Prepare((result) =>
            {
                // Unlike the other resources there is no Initialized check, so a loaded project
                // can be loaded again once no load is running.
                if (loadStrategy != null)
                {
                    return;
                }
                if (loadStrategy == null || (saveStrategy == null && deleteStrategy == null))
                {
                    if (loadStrategy == null)
                    {
                        loadStrategy = ResourceStrategyFactory.GetLoadStrategy(this);
                    }
                    if (loadStrategy == null)
                    {
                        return;
                    }
                    loadStrategy.OnLoaded += () =>
                    {
                        loadStrategy = null;
                        // Each child of the node named screenshots is cast to ResourceNode and
                        // loaded with the tree as its root; that node must exist and must hold
                        // only resource nodes, or this line throws.
                        resources["screenshots"].Nodes.ForEach((y) => (y as ResourceNode).Load(resources));
                        Loaded();
                    };
                    loadStrategy.Load(this, root);
                }
            }, false);
        }
        /// <summary>
        /// 保存工程，先为无链接的资源节点填充链接
        /// </summary>
        public override void Save(ContainerNode root = null)
        {
            if (Initialized == false || saveStrategy != null || loadStrategy != null || deleteStrategy != null)
            {
                return;
            }
            // URIs are filled in before the strategy is chosen, so the strategy and the saved tree
            // both see every assigned URI.
            FillingResourceUri();
            saveStrategy = ResourceStrategyFactory.GetSaveStrategy(this);
            if (saveStrategy != null)
            {
                saveStrategy.onSaved += () =>
                {
                    saveStrategy = null;
                    Saved();
                };
                // Called without a root; the resources in the tree are saved separately by
                // SaveAll.
                saveStrategy.Save(this);
            }
        }
        public void SaveAll()
        {
            // The project is saved first, which also fills in missing URIs before any child save
            // runs.
            Save();
            Action<INode> action = null;
            // Visited nodes are grouped by Guid and compared by reference, so two distinct nodes
            // that share a Guid are both saved, whereas Unload treats them as one.
            Dictionary<Guid, List<INode>> guidDic = new Dictionary<Guid, List<INode>>();
            action = (inode) =>
            {
                if (inode == null)
                {
                    return;
                }
                if (guidDic.ContainsKey(inode.Guid))
                {
                    for (int i = 0; i < guidDic[inode.Guid].Count; i++)
                    {
                        if (guidDic[inode.Guid][i] == inode)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    guidDic.Add(inode.Guid, new List<INode>());
                }
                guidDic[inode.Guid].Add(inode);
                // Each resource is saved with the whole tree as its root; its own guard skips it
                // when it is not initialized or is busy.
                if (inode is ResourceNode)
                {
                    (inode as ResourceNode).Save(resources);
                }
                else
                {
                    (inode as ContainerNode).Nodes.ForEach(action);
                }
            };
            action(resources);
        }

        /* -----内存写入方式具体操作，此文件夹结构可以进一步分割至文件系统内存写入接口及包装器内部----- */
        /// <summary>
        /// 资源树结构创建
        /// </summary>
        public void CreatePreparedTree()
        {
            // Existing nodes are removed without being unloaded.
            resources.Nodes.Clear();

            ContainerNode studio = new ContainerNode();
            studio.Name = "studio";
            ContainerNode screenshots = new ContainerNode();
            screenshots.Name = "screenshots";

            ContainerNode scenes = new ContainerNode();
            ContainerNode materials = new ContainerNode();
            ContainerNode textures = new ContainerNode();
            ContainerNode imports = new ContainerNode();
            ContainerNode templates = new ContainerNode();
            ContainerNode files = new ContainerNode();
            scenes.Name = "scenes";
            materials.Name = "materials";
            textures.Name = "textures";
            imports.Name = "imports";
            templates.Name = "templates";
            files.Name = "files";

            // Layout built here: studio holds scenes, materials, textures, imports, templates and
            // files; templates holds project, scene, object, timeline and animation; screenshots
            // sits beside studio at the top level.
            ContainerNode project = new ContainerNode();
            ContainerNode scene = new ContainerNode();
            ContainerNode obj3d = new ContainerNode();
            ContainerNode timeline = new ContainerNode();
            ContainerNode animation = new ContainerNode();
            project.Name = "project";
            scene.Name = "scene";
            obj3d.Name = "object";
            timeline.Name = "timeline";
            animation.Name = "animation";
            templates.Nodes.Add(project);
            templates.Nodes.Add(scene);
            templates.Nodes.Add(obj3d);
            templates.Nodes.Add(timeline);
            templates.Nodes.Add(animation);

            studio.Nodes.Add(scenes);
            studio.Nodes.Add(materials);
            studio.Nodes.Add(textures);
            studio.Nodes.Add(imports);
            studio.Nodes.Add(templates);
            studio.Nodes.Add(files);

            // Load looks up the screenshots node added here.
            resources.Nodes.Add(studio);
            resources.Nodes.Add(screenshots);
        }

        /// <summary>
        /// 添加资源节点链接
        /// </summary>
        private void FillingResourceUri()
        {
            //自包含方法，递归函数
            Action<INode> action = null;
            // This recursion keeps no visited set, unlike Unload and SaveAll, so it needs the tree
            // to be free of cycles.
            action = (inode) =>
            {
                if (inode is ContainerNode)
                {
                    foreach (INode i in (inode as ContainerNode).Nodes)
                    {
                        action(i);
                    }
                }
                else if (inode is ResourceNode)
                {
                    ResourceNode resourcenode = inode as ResourceNode;
                    // Nodes that already have a non-empty URI keep it; only null or empty ones are
                    // filled in.
                    if (resourcenode.Uri == null || resourcenode.Uri.ToString() == string.Empty)
                    {
                        // A resource node of any type not listed below keeps its empty URI.
                        if (resourcenode is AnimationResource)
                        {
                            // Each URI is relative and resolved against the project's Uri. It
                            // combines the resources folder, a new Guid from UriParts.ReturnGuid,
                            // the type's file extension, and a query giving the format and the
                            // type.
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.sanimation + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.animationType);
                        }
                        if (resourcenode is MaterialResource)
                        {
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.smaterial + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.materialType);
                        }
                        if (resourcenode is MeshResource)
                        {
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.smesh + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.meshType);
                        }
                        if (resourcenode is SceneResource)
                        {
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.sscene + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.sceneType);
                        }
                        if (resourcenode is TextureResource)
                        {
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.stexture + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.textureType);
                        }
                        // The five template kinds differ only in their extension and all use
                        // templateType in the query.
                        if (resourcenode is AnimationCustomDataTemplateResource)
                        {
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.sanimationtemplate + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.templateType);
                        }
                        if (resourcenode is ObjectCustomDataTemplateResource)
                        {
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.sobjecttemplate + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.templateType);
                        }
                        if (resourcenode is ProjectCustomDataTemplateResource)
                        {
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.sprojcettemplate + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.templateType);
                        }
                        if (resourcenode is SceneCustomDataTemplateResource)
                        {
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.sscenetemplate + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.templateType);
                        }
                        if (resourcenode is TimelineCustomDataTemplateResource)
                        {
                            resourcenode.Uri = new Uri(Uri, "." + FolderAspecct.Resources + UriParts.ReturnGuid() + FileExtension.stimelinetemplate + "?" + UriParts.format + UriParts.esfileFormat + UriParts.type + UriParts.templateType);
                        }
                    }
                }
            };
            action(resources);
        }

        /// <summary>
        /// 获得资源节点所属资源树父节点
        /// </summary>
        public ContainerNode GetNodeParent(INode inode)
        {
            Func<ContainerNode, ContainerNode> func = null;
            func = (node) =>
            {
                // Direct children are checked before the next level down, so the first container
                // that holds inode in depth-first order is returned; for a top-level node that
                // container is the root itself.
                if (node.Nodes.Contains(inode) == true)
                {
                    return node;
                }
                for (int i = 0; i < node.Nodes.Count; i++)
                {
                    if (node.Nodes[i] is ContainerNode)
                    {
                        // Only containers are searched, since they are the only nodes here that
                        // hold children.
                        ContainerNode containerNode = func(node.Nodes[i] as ContainerNode);
                        if (containerNode != null)
                        {
                            return containerNode;
                        }
                    }
                }
                // Null means inode is not found anywhere below this container.
                return null;
            };
            return func(resources);
        }
        public override void Delete()
        {

        }
    }
}
