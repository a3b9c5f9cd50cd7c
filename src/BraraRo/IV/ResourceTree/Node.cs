/*
 * Base for tree nodes that gives each node an identifying Guid and a Name, plus an OnChange event
 * raised when the name is set or when Changed is called.
 */
using System;
using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// 节点类，为每个节点附加了唯一标记与名称
    /// </summary>
    public abstract class Node : INode, BraraRo.IV.Common.IObservable<INode>
    {
        /* -----基类为node添加了唯一标记----- */
        protected Guid guid = Guid.Empty;//节点标志

        public Guid Guid
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }

        /* -----ONCHANGE方法及重载构造函数----- */
        public event OnChange OnChange = () => { };
        public Node()
        {
            // Each node made this way gets a new random Guid; the other constructors keep whatever
            // Guid they are given, including Guid.Empty.
            guid = Guid.NewGuid();
        }
        public Node(Guid guid)
        {
            this.guid = guid;
        }
        public Node(Guid guid, string name)
        {
            this.guid = guid;
            // Written to the field directly, so construction raises no OnChange.
            this.name = name;
        }

        /* -----向外提供集合操作接口----- */
        public event OnChangeWithParameter<INode> OnCollectionAddItem;//集合增加元素回调
        public event OnChangeWithParameter<INode> OnCollectionRemoveItem;//集合移除元素回调

        /* -----Node名称----- */
        protected string name = string.Empty;
        public virtual string Name
        {
            get { return name; }
            set
            {
                // Setting the same name again still raises OnChange, because there is no equality
                // check.
                name = value;
                OnChange();
            }
        }
        //节点改变
        public void Changed()
        {
            // OnChange starts with an empty handler, so raising it with no subscribers does not
            // throw.
            OnChange();
        }
    }
}
