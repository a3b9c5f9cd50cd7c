/*
 * Download task for a resource's stream data that starts automatically, sets its error priority to
 * ignore and tags itself with the resource id plus "config".
 */
using UnityEngine;

namespace ObdaZa
{
    /// <summary>
    /// 远程文件下载任务
    /// </summary>
    public class StreamDataTask : DownResTask
    {

        public ErrorPriority errorpriority;

        public byte[] data;

        public StreamDataTask(ResInfo info)
        {
            autostart = true;
            type = TaskType.StreamDataTask;
            resid = info.id;
            resinfoname = info.resname;
            url = info.url;
            tag = info.id + "config";
            id = new IdWorker().nextId();
            errorpriority = ErrorPriority.ignore;
        }
    }
}// end of namespace
