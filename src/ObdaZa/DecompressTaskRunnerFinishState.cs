/*
 * Finish state of the extraction runner: it reports a successful task, then either switches the
 * runner to the chained next task and restarts it, or unregisters the runner when nothing is
 * chained; a failed task is reported with its CreatorID and also ends the runner.
 */
using UnityEngine;

namespace ObdaZa
{
    public class DecompressTaskRunnerFinishState : ResTaskRunnerFinishState
    {
        public DecompressTaskRunnerFinishState()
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
            DecompressTask task = target.task as DecompressTask;
            if (task.successful)
            {
                Debug.Log("decompresstask successful");
                ObjectMessage msg = new ObjectMessage(OrderMsgID.TaskSucceed, task);

                if (task.next != null)
                {
                    // The success message was built for the finished task before this swap, so it
                    // still names the old task.
                    target.task = task.next as DecompressTask;
                    task.next.runnerid = target.id;

                    Singleton<ResourceManager>.Instance.SendMsg(msg);
                    // Start re-enters active, whose DoEnter extracts the newly assigned task.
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
                StringMessage msg1 = new StringMessage(OrderMsgID.TaskError, task.CreatorID);
                Singleton<ResourceManager>.Instance.SendMsg(msg1);
                Singleton<ResourceManager>.Instance.UnRegisterRunner(target.id);
            }
        }
        
    }
}
