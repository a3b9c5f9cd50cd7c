/*
 * Runner that loads a file or URL with WWW and passes the result through the resource FSM. The
 * constructor writes a new id onto the task, builds generic resource states plus load-specific
 * error and finish states, wires the transitions and registers with ResourceManager. Start runs on
 * entry to the active state and launches a coroutine that builds the URL, waits for WWW and fires
 * finish or error. The finish state reports ResLoadFinish or ResLoadFailed; when the task has a
 * next task, it reuses this runner for that task by restarting.
 */
using System.Collections;
using UnityEngine;

namespace ObdaZa
{
    public class WWWLocalTaskRunner : ResTaskRunner
    {
        /// <summary>
        /// Coarse state kept alongside the FSM: init after construction, load while the coroutine
        /// runs and done once WWW completes.
        /// </summary>
        public enum RunnerState
        {
            init, load, pause, stop, done, error
        }

        RunnerState state;
        WWW www;
        public WWWLocalTaskRunner(WWWLoadTask task)
        {
            this.state = RunnerState.init;
            this.id = new IdWorker().nextId();
            task.runnerid = this.id;
            this.task = task;

            this.initFSM();

            ResTaskRunnerActiveState  wwwRunnerActiveState = new ResTaskRunnerActiveState();
            WWWLoadRunnerErrorState wwwRunnerErrorState = new WWWLoadRunnerErrorState();
            WWWLoadRunnerFinishState  wwwRunnerFinishState = new WWWLoadRunnerFinishState();
            ResTaskRunnerPauseState wwwRunnerPauseState = new ResTaskRunnerPauseState();
            ResTaskRunnerStopState wwwRunnerStopState = new ResTaskRunnerStopState();

            ResTaskRunnerInitState wwwRunnerInitState = new ResTaskRunnerInitState();

            wwwRunnerInitState.target = this;
            wwwRunnerErrorState.target = this;
            wwwRunnerFinishState.target = this;
            wwwRunnerPauseState.target = this;
            wwwRunnerStopState.target = this;
            wwwRunnerActiveState.target = this;


            wwwRunnerInitState.AddTransition((ushort)ResHandlerTranID.stop, (ushort)ResHandlerTranID.stop);
            wwwRunnerInitState.AddTransition((ushort)ResHandlerTranID.start, (ushort)ResHandlerTranID.start);

            wwwRunnerActiveState.AddTransition((ushort)ResHandlerTranID.error, (ushort)ResHandlerTranID.error);
            wwwRunnerActiveState.AddTransition((ushort)ResHandlerTranID.pause, (ushort)ResHandlerTranID.pause);
            wwwRunnerActiveState.AddTransition((ushort)ResHandlerTranID.stop, (ushort)ResHandlerTranID.stop);
            wwwRunnerActiveState.AddTransition((ushort)ResHandlerTranID.finish, (ushort)ResHandlerTranID.finish);
          
            wwwRunnerErrorState.AddTransition((ushort)ResHandlerTranID.stop, (ushort)ResHandlerTranID.stop);
            wwwRunnerErrorState.AddTransition((ushort)ResHandlerTranID.start, (ushort)ResHandlerTranID.start);

            wwwRunnerFinishState.AddTransition((ushort)ResHandlerTranID.start, (ushort)ResHandlerTranID.start);

            wwwRunnerStopState.AddTransition((ushort)ResHandlerTranID.finish, (ushort)ResHandlerTranID.finish);

            wwwRunnerPauseState.AddTransition((ushort)ResHandlerTranID.start, (ushort)ResHandlerTranID.start);
            wwwRunnerPauseState.AddTransition((ushort)ResHandlerTranID.stop, (ushort)ResHandlerTranID.stop);

            this.RegisterState(wwwRunnerInitState, wwwRunnerActiveState, wwwRunnerErrorState, wwwRunnerFinishState, wwwRunnerPauseState, wwwRunnerStopState);


            // Registered with ResourceManager rather than DownloadManager; the finish state
            // unregisters it when the task chain ends or fails.
            Singleton<ResourceManager>.Instance.RegisterRunner(this.id, this);

        }

        public override void Start()
        {
            this.state = RunnerState.load;
            SenseBehaviourHandler.Instance.QuickStartCoroutine(_BeginLoad());
        }

        IEnumerator _BeginLoad()
        {
            WWWLoadTask tasktmp = this.task as WWWLoadTask;
            string url = string.Empty;
            Debug.Log(tasktmp.path);
            if (tasktmp.path.Contains("http://")
                                    || tasktmp.path.Contains("https://")
                                    || tasktmp.path.Contains("file://")
                                    || tasktmp.path.Contains("jar:"))
            {
                url = tasktmp.path;
            }
            else if (tasktmp.path.IndexOf('/') == 0)
            {
                url = "file://" + tasktmp.path;
            }
            else
            {
                url = "file:///" + tasktmp.path;
            }
            Debug.Log(url);
            www = new UnityEngine.WWW(url);
            // The task's onupdate receives the WWW object before the wait starts, with an empty
            // string as its second argument.
            tasktmp.onupdate(www, string.Empty);
            yield return www;
            if (www.isDone)
            {
                this.state = RunnerState.done;
                if (string.IsNullOrEmpty(www.error))
                {
                    tasktmp.data = www.bytes;
                    this.task.successful = true;
                    ChangeState(ResHandlerTranID.finish);
                }
                else
                {
                    Debug.Log("www.error = " + www.error);
                    ChangeState(ResHandlerTranID.error);
                }
                SenseBehaviourHandler.Instance.QuickCloseCoroutine(_BeginLoad());
            }
        }

    }

    public class WWWLoadRunnerErrorState : ResTaskRunnerErrorState
    {
        public WWWLoadRunnerErrorState()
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
            // LoadError is sent with the task first; then the base entry marks the task failed and
            // requests stop, and stop in turn requests finish, where ResLoadFailed follows.
            ObjectMessage om = new ObjectMessage((ushort)ResMsgID.LoadError, target.task);
            Singleton<ResourceManager>.Instance.SendMsg(om);
            base.DoEnter();
        }
    }

    public class WWWLoadRunnerFinishState : ResTaskRunnerFinishState
    {
        public WWWLoadRunnerFinishState()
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
            WWWLoadTask loadtask = target.task as WWWLoadTask;
            // On success the finished task is reported with ResLoadFinish. If it has a next task,
            // that task takes over this runner and its id, and start re-enters the active state so
            // the same runner loads it; the runner is not unregistered until the last task in the
            // chain.
            if (loadtask.successful)
            {
                ObjectMessage om = new ObjectMessage((ushort)MainMsgID.ResLoadFinish, loadtask);
                if (loadtask.next != null)
                {
                    target.task = loadtask.next as WWWLoadTask;
                    loadtask.next.runnerid = target.id;
                    Singleton<ResourceManager>.Instance.SendMsg(om);
                    target.ChangeState(ResHandlerTranID.start);
                    return;
                }
                Singleton<ResourceManager>.Instance.SendMsg(om);
                Singleton<ResourceManager>.Instance.UnRegisterRunner(target.id);
            }
            else
            {
                // A failure reports the creator id in ResLoadFailed and unregisters the runner, so
                // any next task is not loaded.
                StringMessage sm = new StringMessage((ushort)MainMsgID.ResLoadFailed, loadtask.CreatorID);
                Singleton<ResourceManager>.Instance.SendMsg(sm);
                Singleton<ResourceManager>.Instance.UnRegisterRunner(target.id);
            }
        }
    }
}
