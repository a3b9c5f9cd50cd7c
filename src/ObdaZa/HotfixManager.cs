/*
 * Message manager for the hotfix channel. SendMsg handles HotfixMsg-category messages itself and
 * forwards any other message to MessageCenter. HandleError wraps the exception in a HotfixError
 * ObjectMessage, routes it through SendMsg and then runs the base handling.
 */
namespace ObdaZa
{
    public class HotfixManager : MsgManagerBase<HotfixManager>
    {
        public HotfixManager() : base()
        {
        }

        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.HotfixMsg)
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
            this.SendMsg(new ObjectMessage((ushort)ErrorMsgID.HotfixError, me));
            return base.HandleError(me);
        }
    }
}
