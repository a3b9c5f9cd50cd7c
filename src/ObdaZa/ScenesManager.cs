/*
 * Singleton message manager for scenes. Messages whose id is SceneMsg are handled here, and
 * everything else is forwarded to MessageCenter. An error is first reported as a message carrying
 * the exception, and then the base handling decides the result.
 */
namespace ObdaZa
{
    /// <summary>
    /// 主要的管理类，用来维护当前所有的SceneControl，整个App运行期间存活
    /// 
    /// </summary>
    public class ScenesManager : MsgManagerBase<ScenesManager>
    {
        public ScenesManager() : base() { }
        /// <summary>
        /// 新消息执行入口
        /// </summary>
        /// <param name="msg"></param>
        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.SceneMsg)
            {
                HandleMessage(msg);
            }
            else
            {
                MessageCenter.Instance.SendMsg(msg);
            }
        }

        public override bool HandleError(MessageException me)
        {
            // The error message goes through SendMsg, so it follows the same routing rule.
            SendMsg(new ObjectMessage(12010, me));
            return base.HandleError(me);
        }
    }
}
