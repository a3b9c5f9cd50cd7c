/*
 * Finish state of the frame runner: a successful task is reported with message 18062 and the
 * runner either moves to the chained next task and restarts or unregisters; a failed task is
 * reported with 18060 and its CreatorID, and the runner is unregistered.
 */
using UnityEngine;

namespace ObdaZa
{
    public class FrameTaskRunnerFinishState : ResTaskRunnerFinishState
    {
        public FrameTaskRunnerFinishState()
        {
            stateID = ResWorkStateID.finish;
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
            FrameTask task = target.task as FrameTask;
            if (task.successful)
            {
                ObjectMessage msg = new ObjectMessage(18062, task);

                if (task.next != null)
                {
                    // The message built above still refers to the finished task, not this next
                    // one.
                    target.task = task.next as FrameTask;
                    task.next.runnerid = target.id;

                    Singleton<ResourceManager>.Instance.SendMsg(msg);
                    target.ChangeState(ResHandlerTranID.start);
                }
                else 
                {
                    Singleton<ResourceManager>.Instance.SendMsg(msg);
                    Singleton<ResourceManager>.Instance.UnRegisterRunner(target.id);

                }
            }
            else
            {
                StringMessage msg1 = new StringMessage(18060, task.CreatorID);
                Singleton<ResourceManager>.Instance.SendMsg(msg1);
                Singleton<ResourceManager>.Instance.UnRegisterRunner(target.id);
            }
        }
    }
}
