/*
 * Application-level message manager: application messages go to its own listeners, every other
 * category goes to MessageCenter, and an error is re-sent as an APPMSG_ERROR object message before
 * the base result is returned.
 */
namespace ObdaZa
{
    public class ApplicationManager : MsgManagerBase<ApplicationManager>
    {
        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.ApplicationMsg)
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
            SendMsg(new ObjectMessage((ushort)SYSTEM_MSG.APPMSG_ERROR, me));
            return base.HandleError(me);
        }
    }
}
