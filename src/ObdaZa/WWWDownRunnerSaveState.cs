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
            // The exception handed to the callback is ignored, so the task is marked successful
            // even when the write fails.
            Action<Exception> OnSaveFinish = new Action<Exception>((Exception e) =>
              {
                  target.task.successful = true;
                  target.ChangeState(DownloaderTranID.downfinish);
              }
            );
            target.saveFile(www.bytes, www.bytes.Length, target.task.savepath, OnSaveFinish);
        }
    }
}
