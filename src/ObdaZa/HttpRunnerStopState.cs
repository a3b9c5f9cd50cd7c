/*
 * Stop state of an HTTP runner. When it is entered from the active state, CopyStateData aborts the
 * running request. DoEnter then moves straight on to downfinish, where the task is reported
 * according to its successful flag.
 */
using UnityEngine;

namespace ObdaZa
{
    public class HttpRunnerStopState : FSMStateBase
    {
        public HttpDownTaskRunner target;
        public HttpRunnerStopState()
        {
            stateID = (ushort)DownloaderTranID.stop;
        }

        public override void Act()
        {
        }

        public override void Reason()
        {
        }

        public override void CopyStateData(FSMStateBase state)
        {
            ushort id = state.ID;
            switch (id)
            {
                case (ushort)DownloaderTranID.active://在下载时停止

                    target.request.Abort();
                    break;
                default:
                    break;
            }
        }

        public override void DoEnter()
        {
            target.ChangeState(DownloaderTranID.downfinish);
        }
    }
}
