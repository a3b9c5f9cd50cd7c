/*
 * Active state of the extraction runner: on entry it asks ZIPManager to extract the task's
 * archive, then handles the result callback, retrying a failure up to three times before taking
 * the error transition.
 */
using System;
using UnityEngine;

namespace ObdaZa
{
    public class DecompressTaskRunnerActiveState : ResTaskRunnerActiveState
    {
        /// <summary>
        /// Consecutive failed attempts; kept as a field so it survives across callbacks, and reset
        /// to zero only when the retries are used up.
        /// </summary>
        private int errorCount;
        public DecompressTaskRunnerActiveState()
        {
            stateID = ResWorkStateID.active;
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
            DecompressTask tasktmp = target.task as DecompressTask;
            // Assigned null first because the lambda calls itself for retries, and C# does not let
            // a local be read inside its own initializer.
            Action<int> onDecompressFinish = null;
            onDecompressFinish=new Action<int>((int state) =>
                    {
                        
                        if (state == 1)
                        {
                            tasktmp.successful = true;
                            target.ChangeState(ResHandlerTranID.finish);
                        }
                        else
                        {
                            // Trace: the first failure raises the count to 1 and retries, and so
                            // on up to 3; a fourth failure finds 3 and gives up, so four attempts
                            // run in all.
                            if (errorCount < 3)
                            {
                                errorCount++;
                                // The retry is queued on the main thread rather than called
                                // directly from inside the callback.
                                ThreadsHelper.QueueOnMainThread(() =>
                                {
                                    Debug.Log("decompress reset " + tasktmp.inpath);
                                    ZIPManager.Instance.Decompress(tasktmp.ziptype, tasktmp.inpath, tasktmp.outpath, tasktmp.CreatorID, onDecompressFinish, true, tasktmp.once);

                                });
                            }
                            else
                            {
                                errorCount = 0;
                                tasktmp.successful = false;
                                target.ChangeState(ResHandlerTranID.error);
                            }
                        }
                    }
                    );
            ZIPManager.Instance.Decompress(tasktmp.ziptype,tasktmp.inpath,tasktmp.outpath,tasktmp.CreatorID,onDecompressFinish,true,tasktmp.once);
        }
 
    }
}
