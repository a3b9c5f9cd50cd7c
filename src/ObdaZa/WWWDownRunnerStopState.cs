/*
 * Stop state of the WWW download runner: when stopping from active it disposes the WWW request
 * while copying state, and on entry it immediately takes downfinish, so the finish state reports
 * the task, normally as failed because nothing here marks it successful.
 */
using UnityEngine;

using UnityEngine.Networking;

namespace ObdaZa
{
    /// <summary>
    /// Http downloader stopState. 
    /// </summary>
    public class WWWDownRunnerStopState : FSMStateBase
    {

        public WWWDownTaskRunner target;

        public WWWDownRunnerStopState()
        {
            stateID = HttpWorkStateID.stop;
        }

        public override void Act()
        {

        }

        public override void Reason()
        {

        }
        /// <summary>
        /// Cleanup happens here rather than in DoEnter, and only for the active predecessor.
        /// </summary>
        public override void CopyStateData(FSMStateBase state)
        {
            switch (state.ID)
            {
                case HttpWorkStateID.active:
                    target = (state as WWWDownRunnerActiveState).target;
                    if (target.www != null)
                    {
                        target.www.Dispose();
                        target.www = null;
                    }
                    break;
                default :
                    break;
            }
        }

        public override void DoEnter()
        {

            target.ChangeState(DownloaderTranID.downfinish);
        }
    }
}
