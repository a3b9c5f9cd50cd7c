/*
 * Drives a DecompressTask through a state machine. The constructor ties runner and task together
 * by id, builds one state object per stage, wires the allowed transitions and registers the runner
 * with ResourceManager. Extraction is begun by the active state's DoEnter, and a finish state with
 * a chained task re-enters active for the next one.
 */
using UnityEngine;

namespace ObdaZa
{
    /// <summary>
    /// 解压缩任务执行体
    /// </summary>
    public class DecompressTaskRunner : ResTaskRunner {

        public DecompressTaskRunner(DecompressTask task)
        {
            initFSM();
            this.task = task;

            id = new IdWorker().nextId();
            // Writes the runner id back onto the task; the finish state does the same for each
            // chained task it switches to.
            task.runnerid = id;
            DecompressTaskRunnerActiveState activeState = new DecompressTaskRunnerActiveState();
            DecompressTaskRunnerErrorState errorState = new DecompressTaskRunnerErrorState();
            DecompressTaskRunnerFinishState finishState = new DecompressTaskRunnerFinishState();
            ResTaskRunnerPauseState pauseState = new ResTaskRunnerPauseState();
            ResTaskRunnerStopState stopState = new ResTaskRunnerStopState();
            var initState = new ResTaskRunnerInitState();
            // Every state gets this runner as target, which is how their DoEnter methods reach the
            // task and call ChangeState.
            initState.target = this;
            errorState.target = this;
            finishState.target = this;
            pauseState.target = this;
            stopState.target = this;
            activeState.target = this;
            // Only start and stop leave init; error can go back to active for a retry, stop can
            // only move on to finish, and finish accepts start so the runner can run a chained
            // task.
            initState.AddTransition(ResHandlerTranID.stop, ResWorkStateID.stop);
            initState.AddTransition(ResHandlerTranID.start, ResWorkStateID.active);

            activeState.AddTransition(ResHandlerTranID.error, ResWorkStateID.error);
            activeState.AddTransition(ResHandlerTranID.pause, ResWorkStateID.pause);
            activeState.AddTransition(ResHandlerTranID.stop, ResWorkStateID.stop);
            activeState.AddTransition(ResHandlerTranID.finish, ResWorkStateID.finish);

            errorState.AddTransition(ResHandlerTranID.stop, ResWorkStateID.stop);
            errorState.AddTransition(ResHandlerTranID.start, ResWorkStateID.active);

            stopState.AddTransition(ResHandlerTranID.finish,ResWorkStateID.finish);

            pauseState.AddTransition(ResHandlerTranID.start, ResWorkStateID.active);
            pauseState.AddTransition(ResHandlerTranID.stop, ResWorkStateID.stop);

            finishState.AddTransition(ResHandlerTranID.start, ResWorkStateID.active);

            RegisterState(initState,
                activeState,
                errorState,
                finishState,
                pauseState,
                stopState);
            ResourceManager.Instance.RegisterRunner(id, this);
        }

        /// <summary>
        /// Empty on purpose of this class's shape: the active state's DoEnter starts extraction
        /// instead.
        /// </summary>
        public override void Start()
        {
        }
    }
}
