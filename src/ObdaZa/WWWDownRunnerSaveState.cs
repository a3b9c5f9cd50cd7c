/*
 * Save state of the WWW download runner: it hands the downloaded bytes to the runner's saveFile
 * for the task's save path, marks the task successful and takes downfinish when the write
 * succeeds, and records reserror and takes the error transition when it throws.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace ObdaZa
{
    /// <summary>
    /// Http downloader SaveState. 
    /// </summary>
    public class WWWDownRunnerSaveState : FSMStateBase
    {

        public WWWDownTaskRunner target;
        public WWWDownRunnerSaveState()
        {
            stateID = HttpWorkStateID.save;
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

            WWW www = target.www;
            // A failed write goes to the error state (retry, then the error report).
            Action<Exception> OnSaveFinish = new Action<Exception>((Exception e) =>
              {
                  if (e != null) { target.task.errorid = DownloaderErrorID.reserror; target.ChangeState(DownloaderTranID.error); return; }
                  target.task.successful = true;
                  target.ChangeState(DownloaderTranID.downfinish);
              }
            );
            // The full byte length is passed as totalsize.
            target.saveFile(www.bytes, www.bytes.Length, target.task.savepath, OnSaveFinish);
        }
    }
}
