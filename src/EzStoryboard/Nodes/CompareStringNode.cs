/*
 * Compares two strings for equality, stores the outcome in both a resource and a property, then
 * fires either the equal or the not-equal event.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

// ReSharper disable once CheckNamespace
namespace EzStoryboard.Nodes
{
    /// <summary>
    /// 判断两个String是否相等节点
    /// </summary>
    [StoryNode("String分支", "Compare")]
    public sealed class CompareStringNode : StoryNode
    {
        [NodeMember("A", true)]
        public NodeProperty<string> a = new NodeProperty<string>(string.Empty);
        [NodeMember("B", true)]
        public NodeProperty<string> b = new NodeProperty<string>(string.Empty);
        [NodeMember("结果", false)]
        public NodeResource<bool> r = new NodeResource<bool>(false);
        [NodeMember("结果", false)]
        public NodeProperty<bool> rs = new NodeProperty<bool>(false);
        [NodeMember("相等时", true)]
        public NodeEvent e1 = new NodeEvent();
        [NodeMember("不相等时", true)]
        public NodeEvent e2 = new NodeEvent();

        [NodeMember("Do", true)]
        public void doNode()
        {
            // string.Equals(string) is ordinal and case-sensitive, so "Abc" and "abc" differ. A
            // null B gives false, while a null A throws before anything is stored or sent.
            rs.GenericValue = r.GenericValue = a.GenericValue.Equals(b.GenericValue);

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
