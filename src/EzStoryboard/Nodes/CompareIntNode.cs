/*
 * Compares two ints and fires every event whose relation holds, in a fixed order: equal or
 * not-equal first, then greater, less, greater-or-equal and less-or-equal.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EzStoryboard.Nodes
{
    /// <summary>
    /// 判断两个数是否相等节点
    /// </summary>
    [StoryNode("Int分支", "Compare")]
    public sealed class CompareIntNode : StoryNode
    {
        [NodeMember("A", true)]
        public NodeProperty<int> a = new NodeProperty<int>(0);
        [NodeMember("B", true)]
        public NodeProperty<int> b = new NodeProperty<int>(0);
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
            // Exactly three events fire per call. A=B gives e1, e5 and e6; A>B gives e2, e3 and
            // e5; A<B gives e2, e4 and e6.
            if (a.GenericValue == b.GenericValue)
            {
                e1.Send();
            }
            else
            {
                e2.Send();
            }
            // The four checks below are independent ifs, so a graph wired to both e3 and e5 runs
            // both when A is greater, with e3 first.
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
