/*
 * Message manager for the IAPMsg category. SendMsg handles messages of that category itself and
 * forwards any other message to MessageCenter. HandleError reports the exception to MessageCenter
 * before running the base handling.
 */
namespace ObdaZa
{
    public class IAPManager : MsgManagerBase<IAPManager>
    {
        public IAPManager() : base()
        {
        }

        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.IAPMsg)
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
            MessageCenter.Instance.HandleError(me);
            return base.HandleError(me);
        }
    }
}
