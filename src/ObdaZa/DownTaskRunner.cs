/*
 * Base runner for downloads: it forwards messages to DownloadManager, maps download transition IDs
 * onto the state machine and offers a default way to write received bytes to disk.
 */
using System;
using UnityEngine;
using System.IO;
using UnityEngine.Networking;

namespace ObdaZa
{
    /// <summary>
    /// 下载任务执行体
    /// </summary>
    public class DownTaskRunner : TaskRunner
    {
        public DownTaskRunner()
        {
        }
        public void SendMsg(MessageBase msg)
        {
            Singleton<DownloadManager>.Instance.SendMsg(msg);
        }

        public void ChangeState(DownloaderTranID tranID)
        {
            fsm.PerformTransition((UInt16)tranID);
        }

        /// <summary>
        /// Default save: replaces any existing file, creates the directory if missing and writes
        /// all of data; totalsize is only logged. The callback gets null on success or the caught
        /// exception, and runs synchronously on the calling thread.
        /// </summary>
        public virtual void saveFile(Byte[] data, int totalsize, string savepath, Action<Exception> onfinish)
        {
            Exception error = null;
            Debug.Log("saveFile  " + savepath);
            Action save = new Action(
                  () =>
            {
                try
                {
                    Debug.Log("save" + data.Length + "===" + totalsize);

                    // Together with FileMode.Create below, this leaves the file holding exactly
                    // this data, never appended to.
                    if (File.Exists(savepath))
                    {
                        File.Delete(savepath);
                    }
                    {
                        FileStream fd;

                        String dirUrl = Path.GetDirectoryName(savepath);
                        if (!Directory.Exists(dirUrl))
                        {
                            Directory.CreateDirectory(dirUrl);
                        }


                        using (fd = new FileStream(savepath, FileMode.Create))
                            {
                              
                                fd.Write(data, 0, data.Length);

                            }
                        fd.Close();
                        fd.Dispose();
                    }

                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                    error = e;
                }
                // Called outside the try, so onfinish runs on success and failure alike.
                onfinish.Invoke(error);
            }
            );
            save.Invoke();
        }

    }
}
