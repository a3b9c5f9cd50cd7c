/*
 * Abstract base for resource task runners, plus the six FSM states they use; each state holds its
 * target runner. Entering the active state calls the runner's Start. Entering the error state
 * marks the task unsuccessful and fires stop, and entering stop fires finish, so an error passes
 * through stop on its way to finish. The finish, pause and init states do nothing on entry, and
 * every Act and Reason body is empty, so progress comes from DoEnter and the runner's own code.
 */
using UnityEngine;

namespace ObdaZa
{
    public abstract class ResTaskRunner : TaskRunner
    {
        protected byte[] data;

        /// <summary>
        /// Overload that takes a ResHandlerTranID and passes its numeric value to the FSM; the base
        /// ChangeState(ushort) does the same after logging the runner id.
        /// </summary>
        public void ChangeState(ResHandlerTranID tranID)
        {
            this.fsm.PerformTransition((ushort)tranID);
        }
        public abstract void Start();
    }

    public class ResTaskRunnerFinishState : FSMStateBase
    {
        public ResTaskRunner target;
        public ResTaskRunnerFinishState()
        {
            stateID = (ushort)FSMStateID.FinishState;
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

        }
    }

    public class ResTaskRunnerActiveState : FSMStateBase
    {
        public ResTaskRunner target;
        public ResTaskRunnerActiveState()
        {
            stateID = (ushort)FSMStateID.ActiveState;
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
            // Entering the active state is what starts the work, so a runner begins loading only
            // through a start transition into this state.
            target.Start();
        }
    }
    public class ResTaskRunnerStopState : FSMStateBase
    {
        public ResTaskRunner target;
        public ResTaskRunnerStopState()
        {
            stateID = (ushort)FSMStateID.StopState;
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
            // Stopping immediately requests finish, so the stop state is passed straight through
            // to the finish state.
            target.ChangeState(ResHandlerTranID.finish);
        }
    }    


    public class ResTaskRunnerPauseState : FSMStateBase
    {
        public ResTaskRunner target;
        public ResTaskRunnerPauseState()
        {
            stateID = (ushort)FSMStateID.PauseState;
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

        }
    }

    public class ResTaskRunnerErrorState : FSMStateBase
    {
        public ResTaskRunner target;
        public ResTaskRunnerErrorState()
        {
            stateID = (ushort)FSMStateID.ErrorState;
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
            // The task is flagged as failed before stopping, so the finish state reached through
            // stop can tell a failure from a success.
            target.task.successful = false;
            target.ChangeState(ResHandlerTranID.stop);
        }
    }


    public class ResTaskRunnerInitState : FSMStateBase
    {
        public ResTaskRunner target;
        public ResTaskRunnerInitState()
        {
            stateID = (ushort)FSMStateID.InitState;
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

        }
    }

}
