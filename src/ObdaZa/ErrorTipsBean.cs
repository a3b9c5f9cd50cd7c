/*
 * Tip data built from a MessageException: the stack trace becomes the message and the source
 * becomes the title. The confirm messages hold one ErrorMessage that carries this bean.
 */
namespace ObdaZa
{
    public class ErrorTipsBean : TipsBean
    {
        public MessageException messageException;

        public ErrorTipsBean(MessageException me)
        {
            messageException = me;
            yesmsgs = new MessageBase[] { new ObjectMessage((ushort)ErrorMsgID.ErrorMessage, this) };
            message = messageException.StackTrace;
            title = messageException.Source;
            buttonNames = new string[] { "继续", "取消" };
        }
    }
}
