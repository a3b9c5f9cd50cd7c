/*
 * Pause state of an HTTP runner. Entering it aborts the current request, so target.request must
 * already exist; no other data is kept here.
 */
using UnityEngine;

namespace ObdaZa
{
    public class HttpRunnerPauseState : FSMStateBase
    {
        public HttpDownTaskRunner target;
        public HttpRunnerPauseState()
        {
            stateID = (ushort)DownloaderTranID.pause;
        }

        public override void Act()
        {
        }

        public override void Reason()
        {
        }

        public override void DoEnter()
        {
            target.request.Abort();           
        }
    }
}
