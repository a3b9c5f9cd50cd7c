/*
 * Pause state of the WWW download runner: entering it disposes the current WWW request, so a later
 * resume through the active state starts a new request from the beginning of the file.
 */
using UnityEngine;

using UnityEngine.Networking;

namespace ObdaZa
{
    /// <summary>
    /// Http downloader pausestate,. 
    /// </summary>
    public class WWWDownRunnerPauseState : FSMStateBase
    {

        public WWWDownTaskRunner target;

        public WWWDownRunnerPauseState()
        {
            stateID = HttpWorkStateID.pause;
        }

        public override void Act()
        {

        }

        public override void Reason()
        {

        }



        /// <summary>
        /// Target is picked up only when pausing from active.
        /// </summary>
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
            if(target.www != null){
                target.www.Dispose();
                target.www = null;
            }
        }
    }
}
