/*
 * Routes download-task commands from the message bus to the task methods of the base download
 * controller, and re-sends task results under other ids. 3001 to 3005 create, start, pause or stop
 * one task, or stop all tasks. A finished task is forwarded according to its task type, and 3007
 * is forwarded on 18053. A download error becomes a thrown MessageException rather than a return
 * value.
 */
using System.Security.Cryptography;
using ObdaZa;
using UnityEngine;


public class ResDownloadCtrl : DownloadCtrlBase
{


    void Awake()
    {

        this.RegisterSelf(this, 3001, 3002, 3003, 3004, 3005, MessageID.DldFinish, MessageID.DldPeopleNumber, 3010, MessageID.DldErr, 3007);
        this.ConvertInstance();
    }


    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 3002:
                ObjectMessage msg3002 = msg as ObjectMessage;
                this.StartTask(msg3002.value as DownResTask);
                break;

            case 3003:
                ObjectMessage msg3003 = msg as ObjectMessage;
                this.PauseTask(msg3003.value as DownResTask);
                break;

            case 3004:
                ObjectMessage msg3004 = msg as ObjectMessage;
                this.StopTask(msg3004.value as DownResTask);
                break;

            case 3001:
                ObjectMessage msg3001 = msg as ObjectMessage;
                this.CreateTask(msg3001.value as DownResTask);
                break;

            case MessageID.DldFinish:
                ObjectMessage sendProgt = msg as ObjectMessage;
                ushort ProMsgID = 18041;
                // The forward id starts at 18041, so WWW, HTTP and any unlisted task type all go
                // out on 18041. Only StreamDataTask changes it: a finished stream task, for
                // example, is re-sent on 18052.
                switch ((sendProgt.value as TaskBase).type)
                {
                    case TaskType.WWWDownTask:
                        ProMsgID = 18041;
                        break;

                    case TaskType.HttpDownTask:
                        ProMsgID = 18041;
                        break;

                    case TaskType.StreamDataTask:
                        ProMsgID = 18052;
                        break;

                    default:
                        break;
                }
                ObjectMessage _sendmProm = new ObjectMessage(ProMsgID, sendProgt.value);
                SendMsg(_sendmProm);
                break;

            case 3007:
                ObjectMessage sendStart = msg as ObjectMessage;
                ushort errMsgID = 18053;
                ObjectMessage _sendmErr = new ObjectMessage(errMsgID, sendStart.value);
                SendMsg(_sendmErr);
                break;

            case 3005:
                this.StopAll();
                break;
            case MessageID.DldErr:
                ObjectMessage msgerro = msg as ObjectMessage;
                // The error entry carries both the original message and its payload. The throw
                // ends the handler before the return is reached.
                MessageException exp = new MessageException();
                exp.errorentry = new ErrorHandleEntry();
                exp.errorentry.errormsg = msg;
                exp.errorentry.info = msgerro.value;
                throw exp;

            default:
                break;
        }
        return true;
    }


}
