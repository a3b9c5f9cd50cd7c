/*
 * Finish state for the stream-data runner: it reports the finished task to DownloadManager, and
 * whenever a next task is chained it switches to it and restarts the download whether or not the
 * current task succeeded. Only when nothing is chained does the runner unregister, after a finish
 * message on success or message 18049 with the CreatorID on failure.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace ObdaZa
{
    /// <summary>
    /// Http downloader FinishState. 
    /// </summary>
    public class StreamDataHttpRunnerFinishState : FSMStateBase
    {

        public StreamDataHttpRunner target;
        private bool isfinish;
        public StreamDataHttpRunnerFinishState()
        {
            stateID = HttpWorkStateID.finish;
        }
        public override void Act()
        {
        }

        public override void Reason()
        {
           
        }
        /// <summary>
        /// Takes the runner from the previous state when coming from active or stop; from any other
        /// state target stays as it was.
        /// </summary>
        public override void CopyStateData(FSMStateBase state)
        {
            switch (state.ID)
            {
                case HttpWorkStateID.active:
                    target = (state as StreamDataHttpRunnerActiveState).target;
                    break;
                case HttpWorkStateID.stop:
                    target = (state as StreamDataHttpRunnerStopState).target;
                    break;
                default :
                    break;
            }
        }
        public override void DoEnter()
        {
            StreamDataTask task = target.task;
            // Built before any swap, so it always names the task that just ended, even a failed
            // one.
            ObjectMessage msg = new ObjectMessage(MessageID.DldFinish, task);
            if (task.successful)
            {
                if (task.next != null)
                {
                    target.task = task.next as StreamDataTask;
                    task.next.runnerid = target.id;
                    Singleton<DownloadManager>.Instance.SendMsg(msg);
                    target.ChangeState(DownloaderTranID.download);
                }
                else 
                {
                    Singleton<DownloadManager>.Instance.SendMsg(msg);
                    Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
                }
            }
            else
            {
                // A failed task with a successor still sends the finish message and moves on, so
                // one failure does not stop the chain.
                if (task.next != null)
                {
                    target.task = task.next as StreamDataTask;
                    task.next.runnerid = target.id;
                    Singleton<DownloadManager>.Instance.SendMsg(msg);
                    target.ChangeState(DownloaderTranID.download);
                }
                else 
                {
                    StringMessage msg1 = new StringMessage(18049, task.CreatorID);
                    Singleton<DownloadManager>.Instance.SendMsg(msg1);
                    Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
                }
            }
        }
    }
}
