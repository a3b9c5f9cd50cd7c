/*
 * Compares two floats and fires every event whose relation holds, so one call can fire several
 * outputs in a fixed order: equal or not-equal first, then greater, less, greater-or-equal and
 * less-or-equal.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EzStoryboard.Nodes
{
    /// <summary>
    /// 判断两个数是否相等节点
    /// </summary>
    [StoryNode("Float分支", "Compare")]
    public sealed class CompareFloatNode : StoryNode
    {
        [NodeMember("A", true)]
        public NodeProperty<float> a = new NodeProperty<float>(0);
        [NodeMember("B", true)]
        public NodeProperty<float> b = new NodeProperty<float>(0);
        [NodeMember("相等时", true)]
        public NodeEvent e1 = new NodeEvent();
        [NodeMember("不相等时", true)]
        public NodeEvent e2 = new NodeEvent();
        [NodeMember("大于时", true)]
        public NodeEvent e3 = new NodeEvent();
        [NodeMember("小于时", true)]
        public NodeEvent e4 = new NodeEvent();
        [NodeMember("大于等于时", true)]
        public NodeEvent e5 = new NodeEvent();
        [NodeMember("小于等于时", true)]
        public NodeEvent e6 = new NodeEvent();

        [NodeMember("Do", true)]
        public void doNode()
        {
            // This is an exact comparison with no tolerance for rounding error.
            if (a.GenericValue == b.GenericValue)
            {
                e1.Send();
            }
            else
            {
                e2.Send();
            }
            // For example, A=2 and B=1 fires e2, e3 and e5, while A=B fires e1, e5 and e6. If
            // either value is NaN, every comparison is false, so only e2 fires.
            if (a.GenericValue > b.GenericValue)
            {
                e3.Send();
            }
            if (a.GenericValue < b.GenericValue)
            {
                e4.Send();
            }
            if (a.GenericValue >= b.GenericValue)
            {
                e5.Send();
            }
            if (a.GenericValue <= b.GenericValue)
            {
                e6.Send();
            }
        }
    }
}
