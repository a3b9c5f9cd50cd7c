/*
 * Starting state of the WWW download runner; all its hooks are empty, so it holds only the init
 * state ID and a target reference until a transition moves on.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace ObdaZa
{
    public class WWWDownRunnerInitState : FSMStateBase
    {
        public WWWDownTaskRunner target;

        public WWWDownRunnerInitState()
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
