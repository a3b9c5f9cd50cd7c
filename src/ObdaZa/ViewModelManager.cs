/*
 * Handles messages tagged ViewModelMsg itself and sends all others to MessageCenter, reporting
 * errors as message 12016 before the base error handling runs.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace ObdaZa
{
    public class ViewModelManager : MsgManagerBase<ViewModelManager>
    {
        public override void init()
        {
            base.init();
        }

        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.ViewModelMsg)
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
            SendMsg(new ObjectMessage(12016, me));
            return base.HandleError(me);
        }
    }
}
