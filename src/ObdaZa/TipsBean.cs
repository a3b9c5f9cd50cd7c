/*
 * Plain data for a tip: text, title, button captions and the message arrays yesmsgs and nomsgs for
 * the two buttons. isSystemCtrl defaults to true.
 */
namespace ObdaZa
{
    public class TipsBean
    {
        public int id;
        public string message;
        public string title;
        public MessageBase[] yesmsgs;
        public MessageBase[] nomsgs;
        public string[] buttonNames;
        public bool isSystemCtrl = true;

        public TipsBean()
        {
            buttonNames = new string[] { "继续", "取消" };
        }
    }
}
