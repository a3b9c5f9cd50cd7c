/*
 * State in which an HTTP runner downloads its task. On entry it either requests a byte range
 * starting at the task's rangeStartindex, or fetches the whole resource through quickGetHttpRes.
 * Progress callbacks fill in the task size and progress and run the error checks. A completed
 * request moves the runner to save, and a detected error records an errorid on the task and moves
 * it to error. When CopyStateData receives the resumebroken state, it starts the following range
 * itself and flags DoEnter to skip its own request.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;



namespace ObdaZa
    {
        public class HttpRunnerActiveState : FSMStateBase
        {
            /// <summary>
            /// The runner whose task, request and state changes this state works on. It must be set
            /// before the state is entered, since DoEnter reads it at once.
            /// </summary>
            public HttpDownTaskRunner target;
            /// <summary>
            /// Byte range of the current ranged request. Its FirstBytePos is also the base for
            /// computing progress.
            /// </summary>
            Range nextrange;
            /// <summary>
            /// Set by CopyStateData so the DoEnter that follows returns without starting a second
            /// request.
            /// </summary>
            bool resumebroken = false;

            public HttpRunnerActiveState()
            {
                stateID = (ushort)DownloaderTranID.active;
            }
            public override void Act()
            {
            }

            public override void CopyStateData(FSMStateBase state)
            {
                ushort id = state.ID;
                switch (id)
                {
                    case (ushort)DownloaderTranID.resumebroken:
                        //保存上次的状态
                        resumebroken = true;
                        // Advances nextrange and requests it at once. This needs a nextrange
                        // created by an earlier ranged DoEnter, since the field starts out null.
                        nextrange.Next();
                        startNextRange(target.task.url);
                        break;
                    default:
                        break;
                }
            }

            public override void Reason()
            {

            }

            public override void DoEnter()
            {
                // Skips the fresh request when CopyStateData has already sent one, and clears the
                // flag so a later entry starts normally.
                if (resumebroken)
                {
                    resumebroken = false;
                    return;
                }
                if (target.task.isSupportRange)
                {

                    // The range is built from the start and start + STREAM_RES_MINSIZE, e.g. start
                    // 4096 and size 1000 give 4096 and 5096. HttpRunnerSaveState sets a new
                    // rangeStartindex of LastBytePos + 1 after each block.
                    nextrange = new Range(target.task.rangeStartindex, target.task.rangeStartindex + WebConfig.STREAM_RES_MINSIZE);
                    startNextRange(target.task.url);
                }
                else
                {
                    target.quickGetHttpRes(target.task.url, onProgress, onDownloadFinish);
                }
            }

            /// <summary>
            /// Completion handler for whole-file requests. It compares the received byte count with
            /// task.size only for logging, and moves to save whether or not they match.
            /// </summary>
            private void onDownloadFinish()
            {
                if (checkError(target.request))
                {

                    return;
                }
                if (target.task.size == target.request.downloadHandler.data.Length)
                {
                    Debug.Log(target.id + " downloadfinish");
                }
                else
                {
                    Debug.Log(target.id + " downloadfinish\n But size error");
                }
                target.ChangeState(DownloaderTranID.save);

            }

            /// <summary>
            /// Completion handler for ranged requests. After the error check it moves to save,
            /// which writes the received block.
            /// </summary>
            private void DownloadCallback()
            {
                if (checkError(target.request))
                {

                    return;
                }
                Debug.Log("req url = " + target.request.url);
                target.ChangeState(DownloaderTranID.save);
            }

            public void startNextRange(string url)
            {

                // A range starting past the known size sends nothing and leaves the state as it
                // is. While task.size is still 0, any start above 0 also stops here.
                if (nextrange.FirstBytePos > target.task.size)
                {
                    Debug.Log("nextrange.FirstBytePos > target.task.size");
                    return;
                }
                // Each range uses a new GET request with keep-alive and a 20 second timeout, and
                // its Range header comes from nextrange's first and last byte positions.
                target.request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);
                target.request.SetKeepAlive(true);
                target.request.timeout = 20;
                target.request.SetRangeHeader(nextrange.FirstBytePos, nextrange.LastBytePos);
                // Completion and progress of this request arrive through RunnerDownloadHandler's
                // callbacks, which are wired to DownloadCallback and onProgress.
                RunnerDownloadHandler downloadHandler = new RunnerDownloadHandler();
                downloadHandler.OnDownloadCallBack = DownloadCallback;
                downloadHandler.OnProgress = onProgress;
                target.request.downloadHandler = downloadHandler;
                target.request.SendWebRequest();
            }

            /// <summary>
            /// Returns true after reporting an error through OnError, which moves the runner to
            /// error. The checks run in order: error text, a 404 status, then, for ranged tasks
            /// only, the status and headers of the range reply.
            /// </summary>
            private bool checkError(UnityWebRequest req)
            {
                bool error = false;
                if (!string.IsNullOrEmpty(req.error))
                {
                    error = true;
                    if (req.isHttpError)
                    {
                        OnError(DownloaderErrorID.httperror);
                    }
                    else if (req.isNetworkError)
                    {
                        OnError(DownloaderErrorID.httperror);
                    }
                    else
                    {
                        OnError(DownloaderErrorID.httperror);
                    }
                    return error;
                }

                // Reached only when the error text is empty, yet a 404 status is still treated as
                // an HTTP error.
                if (req.responseCode == 404)
                {
                    Debug.LogWarning("Requested  not found");
                    error = true;
                    OnError(DownloaderErrorID.httperror);
                    return error;
                }
                if (target.task.isSupportRange)
                {
                    // A 416 reply means the requested range lies outside the resource.
                    if (req.responseCode == 416) //Requested range not satisfiable
                    {
                        Debug.LogWarning("Requested range not satisfiable");
                        error = true;
                        OnError(DownloaderErrorID.rangeerror);

                    }
                    else if (req.responseCode == 200)
                    {
                        Debug.LogWarning("Partial content doesn't supported by the server, content can be downloaded as a whole.");
                    }
                    else if (req.GetResponseHeader("accept-ranges") != null && req.GetResponseHeader("accept-ranges").Equals("none"))
                    {
                        Debug.LogWarning("Server doesn't supports the 'Range' header! The file  can't be downloaded in parts.");
                        error = true;
                        OnError(DownloaderErrorID.rangeerror);
                    }
                    else
                    {
                        // A missing or invalid range also turns off range support for the task, so
                        // a later DoEnter of this state fetches the whole file instead of a range.
                        Range range = req.GetRange();
                        if (range == null)
                        {
                            error = true;
                            Debug.Log("range is null");
                            target.task.isSupportRange = false;
                            OnError(DownloaderErrorID.rangeerror);
                        }
                        else
                        {
                            if (!range.IsValid)
                            {
                                error = true;
                                target.task.isSupportRange = false;
                                Debug.Log("range not Valid");
                                OnError(DownloaderErrorID.rangeerror);

                            }
                        }
                    }
                }
                return error;
            }

            /// <summary>
            /// Records the cause before the transition, because HttpRunnerErrorState reads errorid
            /// to pick its tip.
            /// </summary>
            void OnError(DownloaderErrorID id)
            {
                target.task.errorid = id;
                target.ChangeState(DownloaderTranID.error);
            }

            /// <summary>
            /// Progress callback. With range support, progress is the bytes received so far in the
            /// file divided by the size, e.g. FirstBytePos 4096, downloaded 1000 and size 10192
            /// give 5096 / 10192 = 0.5.
            /// </summary>
            private void onProgress(float downloaded, int downloadlength)
            {
                Debug.Log("downloadlength = " + downloadlength);
                Debug.Log("progress = " + downloaded);
                // Without stream support, a reported length that differs from a known size is a
                // resource error, e.g. size 5000 and length 4800 ends the download here.
                if (!WebConfig.SUPPORT_STREAM_RES && target.task.size != 0)
                {
                    if (downloadlength != target.task.size)
                    {
                        Debug.Log("task.resinfo.size = " + target.task.size);
                        OnError(DownloaderErrorID.reserror);
                        return;
                    }
                }
                // A task with no known size takes the first reported length as its size.
                if (target.task.size == 0)
                {
                    target.task.size = downloadlength;
                }

                if (target.task.isSupportRange)
                {
                    Debug.Log(nextrange.FirstBytePos);
                    Debug.Log(nextrange.FirstBytePos + downloaded);
                    target.task.progress = (nextrange.FirstBytePos + downloaded) / (target.task.size);
                }
                else
                {
                    target.task.progress = target.request.downloadProgress;
                }
                // Each progress report also runs the error checks, so a bad status can end the
                // download before completion.
                checkError(target.request);
            }

            public override void DoBeforeLeaving()
            {
            }
        }
}
