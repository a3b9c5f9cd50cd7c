/*
 * Active state of the WWW download runner: entry starts a WWW request for the task URL, and each
 * Reason call copies progress, moves to save once the request is done and error-free, and raises a
 * timeout error if progress has not changed for longer than WebConfig.TIME_OUT seconds.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace ObdaZa
{
    public class WWWDownRunnerActiveState : FSMStateBase
    {
        public WWWDownTaskRunner target;
        private float beforeTime;
        private float beforeProgress;
        public WWWDownRunnerActiveState()
        {
            stateID = HttpWorkStateID.active;
        }
        public override void Act()
        {

        }

        public override void CopyStateData(FSMStateBase state)
        {
        }

        public override void Reason()
        {
            onProgress();
        }
        public override void DoEnter()
        {
            // Resetting the clock and progress on each entry gives a retried download a full
            // timeout window.
            beforeTime = Time.time;
            beforeProgress = 0;
            Debug.Log("target.task.url = " + target.task.url);
            target.www = new WWW(target.task.url);
        }

        void onDownloadFinish()
        {
            if (checkError(target.www))
                return;
            target.ChangeState(DownloaderTranID.save);
        }
        bool checkError(WWW www)
        {
            bool error=false;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("!finish errormsg" + www.error);
                error = true;
            }

            // A size of 0 skips the length check; otherwise any mismatch fails, for example an
            // expected 2048 bytes with 2000 received.
            if (target.task.size != 0 && target.task.size != target.www.bytes.Length)
            {
                Debug.Log("!finish target.task.size" + target.task.url);
                Debug.Log("!finish target.task.size" + target.task.size);
                Debug.Log("!finish target.www.bytes.Length" + target.www.bytes.Length);
                error = true;
            }
            // Both kinds of fault are reported as httperror.
            if (error) OnError(DownloaderErrorID.httperror);
            return error;
        }
        void OnError(DownloaderErrorID id)
        {
            target.task.errorid = id;
            target.ChangeState(DownloaderTranID.error);
        }

        void onProgress()
        {
            target.task.progress = target.www.progress;
            if (target.www.isDone)
            {
                onDownloadFinish();
                Debug.Log(target.task.resid + "ISDONE");
            }
            if (checkTimeout())
            {
                Debug.Log("Timeout");
            }
        }
        
        bool checkTimeout()
        {
            float t = Time.time;
            // Time.time is in seconds, so the request fails once TIME_OUT seconds pass since the
            // last progress change.
            if (t - beforeTime > WebConfig.TIME_OUT)
            {
                OnError(DownloaderErrorID.timeout);
                beforeTime = t;
                return true;
            }
            else
            {
                // Any progress change restarts the timeout window.
                if (target.task.progress != beforeProgress)
                {
                    beforeTime = t;
                    beforeProgress = target.task.progress;
                }
                    
            }

            return false;
        }

        public override void DoBeforeLeaving()
        {

        }
    }
}
