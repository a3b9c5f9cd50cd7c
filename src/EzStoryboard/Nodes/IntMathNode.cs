/*
 * Integer arithmetic node: each invoked entry applies one operation to A and B and overwrites the
 * result property.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EzStoryboard.Nodes
{
    /// <summary>
    /// Int +-*/节点
    /// </summary>
    [StoryNode("Int数学计算", "Math")]
    public sealed class IntMathNode : StoryNode
    {
        [NodeMember("A", true)]
        public NodeProperty<int> f1 = new NodeProperty<int>(0);
        [NodeMember("B", true)]
        public NodeProperty<int> f2 = new NodeProperty<int>(0);
        [NodeMember("result", true)]
        public NodeProperty<int> result = new NodeProperty<int>(0);

        [NodeMember("+", true)]
        public void m1()
        {
            result.GenericValue = f1.GenericValue + f2.GenericValue;
        }

        [NodeMember("-", true)]
        public void m2()
        {
            result.GenericValue = f1.GenericValue - f2.GenericValue;
        }

        [NodeMember("*", true)]
        public void m3()
        {
            result.GenericValue = f1.GenericValue * f2.GenericValue;
        }

        [NodeMember("/", true)]
        public void m4()
        {
            // Integer division by zero would throw DivideByZeroException, so this returns 0
            // instead. Otherwise C# division truncates toward zero: 7/2 gives 3 and -7/2 gives -3.
            if (f2.GenericValue == 0)
            {
                result.GenericValue = 0;
                return;
            }
            result.GenericValue = f1.GenericValue / f2.GenericValue;
        }
    }
}
