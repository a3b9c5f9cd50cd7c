/*
 * Active state of a stream-data runner, which fetches the whole resource with quickGetHttpRes and
 * keeps the bytes on the task. With cookies enabled it first calls loadCookies. If the load
 * succeeds and Config.getNetState() returns 0, the task is marked successful without any request;
 * otherwise a DldPeopleNumber message is sent before fetching. On completion the data is stored in
 * task.data, and for cookie tasks also saved under the stream data cache path, before moving to
 * downfinish.
 */
using UnityEngine;

namespace ObdaZa
{
    public class StreamDataHttpRunnerActiveState : FSMStateBase
    {
        public StreamDataHttpRunner target;
        public StreamDataHttpRunnerActiveState()
        {
            stateID = (ushort)DownloaderTranID.active;
        }
        public override void Act()
        {
        }

        public override void CopyStateData(FSMStateBase state)
        {

        }

        public override void Reason()
        {

        }

        public override void DoEnter()
        {
            if (target.task.IsCookiesEnabled)
            {
                target.loadCookies((bool loaded) =>
                {
                    if (loaded)
                    {

                        // A net state of 0 finishes the task from the loaded cookies without
                        // sending a request.
                        if (Config.getNetState() == 0)
                        {
                            target.task.successful = true;
                            target.ChangeState(DownloaderTranID.downfinish);
                        }
                        else
                        {
                            target.SendMsg(new ObjectMessage((ushort)MessageID.DldPeopleNumber, target.task));
                            target.quickGetHttpRes(target.task.url, onProgress, onDownloadFinish);
                        }
                    }
                    else
                    {
                        // A failed cookie load falls back to a plain request, without the
                        // DldPeopleNumber message.
                        target.quickGetHttpRes(target.task.url, onProgress, onDownloadFinish);
                    }
                });
            }
            else
            {
                target.quickGetHttpRes(target.task.url, onProgress, onDownloadFinish);
            }
        }

        private void onDownloadFinish()
        {
            if (checkError())
            {
                return;
            }
            // Data and success are set before the save, so downfinish sees them whatever the save
            // does.
            target.task.data = target.request.downloadHandler.data;
            target.task.successful = true;
            if (target.task.IsCookiesEnabled)
            {
                // The cache path is built as RESCACHE_PATH + "streamdata/" + CreatorID + "/" +
                // resinfoname, e.g. CreatorID 7 and resinfoname a.json give streamdata/7/a.json
                // under RESCACHE_PATH.
                target.saveFile(target.task.data, target.task.data.Length, Config.RESCACHE_PATH + "streamdata/" + target.task.CreatorID + "/" + target.task.resinfoname, (System.Exception e) =>
                {
                    target.ChangeState(DownloaderTranID.downfinish);
                });
            }
            else
            {
                target.ChangeState(DownloaderTranID.downfinish);
            }


        }


        /// <summary>
        /// Only error text and a 404 status count as errors here; any other status code passes.
        /// </summary>
        private bool checkError()
        {
            bool error = false;
            if (!string.IsNullOrEmpty(target.request.error))
            {
                error = true;
                if (target.request.isHttpError)
                {
                    OnError(DownloaderErrorID.httperror);
                }
                else if (target.request.isNetworkError)
                {
                    OnError(DownloaderErrorID.httperror);
                }
                else
                {
                    OnError(DownloaderErrorID.httperror);
                }
                return error;

            }

            if (target.request.responseCode == 404)
            {
                Debug.LogWarning("Requested  not found");
                error = true;
                OnError(DownloaderErrorID.httperror);
                return error;
            }

            return error;
        }

        void OnError(DownloaderErrorID id)
        {
            target.task.errorid = id;
            target.ChangeState(DownloaderTranID.error);
        }

        /// <summary>
        /// Without stream support, a length other than a known size is a resource error. Otherwise
        /// progress is copied straight from the callback, and the error check runs on each report.
        /// </summary>
        private void onProgress(float progress, int downloadlength)
        {
            if (!WebConfig.SUPPORT_STREAM_RES && target.task.size != 0)
            {
                if (downloadlength != target.task.size)
                {
                    Debug.Log("downloadlength = " + downloadlength);
                    Debug.Log("task.resinfo.size = " + target.task.size);
                    OnError(DownloaderErrorID.reserror);
                    return;
                }
            }
            target.task.progress = progress;

            checkError();
        }

        public override void DoBeforeLeaving()
        {
        }
    }
}
