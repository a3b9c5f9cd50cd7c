/*
 * Keeps an observable list of child nodes and two indexes derived from it: a Guid-to-node
 * dictionary of the direct children, and a list of the direct children that are themselves
 * ContainerNodes. The constructor subscribes to the list's add and remove events, so both indexes
 * follow every add and remove, and RefreshDictionaryAndNodes rebuilds them from the list. The Guid
 * search walks down through those indexes level by level, while the name search walks Nodes
 * directly. Collection and item change notifications from the list are re-raised on this node's
 * own events and then passed to the inherited Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraraRo.IV.ResourceTree
{
    public class ContainerNode : Node
    {
        public event Common.OnChange OnCollectionChange = delegate { };
        public event Common.OnChange OnCollectionItemChange = delegate { };

        /// <summary>
        /// The list that holds the children; guidAndReources and containerNodesChildren are derived
        /// from it and are only correct while the handlers wired in the constructor stay attached.
        /// </summary>
        private Common.ObservableList<INode> nodes = new Common.ObservableList<INode>();
        public Common.ObservableList<INode> Nodes { get { return nodes; } }

        /// <summary>
        /// Holds direct children only, not grandchildren; Dictionary.Add throws when a second child
        /// with an already indexed Guid is added.
        /// </summary>
        public Dictionary<Guid, INode> guidAndReources = new Dictionary<Guid, INode>();
        /// <summary>
        /// Direct children that are ContainerNodes, in the order they were added; the indexers and
        /// the Guid search descend only through this list.
        /// </summary>
        public List<ContainerNode> containerNodesChildren = new List<ContainerNode>();

        public ContainerNode()
            : base()
        {
            // Without these subscriptions the two indexes would not change when children are added
            // or removed, and this node's change events would never fire.
            nodes.OnCollectionChange += CollectionChanged;
            nodes.OnCollectionItemChange += CollectionItemChanged;
            nodes.OnCollectionAddItem += onCollectionAddItem;
            nodes.OnCollectionRemoveItem += onCollectionRemoveItem;
        }

        /// <summary>
        /// Searches only direct container children, so a plain child with a matching Guid gives
        /// null here even though guidAndReources holds it.
        /// </summary>
        public ContainerNode this[Guid guid]
        {
            get
            {
                if (nodes != null)
                    return containerNodesChildren.FirstOrDefault(node => node.Guid == guid);
                else
                    return null;
            }
        }

        public ContainerNode this[string name]
        {
            get
            {
                if (nodes != null)
                    return containerNodesChildren.FirstOrDefault(node => node.Name == name);
                else
                    return null;
            }
        }
        
        /// <summary>
        /// The index counts container children only: with children [leaf, containerA], this[0] is
        /// containerA. An index at or past that count gives null.
        /// </summary>
        public ContainerNode this[int index]
        {
            get
            {
                if (nodes != null && containerNodesChildren.Count > index)
                    return containerNodesChildren[index];
                else
                    return null;
            }
        }

        /// <summary>
        /// With recursively false only this node's direct children are checked. A found node that
        /// is not a T makes the cast throw, while a miss gives default(T).
        /// </summary>
        public virtual T FindNodeByID<T>(Guid guid, bool recursively = true)
        {
            var node = RecursivelyFindNode(this, guid, null, recursively);
            if (node == null)
            {
                return default(T);
            }
            return (T)node;
        }

        /// <summary>
        /// Passes Guid.Empty so that RecursivelyFindNode takes its name branch; a null name matches
        /// nothing and gives default(T).
        /// </summary>
        public virtual T FindNodeByName<T>(string name, bool recursively = true)
        {
            var node = RecursivelyFindNode(this, Guid.Empty, name, recursively);
            if (node == null)
            {
                return default(T);
            }
            return (T)node;
        }

        /// <summary>
        /// A non-empty guid is looked up in the dictionaries, first this node's and then each
        /// container descendant's. Otherwise a non-null name is matched by walking Nodes from the
        /// given node.
        /// </summary>
        private INode RecursivelyFindNode(INode node, Guid guid, string name = null, bool recursively = true)
        {
            if (guid != Guid.Empty)
            {
                //第一次找根的子节点
                if (guidAndReources.ContainsKey(guid))
                {
                    return guidAndReources[guid];
                }
                //根的子节点里找不到，再依次查找子节点里有没有子ContainerNode
                else
                {
                    if (!recursively)
                        return null;
                    // Declared as null first so that the lambda can call itself.
                    Func<List<ContainerNode>, INode> func = null;
                    func = (containerNodes) =>
                    {
                        // Depth first: a container's own dictionary is checked, then its whole
                        // subtree, before the next sibling is tried, so the first match in that
                        // order wins.
                        for (int i = 0; i < containerNodes.Count; i++)
                        {
                            //如果里面包含想要的资源，则返回
                            if (containerNodes[i].guidAndReources.ContainsKey(guid))
                            {
                                return containerNodes[i].guidAndReources[guid];
                            }
                            //如果没有，就递归查找下一级节点的子节点
                            INode actNode = func(containerNodes[i].containerNodesChildren);
                            if (actNode != null)
                            {
                                return actNode;
                            }
                        }
                        return null;
                    };
                    return func(containerNodesChildren);
                }
            }
            else if (guid == Guid.Empty && name != null)
            {
                // Guids already visited are skipped, so a node reached twice, or a cycle back to
                // an ancestor, ends that branch instead of recursing without end.
                List<Guid> guidList = new List<Guid>();
                Func<INode, INode> func = null;
                func = (funcnode) =>
                {
                    if (guidList.Contains(funcnode.Guid))
                        return null;
                    guidList.Add(funcnode.Guid);

                    // Plain nodes have no children, so the descent stops at them.
                    if (funcnode as ContainerNode == null)
                        return null;
                    ContainerNode cNode = funcnode as ContainerNode;
                    if (cNode.Nodes == null)
                        return null;
                    foreach (var item in cNode.Nodes)
                    {
                        // guid is always empty in this branch, so only the name test can match.
                        // Each child is tested before its subtree: with root [A containing X named
                        // "n", B named "n"], X is returned, not B.
                        if ((name != null && name == item.Name) || ((guid != Guid.Empty && item.Guid == guid)))
                            return item;

                        // Non-recursive search compares only the starting node's direct children.
                        if (!recursively)
                            continue;

                        var res = func(item);
                        if (res != null)
                            return res;
                    }
                    return null;
                };
                return func(node);
            }
            else
            {
                // Reached when the guid is empty and the name is null; nothing is searched.
                return null;
            }
        }

        /// <summary>
        /// This node's own event fires before Changed notifies further up.
        /// </summary>
        public void CollectionChanged()
        {
            OnCollectionChange();
            Changed();
        }

        public void CollectionItemChanged()
        {
            OnCollectionItemChange();
            Changed();
        }

        /// <summary>
        /// A container child goes into both indexes, and any other child only into the dictionary.
        /// </summary>
        private void onCollectionAddItem(INode node)
        {
            if (node as ContainerNode != null)
            { containerNodesChildren.Add(node as ContainerNode); }
            guidAndReources.Add(node.Guid, node);
        }

        /// <summary>
        /// List.Remove drops the first matching entry. Removing a Guid that is not in the
        /// dictionary does nothing.
        /// </summary>
        private void onCollectionRemoveItem(INode node)
        {
            if (node as ContainerNode != null)
            { containerNodesChildren.Remove(node as ContainerNode); }
            guidAndReources.Remove(node.Guid);
        }

        /// <summary>
        /// Clears both indexes and re-adds every child in list order. A duplicate Guid among the
        /// children makes Add throw partway through.
        /// </summary>
        public void RefreshDictionaryAndNodes()
        {
            guidAndReources.Clear();
            containerNodesChildren.Clear();

            for (int i = 0; i < nodes.Count; i++)
            {
                guidAndReources.Add(nodes[i].Guid, nodes[i]);
                if (nodes[i] as ContainerNode != null)
                { containerNodesChildren.Add(nodes[i] as ContainerNode); }
            }
        }
    }
}
