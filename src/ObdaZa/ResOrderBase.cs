/*
 * Base for orders that handle resource files. It adds a progress value and a total size summed
 * from the sizes in needhandleRes.
 */
using UnityEngine;

namespace ObdaZa
{
    public class ResOrderBase : OrderBase
    {
     /// <summary>
     /// 进度（0-100）
     /// </summary>
        public float progress = 0;
     protected long totalsize;

        public long TotalSize
        {
            get
            {
                // Sums the sizes only while the cached total is zero or less. Once positive it
                // stays fixed, so resources added or removed later don't change it. Example: sizes
                // 300 and 700 give 1000 on the first read.
                if(totalsize <= 0) {
                    for (ushort i = 0; i < needhandleRes.Count; i++)
                    {
                        totalsize += needhandleRes[i].size;
                    }
                }
                return totalsize;
                
            }
            set
            {
                
            }
        }

        /// <summary>
        /// 清除资源
        /// </summary>
        public override void deleteself()
        {
            // Clears only the resources; unlike the base version, the message-ID lists are kept.
            needhandleRes.Clear();
        }

        public virtual void deleteNeedHandleRes(string path)
        {
            // Walks backwards so RemoveAt doesn't shift entries yet to be checked; every info with
            // the path is removed.
            for (int i = needhandleRes.Count - 1; i >= 0; i--)
            {
                var info = needhandleRes[i];
                if (info.path == path) {
                    needhandleRes.RemoveAt(i);
                }
            }
        }
    }
}
