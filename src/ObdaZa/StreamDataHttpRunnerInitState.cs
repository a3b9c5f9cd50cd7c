/*
 * Starting state of the stream-data runner; every hook is empty, so it supplies only the init
 * state ID and a target reference until a transition moves on.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace ObdaZa
{
    public class StreamDataHttpRunnerInitState : FSMStateBase
    {
        public StreamDataHttpRunner target;

        public StreamDataHttpRunnerInitState()
        {
            stateID = HttpWorkStateID.init;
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
