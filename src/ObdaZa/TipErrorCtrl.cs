/*
 * Error-channel listener for tip and error messages. It reads each message as an ObjectMessage
 * carrying an ErrorTipsBean. For TipError it forwards the bean to a window message chosen by the
 * entry's tip type; for ErrorMessage it replays the failed message along the stored node chain
 * through HandleErrorMsg. ErrorBeanNodeMessage is subscribed but has no case of its own.
 */
using UnityEngine;

namespace ObdaZa
{
    public class TipErrorCtrl : ErrorControllerBase
    {
        private void Awake()
        {
            this.msgids = new ushort[] { (ushort)ErrorMsgID.TipError, (ushort)ErrorMsgID.ErrorMessage, (ushort)ErrorMsgID.ErrorBeanNodeMessage };
            this.RegisterSelf(this, msgids);
        }

        public override bool HandleMessage(MessageBase msg)
        {
            ObjectMessage om = msg as ObjectMessage;
            ErrorTipsBean teb = om.value as ErrorTipsBean;
            // Both cases read the exception's errorentry, so it has to be set, as HandleErrorMsg
            // does before it reports.
            MessageException me = teb.messageException;
            switch (msg.msgID)
            {
                case (ushort)ErrorMsgID.ErrorMessage:
                    HandleErrorMsg(me.errorentry.errormsg, me.errorentry.errornode);
                    break;
                case (ushort)ErrorMsgID.TipError:
                    // dialogTip, notifyTip and customTip map to DialogMsgTip, NotifyMsgTip and
                    // OpenMsgTip; any other tip type sends nothing.
                    switch (me.errorentry.tiptype)
                    {
                        case ErrorTipType.dialogTip:
                            SendMsg(new ObjectMessage((ushort)WindowMsgID.DialogMsgTip, teb));
                            break;
                        case ErrorTipType.notifyTip:
                            SendMsg(new ObjectMessage((ushort)WindowMsgID.NotifyMsgTip, teb));
                            break;
                        case ErrorTipType.customTip:
                            SendMsg(new ObjectMessage((ushort)WindowMsgID.OpenMsgTip, teb));
                            break;
                        default:
                            break;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// 处理错误报文
        /// </summary>
        /// <param name="msg"></param>
        public bool HandleErrorMsg(MessageBase msg, MessageNodeBase node)
        {
            Debug.Log("RESET");
            // Walks from node along each next link, calling every listener with msg; a listener
            // that returns false is treated like one that throws a MessageException.
            MessageNodeBase tempNode = node;
            do
            {
                try
                {
                    if (!tempNode.listener.HandleMessage(msg))
                        throw new MessageException();
                }
                catch (MessageException me)
                {
                    Debug.Log("RESET MessageException");
                    ErrorHandleEntry eh = new ErrorHandleEntry();
                    eh.errormsg = msg;
                    me.errorentry = eh;
                    // The message's errorPriority decides: ignore moves on silently; warning
                    // reports through ErrorManager and goes on to the next node; exception and
                    // system report and return the manager's result, which ends the walk.
                    switch (msg.errorPriority)
                    {
                        case ErrorPriority.ignore:
                            break;
                        case ErrorPriority.warning:
                            eh.errornode = tempNode;
                            Singleton<ErrorManager>.Instance.HandleError(me);
                            break;
                        case ErrorPriority.exception:
                            eh.errornode = tempNode;
                            return Singleton<ErrorManager>.Instance.HandleError(me);
                        case ErrorPriority.system:
                            eh.errornode = tempNode;
                            return Singleton<ErrorManager>.Instance.HandleError(me);
                        default:
                            break;
                    }
                }
                tempNode = tempNode.next;
            } while (tempNode != null);
            // True means every node was visited without an exception-level or system-level
            // failure.
            return true;
        }
    }
}
