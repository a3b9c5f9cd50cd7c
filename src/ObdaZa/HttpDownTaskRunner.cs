/*
 * Runner for HTTP downloads that can fetch a file in byte ranges and append each chunk to disk.
 * The constructor builds a seven-state machine, adding a save state between active and finish, and
 * registers with DownloadManager rather than ResourceManager. saveFile writes on a worker thread
 * and hands the result back on the main thread, and the two request helpers start either a ranged
 * GET of one chunk or a plain GET of the whole file, each feeding progress and completion to the
 * supplied callbacks through RunnerDownloadHandler.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

namespace ObdaZa
{
    /// <summary>
    /// 下载任务执行体
    /// </summary>
    public class HttpDownTaskRunner : DownTaskRunner
    {
        /// <summary>
        /// Typed task reference used by saveFile for the thread name and by the range request for
        /// its start offset.
        /// </summary>
        public HttpDownTask task;
        /// <summary>
        /// Most recent request; each helper call replaces it.
        /// </summary>
        public UnityWebRequest request;
        /// <summary>
        /// 构造函数
        /// 建立并初始化有限状态机
        /// 实体对任务的操作，是任务执行体的两项基本操作之一
        /// </summary>
        /// <param name="task">文件下载任务</param>
        public HttpDownTaskRunner(HttpDownTask task)
        {
            Debug.Log("HttpDownTaskRunner ruuner");
            initFSM();
            this.task = task;
             

            id = new IdWorker().nextId();
            // Links the task back to this runner by id.
            task.runnerid = id;
            //建立有限状态机，设置状态，设置状态转移
            HttpRunnerActiveState activeState = new HttpRunnerActiveState();
            HttpRunnerErrorState errorState = new HttpRunnerErrorState();
            HttpRunnerFinishState finishState = new HttpRunnerFinishState();
            HttpRunnerPauseState pauseState = new HttpRunnerPauseState();
            HttpRunnerStopState stopState = new HttpRunnerStopState();
            HttpRunnerSaveState saveState = new HttpRunnerSaveState();
            HttpRunnerInitState initState = new HttpRunnerInitState();
            initState.target = this;
            errorState.target = this;
            finishState.target = this;
            pauseState.target = this;
            stopState.target = this;
            saveState.target = this;
            activeState.target = this;

            //add transition
            initState.AddTransition(DownloaderTranID.timeout, DownloaderStateID.stop);
            initState.AddTransition(DownloaderTranID.download, DownloaderStateID.active);

            activeState.AddTransition(DownloaderTranID.error, DownloaderStateID.error);
            activeState.AddTransition(DownloaderTranID.pause, DownloaderStateID.pause);
            activeState.AddTransition(DownloaderTranID.timeout, DownloaderStateID.stop);
            activeState.AddTransition(DownloaderTranID.downfinish, DownloaderStateID.finish);
            activeState.AddTransition(DownloaderTranID.save, DownloaderStateID.save);

            errorState.AddTransition(DownloaderTranID.timeout, DownloaderStateID.stop);
            errorState.AddTransition(DownloaderTranID.download, DownloaderStateID.active);

            stopState.AddTransition(DownloaderTranID.downfinish,DownloaderStateID.finish);

            pauseState.AddTransition(DownloaderTranID.download, DownloaderStateID.active);
            pauseState.AddTransition(DownloaderTranID.timeout, DownloaderStateID.stop);

            // save can go back to active to fetch the next range chunk, on to finish, or to error when the write fails.
            saveState.AddTransition(DownloaderTranID.download, DownloaderStateID.active);
            saveState.AddTransition(DownloaderTranID.error, DownloaderStateID.error);
            saveState.AddTransition(DownloaderTranID.downfinish, DownloaderStateID.finish);

            // Finish can restart the download, which lets a chained next task run on the same
            // runner.
            finishState.AddTransition(DownloaderTranID.download, DownloaderStateID.active);

            //有限状态机添加状态
            RegisterState(
                initState,
                activeState,
                errorState,
                finishState,
                pauseState,
                stopState,
                saveState
                );
            // Registered under the runner id once every state is wired.
            Singleton<DownloadManager>.Instance.RegisterDownloader(id, this);

        }

        /// <summary>
        /// Writes data either as a new file or appended to the existing one, on a separate thread.
        /// onfinish receives null or the caught exception and is queued back on the main thread, so
        /// callers cannot expect it before this method returns.
        /// </summary>
        public override void saveFile(Byte[] data, int totalsize, string savepath, Action<Exception> onfinish)
        {
            

            Exception error = null;
            Debug.Log("saveFile  " + savepath);
            Action save = new Action(
                  () =>
            {
                  try
                  {
                      Debug.Log("save" + data.Length + "===" + totalsize);
                      FileStream fd;

                      bool CreatFile = false;

                      // Decision trace: no file yet means create; an existing file is recreated
                      // when totalsize is at most STREAM_RES_MINSIZE and appended to when it is
                      // larger, so chunks of a big download accumulate in order.
                      if (File.Exists(savepath))
                      {
                          if (WebConfig.STREAM_RES_MINSIZE >= totalsize)
                          {
                              CreatFile = true;
                          }
                          else
                          {
                              CreatFile = false;
                          }
                      }
                      else
                      {
                          CreatFile = true; 
                      }
                      if (CreatFile)
                      {
                          Debug.Log("create file");
                          string dirUrl = Path.GetDirectoryName(savepath);
                          if (!Directory.Exists(dirUrl))
                          {
                              Directory.CreateDirectory(dirUrl);
                          }

                          // FileMode.Create truncates any old content.
                          using (fd = new FileStream(savepath, FileMode.Create))
                          {
                              fd.Write(data, 0, data.Length);
                          }

                      }
                      else
                      {
                          // Seeking to the end makes each chunk land after the bytes already
                          // saved.
                          using (fd = File.OpenWrite(savepath))
                          {
                              fd.Seek(0, SeekOrigin.End);
                              fd.Write(data, 0, data.Length);
                          }
                      }
                      fd.Close();
                      fd.Dispose();

                  }
                  catch (Exception e)
                  {
                      Debug.Log(e.Message);
                      error = e;
                  }
            }
            );

            // error is set by save before this runs, because the worker calls save first and only
            // then queues this lambda onto the main thread.
            Action threadfinish = new Action(
                  () =>
                  {
                      onfinish.Invoke(error);
                  }
            );

            // The worker thread is keyed by the task id.
            ThreadsHelper.StartThread(task.id + string.Empty, new Action(() =>
              {
                  save.Invoke();
                  ThreadsHelper.QueueOnMainThread(threadfinish);
              }), true, false);
        }

        /// <summary>
        /// Starts a GET for one chunk beginning at task.rangeStartindex and ending
        /// STREAM_RES_MINSIZE bytes later, over a keep-alive connection with a 20-second timeout.
        /// Example: with rangeStartindex 4096 the header asks for bytes 4096 through 4096 plus
        /// STREAM_RES_MINSIZE, and HTTP ranges include both ends. The returned operation lets the
        /// caller track completion.
        /// </summary>
        public UnityWebRequestAsyncOperation quickGetHttpRangeRes(string url, string id, Action<float, int> OnProgress, Action DownloadCallback)
        {
            request = new UnityWebRequest(url);
            request.method = UnityWebRequest.kHttpVerbGET;

            // 设置 断点续传 Range 头标    header: rang: bytes=0-100
            UnityWebRequestExt.SetRangeHeader(request, task.rangeStartindex, task.rangeStartindex +WebConfig.STREAM_RES_MINSIZE);
            // 设置 长连接
            UnityWebRequestExt.SetKeepAlive(request, true);
            request.timeout = 20;
            RunnerDownloadHandler handler = new RunnerDownloadHandler();
            handler.OnDownloadCallBack = DownloadCallback;
            handler.OnProgress = OnProgress;
            request.downloadHandler = handler;
            UnityWebRequestAsyncOperation opt = request.SendWebRequest();

            return opt;
        }

        /// <summary>
        /// Whole-file GET with the same 20-second timeout and custom download handler, for files
        /// not fetched by range.
        /// </summary>
        public UnityWebRequestAsyncOperation quickGetHttpRes(string url, Action<float, int> OnProgress, Action DownloadCallback)
        {          
            request = UnityWebRequest.Get(url);
            request.timeout = 20;

            RunnerDownloadHandler handler = new RunnerDownloadHandler();
            handler.OnDownloadCallBack = DownloadCallback;
            handler.OnProgress = OnProgress;
            request.downloadHandler = handler;
            UnityWebRequestAsyncOperation opt = request.SendWebRequest();

            return opt;
        }

    }
}
