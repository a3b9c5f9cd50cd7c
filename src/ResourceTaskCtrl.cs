/*
 * Receives task messages and passes each ResTask payload to the matching create, start, pause or
 * stop call of ResourceController, or stops all tasks at once. A ContinueTask message is answered
 * at once with a finish message chosen by the task's type. A TaskError message is wrapped in a
 * MessageException that is thrown out of HandleMessage.
 */
using UnityEngine.U2D;
using System;
using UnityEngine;
using ObdaZa;
public class ResourceTaskCtrl : ObdaZa.ResourceController {

    /// <summary>
    /// Finish ID sent for WWW and file load tasks, and for any task type without a case in
    /// ContinueTask.
    /// </summary>
    private const ushort LoadTaskFinishMsgID = 18062;

    // Use this for initialization
	void Awake () {
        msgids = new ushort[]{
            TaskMsgID.CreateTask,
            TaskMsgID.StartTask,
            TaskMsgID.PautseTask,
            TaskMsgID.ExitTask,
            TaskMsgID.ExitAllTask,
            TaskMsgID.ContinueTask,
            TaskMsgID.TaskError,
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
	}
    public override bool HandleMessage(MessageBase msg) {

        switch (msg.msgID) {
            case TaskMsgID.CreateTask:
                // Each task case reads the payload as an ObjectMessage; a message of another type
                // makes the value access throw.
                var objmsg1 = msg as ObjectMessage;
                CreateTask(objmsg1.value as ResTask);
                break;
            case TaskMsgID.StartTask:
                var objmsg2 = msg as ObjectMessage;
                StartTask(objmsg2.value as ResTask);
                break;
            case TaskMsgID.PautseTask:
                var objmsg3 = msg as ObjectMessage;
                PauseTask(objmsg3.value as ResTask);
                break;
            case TaskMsgID.ContinueTask:
                var objmsg = msg as ObjectMessage;
                // Starts as the load-finish ID so unlisted task types keep it. DecompressTask
                // instead goes to OrderMsgID.TaskSucceed, which ResModifyOrderCtrl handles through
                // UpdateOrder.
                ushort finishmsgid = LoadTaskFinishMsgID;
                switch ((objmsg.value as TaskBase).type)
                {
                    case TaskType.WWWLoadTask:
                        finishmsgid = LoadTaskFinishMsgID;
                        break;
                    case TaskType.DecompressTask:
                        finishmsgid = OrderMsgID.TaskSucceed;
                        break;
                    case TaskType.FileLoadTask:
                        finishmsgid = LoadTaskFinishMsgID;
                        break;
                    default:
                        break;
                }
                // The original task object is forwarded unchanged as the payload of the finish
                // message.
                SendMsg(new ObjectMessage(finishmsgid, objmsg.value));
                break;
            case TaskMsgID.ExitTask:
                var objmsg4 = msg as ObjectMessage;
                StopTask(objmsg4.value as ResTask);
                break;
            case TaskMsgID.ExitAllTask:
                StopAll();
                break;
            case TaskMsgID.TaskError:
                var objmsgside = msg as ObjectMessage;
                // The original message and its payload travel in the exception, so whatever
                // catches it can read both; the throw leaves HandleMessage, so no true is returned
                // for this message.
                ErrorHandleEntry errorentry = new ErrorHandleEntry();
                errorentry.errormsg = msg;
                errorentry.info = objmsgside.value;
                MessageException exception = new MessageException();
                exception.errorentry = errorentry;
                throw exception;
            default:
                break;
        }

        return true;
    }

    void ss(string tag,Action<SpriteAtlas> a)
    {

        Debug.LogWarning("SpriteAtlas name = "+tag);
    }
}
