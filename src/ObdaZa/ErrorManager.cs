/*
 * Message manager for the error channel. SendMsg handles messages of the ErrorMsg category itself
 * and forwards any other message to MessageCenter. HandleError reports the exception to
 * MessageCenter before running the base handling.
 */
namespace ObdaZa
{
    public class ErrorManager : MsgManagerBase<ErrorManager>
    {
        public ErrorManager() : base()
        {
        }

        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.ErrorMsg)
            {
                this.HandleMessage(msg);
            }
            else {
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
