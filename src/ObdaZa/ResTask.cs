/*
 * Shared fields for resource tasks: path, progress, size, ids and retry settings that runners read
 * and update.
 */
using UnityEngine;

namespace ObdaZa
{
    public class ResTask : TaskBase
	{
        public const int OneOrderMaxDownCount = 1;
        /// <summary>
        /// 保存路径，相对路径，空为下载在默认路径，所有的请求都是相对路径，不需要专门获取路劲
        /// </summary>
     
        public string path;
        public float progress { get; set; }
        public bool autostart;
        /// <summary>
        /// Retry budget, read and decremented by the WWW download error state.
        /// </summary>
        public ushort autoresettime;
        public long size;
        public long resid;
        public string resinfoname = "resinfo";
        public ResTask()
        {
  
        }
        
	}
}
