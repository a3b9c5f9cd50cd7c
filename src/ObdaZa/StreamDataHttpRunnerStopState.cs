/*
 * Stop state of the stream-data runner: it does no cleanup of its own and on entry immediately
 * takes the downfinish transition, so every stop ends in the finish state.
 */
using UnityEngine;

using UnityEngine.Networking;

namespace ObdaZa
{
    /// <summary>
    /// Http downloader stopState. 
    /// </summary>
    public class StreamDataHttpRunnerStopState : FSMStateBase
    {

        public StreamDataHttpRunner target;

        public StreamDataHttpRunnerStopState()
        {
            stateID = HttpWorkStateID.stop;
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

            target.ChangeState(DownloaderTranID.downfinish);
        }
    }
}
