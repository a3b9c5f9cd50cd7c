/*
 * Base listener for the error channel. A subclass keeps the message ids it subscribes to in msgids
 * and mirrors every register and unregister call onto the ErrorManager singleton. It also sends
 * messages through that same manager, and on destroy it unregisters whatever ids msgids still
 * holds. The subclasses shown assign msgids before they call RegisterSelf.
 */
using System.Linq;

namespace ObdaZa
{
    public class ErrorControllerBase : MonobehaviorListener
    {
        public ushort[] msgids;

        private void Start()
        {
        }

        private void Update()
        {
        }

        /// <summary>
        /// 监听器注册自身所订阅的消息
        /// </summary>
        /// <param name="msgids"></param>
        public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // Union merges the new ids into the tracked set without duplicates, e.g. {1,2} with
            // {2,3} gives {1,2,3}; the manager receives only the ids passed in.
            this.msgids = this.msgids.Union(msgids).ToArray();
            Singleton<ErrorManager>.Instance.RegisterMessage(listener, msgids);
        }

        /// <summary>
        /// 监听器取消自身所订阅的消息
        /// </summary>
        /// <param name="msgids"></param>
        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            this.msgids = this.msgids.Except(msgids).ToArray();
            Singleton<ErrorManager>.Instance.UnRegisterMessage(listener, msgids);
        }

        /// <summary>
        /// 发送异步消息
        /// </summary>
        /// <param name="msg"></param>
        public void SendMsg(MessageBase msg)
        {
            Singleton<ErrorManager>.Instance.SendMsg(msg);
        }

        /// <summary>
        /// 销毁时自动把订阅的消息取消
        /// </summary>
        private void OnDestroy()
        {
            // A component whose msgids was never assigned has nothing to unregister, so it skips
            // the call.
            if (msgids != null)
            {
                this.UnRegisterSelf(this, msgids);
            }
        }
    }
}
