/*
 * Applies one arithmetic operation to inputs A and B, chosen by which entry is invoked, and
 * overwrites the result property on each call; the previous result is not kept.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EzStoryboard.Nodes
{
    /// <summary>
    /// Float +-*/节点
    /// </summary>
    [StoryNode("Float数学计算", "Math")]
    public sealed class FloatMathNode : StoryNode
    {
        [NodeMember("A", true)]
        public NodeProperty<float> f1 = new NodeProperty<float>(0f);
        [NodeMember("B", true)]
        public NodeProperty<float> f2 = new NodeProperty<float>(0f);
        [NodeMember("result", true)]
        public NodeProperty<float> result = new NodeProperty<float>(0f);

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
            // A zero divisor, including -0f, yields 0 instead of the infinity or NaN that float
            // division would give; for example, 5/0 gives 0, while 7/2 gives 3.5.
            if (f2.GenericValue == 0f)
            {
                result.GenericValue = 0f;
                return;
            }
            result.GenericValue = f1.GenericValue / f2.GenericValue;
        }
    }
}
