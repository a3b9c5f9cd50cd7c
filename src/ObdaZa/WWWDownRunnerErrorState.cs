/*
 * Error state of the WWW download runner: while the task's autoresettime is above zero it drops
 * the WWW object and restarts the download, using up one retry each time; once retries run out it
 * picks a tip text for the stored error kind and broadcasts DldErr with the task to
 * DownloadManager.
 */
using UnityEngine;
using UnityEngine.Networking;
namespace ObdaZa
{
    public class WWWDownRunnerErrorState : FSMStateBase
    {
        public WWWDownTaskRunner target;
        public WWWDownRunnerErrorState()
        {
            stateID = HttpWorkStateID.error;
        }
        public override void Act()
        {

        }

        public override void Reason()
        {

        }
        public override void CopyStateData(FSMStateBase state)
        {
            switch (state.ID)
            {
                case HttpWorkStateID.active:
                    target = (state as WWWDownRunnerActiveState).target;
                    break;
                default :
                    break;
            }
        }

        public override void DoEnter()
        {
            // Example: autoresettime 2 gives two restarts; the third failure reaches the else
            // branch.
            if (target.task.autoresettime > 0)
            {
                // Disposing here frees the failed request before active creates a new one on
                // entry.
                if(target.www != null)
                {
                    target.www.Dispose();
                    target.www = null;
                }
                
                target.ChangeState(DownloaderTranID.download);
                target.task.autoresettime--;
            }
            else
            {
                string error = string.Empty;
                // Error kinds not listed leave the text empty.
                switch (target.task.errorid)
                {
                    case DownloaderErrorID.reserror:
                        error = TipString.errors.HTTP_RES_ERROR;
                        break;
                    case DownloaderErrorID.httperror:
                        error = TipString.errors.HTTP_ERROR;
                        break;
                    case DownloaderErrorID.timeout:
                        error = TipString.errors.HTTP_TIMEOUT;
                        break;
                    case DownloaderErrorID.rangeerror:
                        error = TipString.errors.HTTP_RANGE_ERROR;
                        break;
                    default:
                        break;
                }
                //广播下载失败消息
                ObjectMessage msg = new ObjectMessage(MessageID.DldErr, target.task);
                Singleton<DownloadManager>.Instance.SendMsg(msg);


            }
        }
    }
}
