/*
 * Error state of the extraction runner: on entry it sends message 6005 carrying the task to
 * ResourceManager, then runs the base class entry logic.
 */
using UnityEngine;
namespace ObdaZa
{
    public class DecompressTaskRunnerErrorState : ResTaskRunnerErrorState
    {
        public DecompressTaskRunnerErrorState()
        {
            stateID = ResWorkStateID.error;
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
            ObjectMessage msg = new ObjectMessage(6005, target.task);
            Singleton<ResourceManager>.Instance.SendMsg(msg);
            base.DoEnter();
        }
    }
}
