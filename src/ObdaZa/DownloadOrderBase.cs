/*
 * A resource order tagged downloadResOrder, whose progress grows as the reported downloaded size
 * rises.
 */
using UnityEngine;

namespace ObdaZa
{
    public class DownloadOrderBase : ResOrderBase
    {
        private float lastsize = 0;
        //最大下载线程数(并发下载任务数)
        public int maxDownCount = 1;
        public DownloadOrderBase() : base()
        {
            
            type = OrderType.downloadResOrder;
        }
        /// <summary>
        /// Adds the growth since the last report as a fraction of TotalSize. Example: TotalSize
        /// 1000, last report 200 and cursize 450 add 0.25. A report equal to or below the last one
        /// changes nothing.
        /// </summary>
        public float CalcProgress(float cursize)
        {
            float increase = (cursize - lastsize)/ TotalSize;
            if (increase > 0)
            {
                progress += increase;
                lastsize = cursize;
            }
            return progress;
        }
    }
   
}
