/*
 * Base runner that owns a finite state machine and the task it runs, plus a factory that picks the
 * runner class from the task type. Subclasses call initFSM, register their states and move between
 * them with ChangeState. Update lets the current state decide with Reason and then act with Act.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace ObdaZa
{
    public class TaskRunner
    {
        public long id;
        protected FSMSystem fsm;
        public TaskBase task;

        public TaskRunner()
        {

        }

        /// <summary>
        /// Must run before RegisterState, ChangeState, getCurState or Update, because all of them
        /// use fsm.
        /// </summary>
        protected void initFSM()
        {
            Debug.Log("downloader fsm init");
            this.fsm = new FSMSystem();
        }

        public void RegisterState(params FSMStateBase[] states)
        {
            this.fsm.AddState(states);
        }

        public void ChangeState(ushort tranID)
        {
            Debug.Log("downloader id = " + this.id);
            this.fsm.PerformTransition(tranID);
        }

        public ushort getCurState()
        {
            return this.fsm.CurrentStateID;
        }

        public void Update()
        {
            // CurrentState is read again for Act, so if Reason triggers a transition, Act runs on
            // the new state.
            this.fsm.CurrentState.Reason();
            this.fsm.CurrentState.Act();
        }

    }

    public class TaskRunnerFactory
    {

        public TaskRunnerFactory()
        {
        }

        public static TaskRunner Create(TaskBase task)
        {
            TaskRunner runner = null;
            // In the runner constructors shown, creating a runner also registers it with its
            // manager, e.g. StreamDataHttpRunner with DownloadManager. A FileLoadTask is cast to
            // FrameTask, and any unlisted type returns null.
            switch (task.type)
            {
                case TaskType.WWWDownTask:
                    Debug.Log("DownloaderFactory create wwwdownrunner");
                    runner = new WWWDownTaskRunner((WWWDownTask)task);
                    break;

                case TaskType.HttpDownTask:
                    Debug.Log("DownloaderFactory create HttpDownTaskRunner");
                    runner = new HttpDownTaskRunner((HttpDownTask)task);

                    break;

                case TaskType.StreamDataTask:
                    Debug.Log("DownloaderFactory create StreamDataHttpRunner");
                    runner = new StreamDataHttpRunner((StreamDataTask)task);

                    break;

                case TaskType.WWWLoadTask:
                    Debug.Log("DownloaderFactory create WWWLocalTaskRunner");
                    runner = new WWWLocalTaskRunner((WWWLoadTask)task);

                    break;

                case TaskType.FileLoadTask:
                    Debug.Log("DownloaderFactory create FrameTaskRunner");
                    runner = new FrameTaskRunner((FrameTask)task);

                    break;


                case TaskType.DecompressTask:
                    Debug.Log("DownloaderFactory create DecompressTask");
                    runner = new DecompressTaskRunner((DecompressTask)task);

                    break;



                default:
                    break;
            }
            return runner;
        }
    }

}
