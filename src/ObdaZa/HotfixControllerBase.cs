/*
 * Base listener for the hotfix channel. It tracks its subscribed ids in msgids, mirrors register
 * and unregister calls onto the HotfixManager singleton, and unregisters the remaining ids on
 * destroy. It also keeps a string-keyed store of objects: SetData writes to it, GetData reads from
 * it and ReleseData removes from it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace ObdaZa
{
    public class HotfixControllerBase : MonobehaviorListener
    {
        /// <summary>
        /// Each controller instance owns its own dictionary, so a value set on one instance is not
        /// visible through another.
        /// </summary>
        private Dictionary<string, object> GlobalDatas = new Dictionary<string, object>();
        public ushort[] msgids;

        /// <summary>
        /// 监听器注册自身所订阅的消息
        /// </summary>
        /// <param name="msgids"></param>
        public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // Union keeps msgids free of duplicates when the same id is registered twice; only the
            // ids passed in are sent to the manager.
            this.msgids = this.msgids.Union(msgids).ToArray();
            Singleton<HotfixManager>.Instance.RegisterMessage(listener, msgids);
        }

        /// <summary>
        /// 监听器取消自身所订阅的消息
        /// </summary>
        /// <param name="msgids"></param>
        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            this.msgids = this.msgids.Except(msgids).ToArray();
            Singleton<HotfixManager>.Instance.UnRegisterMessage(listener, msgids);
        }

        /// <summary>
        /// 发送异步消息
        /// </summary>
        /// <param name="msg"></param>
        public void SendMsg(MessageBase msg)
        {
            Singleton<HotfixManager>.Instance.SendMsg(msg);
        }

        public void SetData(string id, object value)
        {
            // An existing key is overwritten instead of added, because Dictionary.Add throws on a
            // duplicate key.
            if (GlobalDatas.ContainsKey(id))
            {
                GlobalDatas[id]= value;
            }
            else {
                GlobalDatas.Add(id, value);
            }
        }

        public object GetData(string id)
        {
            if (GlobalDatas.ContainsKey(id))
            {
                return GlobalDatas[id];
            }
            else {
                // A missing id is logged as a warning and returns null, so a caller cannot tell an
                // absent key from a stored null.
                Debug.LogWarning("GlobalDatas not have this id   " + id);
                return null;
            }
        }

        public void ReleseData(string id) {
            // Removing an id that is not present only logs a warning and changes nothing.
            if (GlobalDatas.ContainsKey(id))
            {
                GlobalDatas[id] = null;
                GlobalDatas.Remove(id);
            }
            else
            {
                Debug.LogWarning("GlobalDatas not have this id   " + id);
            }
        }

        /// <summary>
        /// 销毁时自动把订阅的消息取消
        /// </summary>
        private void OnDestroy()
        {
            if (msgids != null)
            {
                this.UnRegisterSelf(this, msgids);
            }
        }
    }
}
