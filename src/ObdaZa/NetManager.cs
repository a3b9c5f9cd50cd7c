/*
 * Message manager for the network channel. SendMsg handles NetMsg-category messages itself and
 * forwards any other message to MessageCenter. HandleError wraps the exception in a NetError
 * ObjectMessage, routes it through SendMsg and then runs the base handling.
 */
namespace ObdaZa
{
    public class NetManager : MsgManagerBase<NetManager>
    {
        public NetManager() : base()
        {
        }

        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.NetMsg)
            {
                this.HandleMessage(msg);
            }
            else
            {
                MessageCenter.Instance.SendMsg(msg);
            }
        }
        public override bool HandleError(MessageException me)
        {
            this.SendMsg(new ObjectMessage((ushort)ErrorMsgID.NetError, me));
            return base.HandleError(me);
        }
    }
}
