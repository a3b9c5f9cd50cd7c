/*
 * Owns the download runners, keyed by a long id, and drives them. Update ticks each registered
 * runner once per call, and DestoryAllDownloaders sends each one the stop transition. DownMsg ids
 * are handled here, other messages go to MessageCenter, and errors are broadcast as DownMsgErr
 * before the base handler runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Net.NetworkInformation;

namespace ObdaZa
{
    public class DownloadManager : MsgManagerBase<DownloadManager>
    {
        /// <summary>
        /// Runner table. RegisterDownloader adds entries, and UnRegisterDownloader drops them;
        /// HttpRunnerFinishState calls it when a task chain ends or fails.
        /// </summary>
        Dictionary<long, DownTaskRunner> downrunnners = new Dictionary<long, DownTaskRunner>();
        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.DownMsg)
            {
                this.HandleMessage(msg);
            }
            else
            {
                MessageCenter.Instance.SendMsg(msg);
            }
        }

        public override bool HandleError(MessageException me)
        {
            SendMsg(new ObjectMessage((ushort)MessageID.DownMsgErr, me));
            return base.HandleError(me);
        }

        /// <summary>
        /// A null runner or an id already present is refused with an error log, and the runner
        /// already stored is kept.
        /// </summary>
        public void RegisterDownloader(long id, DownTaskRunner runner)
        {
            if (runner != null)
            {
                if (!downrunnners.ContainsKey(id))
                {
                    downrunnners.Add(id, runner);
                }
                else
                {
                    Debug.LogError("The Downloader has been registed");
                }
            }
            else
            {
                Debug.LogError("The Downloader is null");
            }
        }

        public void UnRegisterDownloader(long id)
        {
            if (downrunnners.ContainsKey(id))
            {
                downrunnners[id] = null;
                downrunnners.Remove(id); // 注销句柄
            }
            else
            {
                Debug.LogError("The Downloader has been unregisted");
            }
        }

        private IEnumerator _UnRegisterDownloadert(long id)
        {
            yield return new WaitForFixedUpdate();
        }

        // 退出程序时清理掉所有的任务句柄
        public void DestoryAllDownloaders()
        {
            // The keys are copied first so the dictionary is not enumerated while stop transitions
            // run. HttpRunnerStopState goes on to downfinish, and the finish state may unregister
            // the runner.
            List<long> taskidlist = new List<long>(downrunnners.Keys);
            for (ushort i = 0; i < taskidlist.Count; i++)
            {
                long id = taskidlist[i];
                downrunnners[id].ChangeState(DownloaderTranID.stop);
            }
        }

        public DownTaskRunner GetDownloader(long id)
        {
            if (downrunnners.ContainsKey(id))
            {
                return downrunnners[id];
            }
            else
            {

                Debug.LogError("The Downloader has been unregisted");
                return null;
            }
        }

        public override void Update()
        {
            if (downrunnners.Count > 0)
            {
                // Values are copied to an array so a runner that unregisters itself during its own
                // Update does not disturb the loop. They are ticked from last to first.
                DownTaskRunner[] runnners = downrunnners.Values.ToArray();
                for (int i = runnners.Length - 1; i >= 0; i--)
                {
                    runnners[i].Update();
                }
            }
        }
    }




}
