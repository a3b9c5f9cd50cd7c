/*
 * Finish state of an HTTP runner. On success it sends DldFinish with the finished task, then
 * either moves the runner on to the task's next link and restarts the download, or unregisters the
 * runner from DownloadManager when the chain ends. On failure it sends DldFail with the task's
 * CreatorID and unregisters the runner.
 */
using UnityEngine;

namespace ObdaZa
{
    public class HttpRunnerFinishState : FSMStateBase
    {
        public HttpDownTaskRunner target;

        public HttpRunnerFinishState()
        {
            stateID = (ushort)DownloaderTranID.downfinish;
        }

        public override void Act()
        {
        }

        public override void Reason()
        {
        }

        public override void CopyStateData(FSMStateBase state)
        {

        }

        public override void DoEnter()
        {
            target.request = null;

            HttpDownTask task = target.task;


            if (task.successful)
            {
                ObjectMessage msg = new ObjectMessage((ushort)MessageID.DldFinish, target.task);
                Debug.Log("successful");
                // The message was built from the finished task before target.task is replaced, so
                // listeners receive the task that just completed.
                if (task.next != null)
                {
                    target.task = null;
                    target.request = null;
                    target.task = (task.next as HttpDownTask);
                    // The next task records this runner's id, so the controller's Pause, Start and
                    // Stop calls on it find the same runner.
                    task.next.runnerid = target.id;
                    Singleton<DownloadManager>.Instance.SendMsg(msg);
                    target.ChangeState(DownloaderTranID.download);
                }
                else
                {
                    Debug.Log("UnRegisterDownloader");
                    Singleton<DownloadManager>.Instance.SendMsg(msg);
                    Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
                }
            }
            else
            {
                // A stopped download also arrives here through HttpRunnerStopState, and is
                // reported as failed unless successful was already set.
                StringMessage msg = new StringMessage((ushort)MessageID.DldFail, task.CreatorID);
                Singleton<DownloadManager>.Instance.SendMsg(msg);
                Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
            }
        }
    }
}
