/*
 * Save state of an HTTP runner, which writes the received bytes to the task's savepath through
 * target.saveFile and decides from the result where to go next. For ranged tasks it passes the
 * reply range's ContentLength as the total size. After saving it either finishes or records the
 * next start offset and returns to download. Whole-file tasks are marked successful once saved,
 * and a save exception in either path sets a resource error and moves to error.
 */
using UnityEngine;
using System;


namespace ObdaZa
{
    public class HttpRunnerSaveState : FSMStateBase
    {
        public HttpDownTaskRunner target;
        public HttpRunnerSaveState()
        {
            stateID = (ushort)DownloaderTranID.save;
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

        /// <summary>
        /// Example: a reply covering bytes 0 to 999 of 5000 leaves LastBytePos 999, not 4999, so
        /// rangeStartindex becomes 1000 and the runner goes back to download. A reply ending at
        /// 4999 completes the task.
        /// </summary>
        private void savefinish(Exception e)
        {
            if (e != null) { target.task.errorid = DownloaderErrorID.reserror; target.ChangeState(DownloaderTranID.error); return; }
            Range range = target.request.GetRange();
            Debug.Log("range.LastBytePos = " + range.LastBytePos);
            Debug.Log("range.ContentLength = " + range.ContentLength);
            target.request.downloadHandler.Dispose();
            if (range.LastBytePos == range.ContentLength - 1)                   //判断是否下载结束
            {
                target.task.successful = true;
                target.ChangeState(DownloaderTranID.downfinish);

            }
            else
            {
                target.task.rangeStartindex = range.LastBytePos + 1;
                target.ChangeState(DownloaderTranID.download);
            }
        }

        public override void DoEnter()
        {
            if (target.task.isSupportRange)
            {
                Range range = target.request.GetRange();
                // A null range (e.g. a 200 reply to a ranged request) is a range error: retried, then reported.
                if (range != null)
                {
                    Debug.Log("range.LastBytePos = " + range.LastBytePos);
                    Debug.Log("range.ContentLength = " + range.ContentLength);
                    target.saveFile(target.request.downloadHandler.data, range.ContentLength, target.task.savepath, savefinish);
                }
                else
                {
                    target.task.errorid = DownloaderErrorID.rangeerror;
                    target.ChangeState(DownloaderTranID.error);
                }
            }
            else
            {

                Action<Exception> callback = (Exception e) =>
                {
                    if (e != null) { target.task.errorid = DownloaderErrorID.reserror; target.ChangeState(DownloaderTranID.error); return; }
                    target.task.successful = true;
                    target.ChangeState(DownloaderTranID.downfinish);
                    return;
                };
                // For a whole-file save, the full byte count of the reply is passed as the size.
                target.saveFile(target.request.downloadHandler.data, target.request.downloadHandler.data.Length, target.task.savepath, callback);
            }
        }

    }
}
