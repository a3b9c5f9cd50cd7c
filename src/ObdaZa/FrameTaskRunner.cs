/*
 * Loads a FrameTask's file from disk into memory under a state machine wired like the extraction
 * runner's. Start reads the whole file synchronously, stores the bytes on the task, marks it
 * successful and takes the finish transition; any exception takes the error transition instead.
 * The finish state then reports the result and can chain to the next task.
 */
using System;
using UnityEngine;
using System.IO;

namespace ObdaZa
{
    /// <summary>
    /// 帧数据任务执行体
    /// </summary>
    public class FrameTaskRunner : ResTaskRunner {

        public FrameTaskRunner(FrameTask task)
        {


            initFSM();
            this.task = task;
            // Fresh id, written onto the task so the task carries its runner's id.
            id = new IdWorker().nextId();
            task.runnerid = id;
            // Active and error are the generic ResTaskRunner states; only the finish state is
            // frame-specific.
            ResTaskRunnerActiveState activeState = new ResTaskRunnerActiveState();
            ResTaskRunnerErrorState errorState = new ResTaskRunnerErrorState();
            FrameTaskRunnerFinishState finishState = new FrameTaskRunnerFinishState();
            ResTaskRunnerPauseState pauseState = new ResTaskRunnerPauseState();
            ResTaskRunnerStopState stopState = new ResTaskRunnerStopState();
            var initState = new ResTaskRunnerInitState();
            initState.target = this;
            errorState.target = this;
            finishState.target = this;
            pauseState.target = this;
            stopState.target = this;
            activeState.target = this;

            //init
            initState.AddTransition(ResHandlerTranID.stop, ResWorkStateID.stop);
            initState.AddTransition(ResHandlerTranID.start, ResWorkStateID.active);

            //active
            activeState.AddTransition(ResHandlerTranID.error, ResWorkStateID.error);
            activeState.AddTransition(ResHandlerTranID.pause, ResWorkStateID.pause);
            activeState.AddTransition(ResHandlerTranID.stop, ResWorkStateID.stop);
            activeState.AddTransition(ResHandlerTranID.finish, ResWorkStateID.finish);

            //error
            errorState.AddTransition(ResHandlerTranID.stop, ResWorkStateID.stop);
            errorState.AddTransition(ResHandlerTranID.start, ResWorkStateID.active);

            //stop
            stopState.AddTransition(ResHandlerTranID.finish, ResWorkStateID.finish);

            //pause
            pauseState.AddTransition(ResHandlerTranID.start, ResWorkStateID.active);
            pauseState.AddTransition(ResHandlerTranID.stop, ResWorkStateID.stop);
            //finish
            finishState.AddTransition(ResHandlerTranID.start, ResWorkStateID.active);
            RegisterState(initState,
                activeState,
                errorState,
                finishState,
                pauseState,
                stopState);
            // Registration with ResourceManager is the last step, after every state is in place.
            ResourceManager.Instance.RegisterRunner(id, this);
        }

        public override void Start()
        {
            LoadFromCacheDirect();    
        }
        /// <summary>
        /// Reads task.path in one pass into the runner's data buffer, sized to the stream length; a
        /// missing or unreadable file ends in the error transition.
        /// </summary>
        public void LoadFromCacheDirect()
        {

            try{
                FrameTask task = this.task as FrameTask;
                using (var stream = File.OpenRead(task.path))
                {
                    data = new byte[stream.Length];
                    stream.Read(data, 0, (int)stream.Length);
                }
                // The task gets the same array the runner holds, not a copy.
                task.data = data;
                task.successful = true;
                ChangeState(ResHandlerTranID.finish);
            }
            catch(Exception){
                ChangeState(ResHandlerTranID.error);
            }
        }
    }
}
