/*
 * Pause state of the stream-data runner: entering it aborts the current request, and CopyStateData
 * picks up the runner only when the previous state is active.
 */
using UnityEngine;

using UnityEngine.Networking;

namespace ObdaZa
{
    /// <summary>
    /// Http downloader pausestate,. 
    /// </summary>
    public class StreamDataHttpRunnerPauseState : FSMStateBase
    {

        public StreamDataHttpRunner target;

        public StreamDataHttpRunnerPauseState()
        {
            stateID = HttpWorkStateID.pause;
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
                    target = (state as StreamDataHttpRunnerActiveState).target;
                    break;
                
                default :
                    break;
            }
        }
        public override void DoEnter()
        {
            // Abort stops the transfer in progress.
            target.request.Abort();

        }
    }
}
