/*
 * Base for components that drive download runners. It tracks its own message ids and creates
 * runners for tasks through TaskRunnerFactory. It changes runner states by looking each runner up
 * in the DownloadManager singleton by the task's runnerid, so Pause, Start and Stop need a runner
 * registered under that id.
 */
using UnityEngine.Events;
using System.Linq;


namespace ObdaZa
{
    public class DownloadCtrlBase : MonobehaviorListener
    {
        public ushort[] msgids;

        public DownloadCtrlBase()
        {

        }

        public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // The new ids are merged without duplicates, and the recorded array must already be
            // non-null for Union.
            this.msgids = this.msgids.Union(msgids).ToArray();
            Singleton<DownloadManager>.Instance.RegisterMessage(listener, msgids);
        }

        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            this.msgids = this.msgids.Except(msgids).ToArray();
            Singleton<DownloadManager>.Instance.UnRegisterMessage(listener, msgids);
        }
        public void SendMsg(MessageBase msg)
        {
            Singleton<DownloadManager>.Instance.SendMsg(msg);
        }

        public void CreateTask(DownResTask task)
        {
            DownResTask curtask = task;
            // The counter stops after one pass, so only the head task reaches the factory even
            // when next links more tasks. HttpRunnerFinishState moves a runner on to task.next
            // after a successful download.
            for (ushort i = 0; curtask != null && i < 1; i++)
            {
                var runner = TaskRunnerFactory.Create(curtask);
                UnityEngine.Debug.Log("create downloader" + runner.id);
                curtask = curtask.next as DownResTask;
            }
        }

        public void PauseTask(DownResTask task)
        {
            DownResTask curtask = task;
            for (ushort i = 0; curtask != null && i < 1; i++)
            {
                // GetDownloader logs an error and returns null when runnerid names no registered
                // runner.
                var runner = Singleton<DownloadManager>.Instance.GetDownloader(curtask.runnerid);
                runner.ChangeState(DownloaderTranID.pause);
                curtask = curtask.next as DownResTask;
            }
        }
        public void StartTask(DownResTask task)
        {
            DownResTask curtask = task;
            for (ushort i = 0; curtask != null && i < 1; i++)
            {
                var runner = Singleton<DownloadManager>.Instance.GetDownloader(curtask.runnerid);
                UnityEngine.Debug.Log("start downloader id" + curtask.CreatorID);
                runner.ChangeState(DownloaderTranID.download);
                curtask = curtask.next as DownResTask;
            }
        }

        public void StopTask(DownResTask task)
        {
            DownResTask curtask = task;
            for (ushort i = 0; curtask != null && i < 1; i++)
            {
                var runner = Singleton<DownloadManager>.Instance.GetDownloader(curtask.runnerid);
                runner.ChangeState(DownloaderTranID.stop);
                curtask = curtask.next as DownResTask;
            }
        }

        /// <summary>
        /// Sends every registered runner the stop transition. DestoryAllDownloaders itself removes
        /// no entries from the table.
        /// </summary>
        public void StopAll()
        {
            Singleton<DownloadManager>.Instance.DestoryAllDownloaders();
        }

        void OnDestroy()
        {
            if (msgids != null)
            {
                UnRegisterSelf(this, msgids);
            }
        }


    }
}
