/*
 * Classifies x against the interval spanned by A and B, and each method treats the endpoints
 * differently. Every call first fires In (e6) or Out (e7), then position events. Left (e1) and
 * Right (e2) mean x equals the lower or upper bound, and Center (e3) means x lies strictly between
 * them. OutLeft (e4) and OutRight (e5) mean x is below or above the interval, or sits on a bound
 * that the method excludes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace EzStoryboard.Nodes
{
    /// <summary>
    /// 判断某个数是否在指定区间
    /// </summary>
    [StoryNode("Float边界检测", "Compare")]
    public sealed class CompareFloatRangeNode : StoryNode
    {
        [NodeMember("x", true)]
        public NodeProperty<float> x = new NodeProperty<float>(0);
        [NodeMember("A", true)]
        public NodeProperty<float> a = new NodeProperty<float>(0);
        [NodeMember("B", true)]
        public NodeProperty<float> b = new NodeProperty<float>(0);
        [NodeMember("Left", true)]
        public NodeEvent e1 = new NodeEvent();
        [NodeMember("Right", true)]
        public NodeEvent e2 = new NodeEvent();
        [NodeMember("Center", true)]
        public NodeEvent e3 = new NodeEvent();
        [NodeMember("OutLeft", true)]
        public NodeEvent e4 = new NodeEvent();
        [NodeMember("OutRight", true)]
        public NodeEvent e5 = new NodeEvent();
        [NodeMember("In", true)]
        public NodeEvent e6 = new NodeEvent();
        [NodeMember("Out", true)]
        public NodeEvent e7 = new NodeEvent();

        [NodeMember("[min,max]", true)]
        public void c1()
        {
            // A and B may come in either order, because min and max normalise them; A=5 and B=1
            // gives the interval 1 to 5.
            var min = a.GenericValue < b.GenericValue ? a.GenericValue : b.GenericValue;
            var max = a.GenericValue > b.GenericValue ? a.GenericValue : b.GenericValue;
            // This is the closed interval: with bounds 1..5, x=1 fires In then Left. If min equals
            // max, x on that value fires In, Left and Right together.
            if (x.GenericValue >= min && x.GenericValue <= max)
            {
                e6.Send();
                if (x.GenericValue == min)
                {
                    e1.Send();
                }
                if (x.GenericValue == max)
                {
                    e2.Send();
                }
                if (x.GenericValue != min && x.GenericValue != max)
                {
                    e3.Send();
                }
            }
            else
            {
                // A NaN x fails every comparison, so it lands here and fires only Out.
                e7.Send();
                if (x.GenericValue < min)
                {
                    e4.Send();
                }
                if (x.GenericValue > max)
                {
                    e5.Send();
                }
            }
        }

        [NodeMember("(min,max)", true)]
        public void c2()
        {
            var min = a.GenericValue < b.GenericValue ? a.GenericValue : b.GenericValue;
            var max = a.GenericValue > b.GenericValue ? a.GenericValue : b.GenericValue;
            // This is the open interval, so a bound value counts as outside and fires Out, its
            // Left or Right event, and its OutLeft or OutRight event.
            if (x.GenericValue > min && x.GenericValue < max)
            {
                e6.Send();
                e3.Send();
            }
            else
            {
                e7.Send();
                if (x.GenericValue == min)
                {
                    e1.Send();
                }
                if (x.GenericValue == max)
                {
                    e2.Send();
                }
                // Because of <=, x equal to min reports OutLeft as well as Left; x=1 with bounds
                // 1..5 fires Out, Left and OutLeft.
                if (x.GenericValue <= min)
                {
                    e4.Send();
                }
                if (x.GenericValue >= max)
                {
                    e5.Send();
                }
            }
        }

        [NodeMember("[min,max)", true)]
        public void c3()
        {
            var min = a.GenericValue < b.GenericValue ? a.GenericValue : b.GenericValue;
            var max = a.GenericValue > b.GenericValue ? a.GenericValue : b.GenericValue;
            // This interval includes min only: with bounds 1..5, x=1 fires In and Left, while x=5
            // falls to the else branch.
            if (x.GenericValue >= min && x.GenericValue < max)
            {
                e6.Send();
                if (x.GenericValue == min)
                {
                    e1.Send();
                }
                // Inside this branch x is already below max, so this reduces to x not equal to
                // min.
                if (x.GenericValue != min && x.GenericValue != max)
                {
                    e3.Send();
                }
            }
            else
            {
                e7.Send();
                // x equal to the excluded max fires Out, Right and OutRight. When min equals max
                // nothing is ever inside, so x on that value also ends up here.
                if (x.GenericValue == max)
                {
                    e2.Send();
                }
                if (x.GenericValue < min)
                {
                    e4.Send();
                }
                if (x.GenericValue >= max)
                {
                    e5.Send();
                }
            }
        }

        [NodeMember("(min,max]", true)]
        public void c4()
        {
            var min = a.GenericValue < b.GenericValue ? a.GenericValue : b.GenericValue;
            var max = a.GenericValue > b.GenericValue ? a.GenericValue : b.GenericValue;
            // This interval includes max only and mirrors c3: with bounds 1..5, x=5 fires In and
            // Right, and x=1 fires Out, Left and OutLeft.
            if (x.GenericValue > min && x.GenericValue <= max)
            {
                e6.Send();
                if (x.GenericValue == max)
                {
                    e2.Send();
                }
                if (x.GenericValue != min && x.GenericValue != max)
                {
                    e3.Send();
                }
            }
            else
            {
                e7.Send();
                if (x.GenericValue == min)
                {
                    e1.Send();
                }
                if (x.GenericValue <= min)
                {
                    e4.Send();
                }
                if (x.GenericValue > max)
                {
                    e5.Send();
                }
            }
        }
    }
}
