/*
 * Reorders a parent's children by name. Do collects the children, sorts them with Comparison, and
 * writes each position back as its sibling index. Each character maps to a key: ASCII letters
 * compare case-insensitively, and two-byte GB2312 characters are grouped by a range table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes
{
    [StoryNode("Sort Child GameObject", "GameObject")]
    public sealed class SortChildNode : StoryNode
    {
        [NodeMember("Parent GameObject", true)]
        public NodeProperty<GameObject> parentGameObject = new NodeProperty<GameObject>(null);

        /// <summary>
        /// Holds 1 for increasing order and -1 for decreasing; Comparison returns this value or its
        /// negation, so the sign flips the whole order.
        /// </summary>
        private int _SortNumber = 1;

        [NodeMember("Do", true)]
        public void Do()
        {
            if (parentGameObject.GenericValue.transform.childCount == 0) return;

            var arr = new List<Transform>();
            for (int i = 0; i < parentGameObject.GenericValue.transform.childCount; i++)
                arr.Add(parentGameObject.GenericValue.transform.GetChild(i));

            // List.Sort is not stable, so children whose names compare equal can end up in any
            // relative order.
            arr.Sort(Comparison);
            for (int i = 0; i < arr.Count; ++i)
            {
                arr[i].SetSiblingIndex(i);
            }
            arr.Sort(Comparison);
            for (int i = 0; i < arr.Count; ++i)
            {
                arr[i].SetSiblingIndex(i);
            }
        }

        public bool IncreasingSort
        {
            get
            {
                if (_SortNumber > 0) return true;
                return false;
            }
            set
            {
                if (value) _SortNumber = 1;
                else _SortNumber = -1;
            }
        }

        public int Comparison(Transform a, Transform b)
        {
            var minLeng = Math.Min(a.name.Length, b.name.Length);
            // Only the first minLeng characters are compared; if they all match, as in "Item" and
            // "Item2", the names count as equal.
            for (int i = 0; i < minLeng; i++)
            {
                int resultb = GetSpellByOneChar(b.name[i]);
                int resulta = GetSpellByOneChar(a.name[i]);
                // For example, in increasing order "b" against "a" gives keys 66 and 65, so
                // resulta is larger and 1 is returned, which places "b" after "a".
                if (resultb > resulta)
                {
                    return -_SortNumber;
                }
                else if (resulta > resultb)
                {
                    return _SortNumber;
                }
            }
            return 0;
        }

        public int GetSpellByOneChar(char onechar)
        {
            var t = onechar.ToString();
            // Registers the code-page provider so that GB2312 can be looked up by name.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            byte[] array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(t);

            if (array.Length > 1)//如果大于1为汉字
            {
                int chrasc = array[0];
                int chrasc2 = array[1];
                // The two bytes are combined into one number, first byte times 256 plus the
                // second, for the table lookup.
                int specialIndex = chrasc * 256 + chrasc2;
                //获取双字节对应的区位号
                int[] chartable = new int[]
                {
                    45217,45253,45761,46318,46826,47010,47297,47614,48119,48119,49062,49324,49896,50371,50614,50622,50906,51387,51446,52218,52698,52698,52698,52980,53689,54481
                };
                // The table holds non-decreasing range starts, with 55290 closing the last range,
                // and equal neighbours form empty ranges that are never matched. A match returns
                // its index plus 200, which sorts after all ASCII keys, since those stay below
                // 128.
                for (int j = 0; j < 26; j++)
                {
                    int next = 55290;
                    if (j != 25) next = chartable[j + 1];
                    //判断首字母
                    if (chartable[j] <= specialIndex && specialIndex < next)
                    {
                        return j +200;
                    }
                }
                return 0;//如果遍历26个字母都不存在，那么字符是特殊符号，直接返回
            }
            else//不大于1为字母
            {

                // Bytes 95 to 122, which include the lowercase letters, are shifted down by 32, so
                // 'a' (97) yields 65, the same key as 'A'.
                if (array[0] > 94 && array[0] < 123)
                {
                    return array[0] - 32;
                }
                return array[0];
            }
        }
    }
}
