/*
 * Finish state of the WWW download runner: a successful task is reported with DldFinish and the
 * runner either switches to the chained next task and downloads again or unregisters; a failed
 * task is reported with message 18034 and its CreatorID and ends the runner.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace ObdaZa
{
    /// <summary>
    /// Http downloader FinishState. 
    /// </summary>
    public class WWWDownRunnerFinishState : FSMStateBase
    {

        public WWWDownTaskRunner target;
        public WWWDownRunnerFinishState()
        {
            stateID = HttpWorkStateID.finish;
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

            WWWDownTask task = target.task;
            if (task.successful)
            {

                // Created before the swap, so it names the completed task.
                ObjectMessage msg = new ObjectMessage(MessageID.DldFinish, target.task);
                Debug.Log("successful");
                if (task.next != null)
                {
                    target.task = task.next as WWWDownTask;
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
                // Reached for example after a stop, since stop moves here without the task being
                // marked successful.
                StringMessage msg1 = new StringMessage(18034, task.CreatorID);
                Singleton<DownloadManager>.Instance.SendMsg(msg1);
                Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
            }
        }
    }
}
