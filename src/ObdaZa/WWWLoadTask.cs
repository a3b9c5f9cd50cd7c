/*
 * Load task for a resource fetched through WWW; each constructor sets the path, a new id and an
 * onupdate handler that copies the request's progress into the task, and only the first
 * constructor stores an onfinish callback.
 */
using System;
using UnityEngine;

namespace ObdaZa
{
    /// <summary>
    /// WWW形式的AssetsBundle加载任务
    /// </summary>
    public class WWWLoadTask : ResLoadTask
    {
        /// <summary>
        /// 回调函数
        /// </summary>
        /// 

        public Action<WWW, string> onupdate;
        /// <summary>
        /// Completion callback, set only by the three-argument constructor.
        /// </summary>
        public Action<WWW, string> onfinish;


        public WWWLoadTask(string path,string tag, Action<WWW, string> onfinish)
        {
            type = TaskType.WWWLoadTask;
     
            this.path = path;
            this.tag = tag;
            this.onfinish = onfinish;

            id = new IdWorker().nextId();

            Action<WWW, string> action = new Action<WWW, string>((WWW www, string str) =>
                {
                    progress = www.progress;
                }
            );
            onupdate += action;
            if (onupdate != null)
                onupdate += onupdate;
        }

        public WWWLoadTask(string path, string tag)
        {
            type = TaskType.WWWLoadTask;

            this.path = path;
            this.tag = tag;

            id = new IdWorker().nextId();


            Action<WWW, string> action = new Action<WWW, string>((WWW www, string str) =>
                {
                    progress = www.progress;
                }
           );
            onupdate += action;
            if (onupdate != null)
                onupdate += onupdate;
        }

        /// <summary>
        /// Builds from a ResInfo, taking its path and id; tag stays unset.
        /// </summary>
        public WWWLoadTask(ResInfo resinfo)
        {
            type = TaskType.WWWLoadTask;
            path = resinfo.path;
            resid = resinfo.id;

            id = new IdWorker().nextId();

            Action<WWW, string> action = new Action<WWW, string>((WWW www, string str) =>
            {
                    progress = www.progress;
            }
            );
            onupdate += action;
            if (onupdate != null)
                onupdate += onupdate;
        }

    }


}
