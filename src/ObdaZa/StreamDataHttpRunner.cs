/*
 * Download runner for stream-data tasks. The constructor gives the runner a new id, writes it onto
 * the task, builds six states that each target this runner, wires their transitions and registers
 * the runner with DownloadManager. quickGetHttpRes starts a GET with a 20-second timeout through a
 * RunnerDownloadHandler that reports progress and completion. saveFile writes bytes to disk and
 * loadCookies reads a cached file into task.data; both run their file work inside
 * ThreadsHelper.StartThread and hand their result callback to ThreadsHelper.QueueOnMainThread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using Newtonsoft.Json;

namespace ObdaZa
{
    public class StreamDataHttpRunner : DownTaskRunner
    {

        public StreamDataTask task;
        public UnityWebRequest request;

        public StreamDataHttpRunner(StreamDataTask task)
        {
            // The FSM has to exist before RegisterState adds the states to it further down.
            this.initFSM();

            this.task = task;
            // IdWorker supplies the id, which is copied onto the task; the same id later keys the
            // runner in DownloadManager.
            this.id = new IdWorker().nextId();
            this.task.runnerid = this.id;


            StreamDataHttpRunnerActiveState httpRunnerActiveState = new StreamDataHttpRunnerActiveState();
            StreamDataHttpRunnerErrorState httpRunnerErrorState = new StreamDataHttpRunnerErrorState();
            StreamDataHttpRunnerFinishState httpRunnerFinishState = new StreamDataHttpRunnerFinishState();
            StreamDataHttpRunnerPauseState httpRunnerPauseState = new StreamDataHttpRunnerPauseState();
            StreamDataHttpRunnerStopState httpRunnerStopState = new StreamDataHttpRunnerStopState();
            StreamDataHttpRunnerInitState httpRunnerInitState = new StreamDataHttpRunnerInitState();

            httpRunnerInitState.target = this;
            httpRunnerErrorState.target = this;
            httpRunnerFinishState.target = this;
            httpRunnerPauseState.target = this;
            httpRunnerStopState.target = this;
            httpRunnerActiveState.target = this;

            // Transition table: init starts into active or stops; active can go to error, pause,
            // stop or finish; error can stop, restart or finish; stop can only finish; pause can
            // only restart; finish can restart.
            httpRunnerInitState.AddTransition((ushort)DownloadHandlerTranID.start, (ushort)DownloadHandlerStateID.ActiveState);
            httpRunnerInitState.AddTransition((ushort)DownloadHandlerTranID.stop, (ushort)DownloadHandlerStateID.StopState);


            httpRunnerActiveState.AddTransition((ushort)DownloadHandlerTranID.error, (ushort)DownloadHandlerStateID.ErrorState);
            httpRunnerActiveState.AddTransition((ushort)DownloadHandlerTranID.pause, (ushort)DownloadHandlerStateID.PauseState);
            httpRunnerActiveState.AddTransition((ushort)DownloadHandlerTranID.stop, (ushort)DownloadHandlerStateID.StopState);
            httpRunnerActiveState.AddTransition((ushort)DownloadHandlerTranID.finish, (ushort)DownloadHandlerStateID.FinishState);

            httpRunnerErrorState.AddTransition((ushort)DownloadHandlerTranID.stop, (ushort)DownloadHandlerStateID.StopState);
            httpRunnerErrorState.AddTransition((ushort)DownloadHandlerTranID.start, (ushort)DownloadHandlerStateID.ActiveState);
            httpRunnerErrorState.AddTransition((ushort)DownloadHandlerTranID.finish, (ushort)DownloadHandlerStateID.FinishState);


            httpRunnerStopState.AddTransition((ushort)DownloadHandlerTranID.finish, (ushort)DownloadHandlerStateID.FinishState);
            httpRunnerPauseState.AddTransition((ushort)DownloadHandlerTranID.start, (ushort)DownloadHandlerStateID.ActiveState);

            httpRunnerFinishState.AddTransition((ushort)DownloadHandlerTranID.start, (ushort)DownloadHandlerStateID.ActiveState);

            this.RegisterState(httpRunnerInitState, httpRunnerActiveState, httpRunnerErrorState, httpRunnerFinishState, httpRunnerPauseState, httpRunnerStopState);


            Singleton<DownloadManager>.Instance.RegisterDownloader(this.id, this);

        }

        public UnityWebRequestAsyncOperation quickGetHttpRes(string url, Action<float, int> OnProgress, Action DownloadCallback)
        {
            // Each call replaces request, so the runner holds only its latest request.
            request = UnityWebRequest.Get(url);
            // UnityWebRequest.timeout is in seconds, so a request that runs longer than 20 seconds
            // is aborted.
            request.timeout = 20;
            RunnerDownloadHandler myHandle = new RunnerDownloadHandler();
            myHandle.OnDownloadCallBack = DownloadCallback;
            myHandle.OnProgress = OnProgress;
            request.downloadHandler = myHandle;

            // The returned operation can be yielded on by a coroutine; progress and completion
            // also arrive through the handler callbacks.
            UnityWebRequestAsyncOperation async = request.SendWebRequest();
            return async;
        }

        /// <summary>
        /// Coroutine that waits for the operation to complete and then calls DownloadCallback.
        /// </summary>
        IEnumerator _wait(UnityWebRequestAsyncOperation async,Action DownloadCallback)
        {
            yield return async;
            DownloadCallback();
        }

        public override void saveFile(byte[] data,int totalsize, string savepath, Action<Exception> onfinish)
        {
            // Both closures capture error: save sets it on failure and threadfinish passes it to
            // onfinish, which gets null on success.
            Exception error = null;
            Debug.Log("saveFile  " + savepath);
            Action save = () =>
            {
                try
                {
                    // An existing file is deleted and a missing folder is created before the file
                    // is written at savepath.
                    if (File.Exists(savepath))
                    {
                        File.Delete(savepath);
                    }
                    FileStream writer;
                    string folder = Path.GetDirectoryName(savepath);
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    using (writer = new FileStream(savepath, FileMode.Create))
                    {
                        writer.Write(data, 0, data.Length);
                    }
                    writer.Close();
                    writer.Dispose();
                }
                catch (Exception e)
                {
                    // An IO failure is logged and stored instead of thrown, so onfinish still runs
                    // and receives the exception.
                    Debug.Log(e.Message);
                    error = e;
                }
            };
            Action threadfinish = () =>
            {
                
                onfinish(error); 
            };

            // The task id, converted to a string, names the thread; the finish callback is queued
            // only after save returns, so onfinish sees the final value of error.
            ThreadsHelper.StartThread(task.id + string.Empty, () =>
            {
                save();
                ThreadsHelper.QueueOnMainThread(threadfinish);
            }, true, false);
        }

        public void loadCookies(Action<bool> onfinish)
        {
            // The cache path is RESCACHE_PATH, then streamdata/, the creator id, a slash and
            // resinfoname; e.g. creator 7 and name a.json give RESCACHE_PATH followed by
            // streamdata/7/a.json.
            string cookiespath = Config.RESCACHE_PATH + "streamdata/" + task.CreatorID + "/" +task.resinfoname;
            bool isloaded = false;
            Action load = () =>
            {
                
                // A missing file leaves isloaded false and task.data unchanged, so onfinish
                // receives false.
                if (File.Exists(cookiespath))
                {
                   
                    using(Stream reader =File.OpenRead(cookiespath)) {
                       
                        task.data = new byte[reader.Length];
                        reader.Read(task.data, 0, (int)reader.Length);
                        isloaded = true;
                    }
                }
            };

            Action threadfinish = () =>
            {
                onfinish(isloaded);
            };

            ThreadsHelper.StartThread(task.id + string.Empty, () =>
            {
                load();
                ThreadsHelper.QueueOnMainThread(threadfinish);
            }, true, false);
        }


    }
}
