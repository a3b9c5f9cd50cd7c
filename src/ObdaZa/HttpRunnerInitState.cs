/*
 * Initial state of an HTTP runner, identified by DownloaderTranID.init. Every callback is empty,
 * so entering or leaving it has no effect of its own.
 */
using UnityEngine;


namespace ObdaZa
{
    public class HttpRunnerInitState : FSMStateBase
    {
        public HttpDownTaskRunner target;
        public HttpRunnerInitState()
        {
            stateID = (ushort)DownloaderTranID.init;
        }
        public override void Act()
        {
        }

        public override void CopyStateData(FSMStateBase state)
        {

        }

        public override void Reason()
        {
        }

        public override void DoEnter()
        {

        }

        public override void DoBeforeLeaving()
        {
        }
    }
}
