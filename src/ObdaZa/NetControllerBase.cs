/*
 * Base listener for the network channel. It tracks its subscribed ids in msgids, mirrors register
 * and unregister calls onto the NetManager singleton, and routes sends and errors through that
 * manager. On destroy it unregisters the remaining ids.
 */
using System.Linq;

namespace ObdaZa
{
    public class NetControllerBase : MonobehaviorListener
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
            // The ids are merged without duplicates before being forwarded, so unregistering on
            // destroy covers every id added through this method.
            this.msgids = this.msgids.Union(msgids).ToArray();
            Singleton<NetManager>.Instance.RegisterMessage(listener, msgids);
        }

        /// <summary>
        /// 监听器取消自身所订阅的消息
        /// </summary>
        /// <param name="msgids"></param>
        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            this.msgids = this.msgids.Except(msgids).ToArray();
            Singleton<NetManager>.Instance.UnRegisterMessage(listener, msgids);
        }

        /// <summary>
        /// 发送异步消息
        /// </summary>
        /// <param name="msg"></param>
        public void SendMsg(MessageBase msg)
        {
            Singleton<NetManager>.Instance.SendMsg(msg);
        }

        public virtual void HandleError(MessageException e)
        {
            Singleton<NetManager>.Instance.HandleError(e);
        }

        /// <summary>
        /// Asks NetManager for the node it holds for this listener under the given message id.
        /// </summary>
        public MessageNodeBase GetSelfNode(ushort msgid) {
            return Singleton<NetManager>.Instance.GetMessageNode(msgid, this);
        }

        /// <summary>
        /// Every network controller reports the same fixed priority of 600 unless a subclass
        /// overrides it.
        /// </summary>
        public override int MessagePriority()
        {
            return 600;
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
