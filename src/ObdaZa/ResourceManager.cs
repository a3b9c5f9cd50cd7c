/*
 * Keeps the resource task runners by long id and routes messages. ResourceMsg ids are handled by
 * this manager through its base class, other messages go to MessageCenter, and errors are
 * broadcast as ResourceMsgErr before the base handler runs. It can also stop every runner and
 * delete the whole cache directory.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ObdaZa
{
    public class ResourceManager : MsgManagerBase<ResourceManager>
    {
        /// <summary>
        /// Runner table filled by RegisterRunner. A runner can be reached through GetRunner only
        /// while its id is in this table.
        /// </summary>
        Dictionary<long, ResTaskRunner> runnners = new Dictionary<long, ResTaskRunner>();

        public override bool HandleError(MessageException me)
        {
            SendMsg(new ObjectMessage((ushort)MessageID.ResourceMsgErr, me));
            return base.HandleError(me);
        }
        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.ResourceMsg)
            {
                this.HandleMessage(msg);
            }
            else
            {
                MessageCenter.Instance.SendMsg(msg);
            }
        }


        public void RegisterRunner(long id, ResTaskRunner runner)
        {
            // A null runner or an id already present is refused with an error log, and the first
            // runner stays.
            if (runner != null)
            {
                if (!runnners.ContainsKey(id))
                {
                    runnners.Add(id, runner);
                }
                else
                {
                    Debug.LogError("The ResTaskRunner has been registed");
                }
            }
            else
            {
                Debug.LogError("The Downloader is null");
            }
        }

        public void UnRegisterRunner(long id)
        {
            if (runnners.ContainsKey(id))
            {
                runnners.Remove(id); // 注销句柄
            }
            else
            {
                Debug.LogError("The ResTaskRunner has been unregisted");
            }
        }



        // 退出程序时清理掉所有的任务句柄
        public void DestoryAllRunner()
        {
            // The keys are copied so the loop does not enumerate the dictionary while stop
            // transitions run.
            List<long> taskidlist = new List<long>(runnners.Keys);
            for (ushort i = 0; i < taskidlist.Count; i++)
            {
                long id = taskidlist[i];
                runnners[id].ChangeState((ushort)ResHandlerTranID.stop);
            }
        }

        public  ResTaskRunner GetRunner(long id)
        {
            if (runnners.ContainsKey(id))
            {
                return runnners[id];
            }
            else
            {

                Debug.LogError("The ResTaskRunner has been unregisted");
                return null;
            }
        }

        /// <summary>
        /// Deletes Config.CACHE_PATH recursively with everything under it, and does nothing when
        /// the directory does not exist. Directory.Delete throws if a file inside is in use or
        /// access is denied.
        /// </summary>
        public void delAllGroupRes()
        {
            if (Directory.Exists(Config.CACHE_PATH))
            {
                Directory.Delete(Config.CACHE_PATH, true);
            }
        }
    }





}
