/*
 * Error state of an HTTP runner. It aborts the request, and while the task has automatic retries
 * left it moves back to download and spends one. With no retries left, it picks a tip string from
 * the task's errorid and sends a DldErr message carrying the task through DownloadManager.
 */
namespace ObdaZa
{
    public class HttpRunnerErrorState : FSMStateBase
    {
        public HttpDownTaskRunner target;

        public HttpRunnerErrorState()
        {
            stateID = (ushort)DownloaderTranID.error;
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
            // The request is aborted on every entry, including before a retry, so target.request
            // must be non-null here.
            target.request.Abort();

            // Each value above 0 allows one more retry, e.g. 2 allows two retries before the error
            // reaches the reporting code below.
            if (target.task.autoresettime > 0)
            {
                target.ChangeState(DownloaderTranID.download);
                target.task.autoresettime--;
                return;
            }
            string tip = string.Empty;
            switch (target.task.errorid)
            {
                case DownloaderErrorID.reserror:
                    tip = TipString.errors.HTTP_RES_ERROR;
                    break;
                case DownloaderErrorID.httperror:
                    tip = TipString.errors.HTTP_ERROR;
                    break;
                case DownloaderErrorID.timeout:
                    tip = TipString.errors.HTTP_TIMEOUT;
                    break;
                case DownloaderErrorID.rangeerror:
                    tip = TipString.errors.HTTP_RANGE_ERROR;
                    break;
                default:
                    break;
            }
            ObjectMessage msg = new ObjectMessage((ushort)MessageID.DldErr, target.task);
            Singleton<DownloadManager>.Instance.SendMsg(msg);
        }
    }
}
