/*
 * Compares two bool inputs, stores whether they match in both a resource and a property, then
 * fires exactly one of two events.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

// ReSharper disable once CheckNamespace
namespace EzStoryboard.Nodes
{
    /// <summary>
    /// 判断两个Bool是否相等节点
    /// </summary>
    [StoryNode("Bool分支","Compare")]
    public sealed class CompareBoolNode : StoryNode
    {
        [NodeMember("A",true)]
        public NodeProperty<bool> a = new NodeProperty<bool>(false);
        [NodeMember("B",true)]
        public NodeProperty<bool> b = new NodeProperty<bool>(false);
        [NodeMember("结果",false)]
        public NodeResource<bool> r = new NodeResource<bool>(false);
        /// <summary>
        /// Holds the same value as r, so the result can be read either as a resource or as a
        /// property.
        /// </summary>
        [NodeMember("结果", false)]
        public NodeProperty<bool> rs = new NodeProperty<bool>(false);
        [NodeMember("相等时",true)]
        public NodeEvent e1 = new NodeEvent();
        [NodeMember("不相等时", true)]
        public NodeEvent e2 = new NodeEvent();

        [NodeMember("Do", true)]
        public void doNode()
        {
            rs.GenericValue = r.GenericValue = a.GenericValue == b.GenericValue;

            // e1 and e2 are exclusive, so each call fires exactly one of them; for example, A=true
            // and B=false fires e2.
            if (r.GenericValue)
            {
                e1.Send();
            }
            else
            {
                e2.Send();
            }
        }

       



    }
}
