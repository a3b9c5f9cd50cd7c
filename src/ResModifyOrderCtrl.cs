/*
 * Turns resource orders into tasks and follows them to completion. handleOrder files an order in
 * orderTree under its CreatorID, builds its tasks through RegisterModifyTask, and sends
 * CreateTask, plus StartTask when autoStartTask is set. Later messages that carry that CreatorID
 * start, pause or continue the task. Each TaskSucceed passes through UpdateOrder, which reports
 * the resource to the order's update targets; when the finished task has no next task, it reports
 * completion and unregisters the order. A TaskError disposes the order instead.
 */
using UnityEngine;
using ObdaZa;
public class ResModifyOrderCtrl : ObdaZa.OrderController {

    /// <summary>
    /// ID of the message that carries the CreatorID when DisposeOrder removes an order after a task
    /// error.
    /// </summary>
    private const ushort OrderDisposedMsgID = 18027;

    // Use this for initialization
    void Awake()
    {
       
        msgids = new ushort[]{
                OrderMsgID.RegisterModifyOrder,
                OrderMsgID.RegisterModifyOrderOnlyQueue,
                OrderMsgID.RegisterModifyOrderSucceed,
                OrderMsgID.RegisterModifyOrderEnd,
                OrderMsgID.RegisterModifyOrderContinue,
                OrderMsgID.TaskSucceed,
                OrderMsgID.TaskError,
                OrderMsgID.SubmitOrder,
        
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg) {
        switch (msg.msgID) {
            // Nothing is done for RegisterModifyOrder; orders enter through
            // RegisterModifyOrderOnlyQueue.
            case OrderMsgID.RegisterModifyOrder:
                
                break;

            case OrderMsgID.RegisterModifyOrderSucceed:
                StringMessage stringmsg = msg as StringMessage;
                // Succeed and Continue both start the task stored under the order's id, while End
                // pauses it; a CreatorID that is not in orderTree is ignored.
                if (orderTree.ContainsKey(stringmsg.value))
                {
                    var strmsg = new ObjectMessage(TaskMsgID.StartTask, tasks[orderTree[stringmsg.value].id]);
                    SendMsg(strmsg);
                }

                
                break;
            case OrderMsgID.RegisterModifyOrderEnd:
                
                StringMessage stringm_en = msg as StringMessage;
                if (orderTree.ContainsKey(stringm_en.value))
                {
                    var strmsg = new ObjectMessage(TaskMsgID.PautseTask, tasks[orderTree[stringm_en.value].id]);
                    SendMsg(strmsg);
                }
                break;
            case OrderMsgID.RegisterModifyOrderContinue:

                StringMessage stringm_continue= msg as StringMessage;
                if (orderTree.ContainsKey(stringm_continue.value))
                {
                    var strmsg = new ObjectMessage(TaskMsgID.StartTask, tasks[orderTree[stringm_continue.value].id]);
                    SendMsg(strmsg);
                }
                break;
            case OrderMsgID.TaskSucceed:
                ObjectMessage objmsg = msg as ObjectMessage;
                ResTask donetask = objmsg.value as ResTask;
                UpdateOrder(donetask);
                break;
            case OrderMsgID.TaskError:
                var errormsg = msg as StringMessage;
                // OrderMsgID.TaskError carries a CreatorID string, whereas TaskMsgID.TaskError in
                // ResourceTaskCtrl carries an object payload.
                DisposeOrder(errormsg.value);
                break;
            case OrderMsgID.SubmitOrder:

                // The task controller is told to stop all tasks before deleteAlldata clears this
                // controller's data.
                SendMsg(new MessageBase(TaskMsgID.ExitAllTask));

                deleteAlldata();

                break;
            case OrderMsgID.RegisterModifyOrderOnlyQueue:
            // The payload must be an OrderBase; a null value reaches handleOrder, which logs an
            // error and returns.
            var objava = msg as ObjectMessage;
                var waitorder = objava.value as OrderBase;
                
                handleOrder(waitorder); 
                break;
            default:
                
                break;
        }

        return true;
    }


    //order to taskList
    /**
     * 一个操作需要创建一个order
     */
    public void handleOrder(ObdaZa.OrderBase preAssignOrder)
    {
        

        // Rejects null orders, and also orders whose CreatorID already has an entry in orderTree.
        // At most one order per creator is handled at a time, and orders in a chain must be
        // handled one by one.
        if (preAssignOrder == null)
        {
            Debug.LogError( "preAssignOrder is null");
            return;
        }

        Debug.Log("handleOrder" + preAssignOrder.id);

        if (orderTree.ContainsKey(preAssignOrder.CreatorID))
        {
            Debug.LogError("每一个订单链中的订单，只允许按顺序单个处理");
            return;
        }

        orderTree.Add(preAssignOrder.CreatorID, preAssignOrder);


   

        // The cast yields null for an order that is not a ResOrderBase; RegisterModifyTask then
        // logs an error and registers nothing.
        RegisterModifyTask(preAssignOrder as ResOrderBase);


        // tasks is indexed by the order id, not by CreatorID, so this sends whatever RegisterTask
        // stored for this order.
        var objmsg1 = new ObjectMessage(TaskMsgID.CreateTask, tasks[preAssignOrder.id]);
        SendMsg(objmsg1);
        if (preAssignOrder.autoStartTask)
        {
            var objmsg2 = new ObjectMessage(TaskMsgID.StartTask,tasks[preAssignOrder.id]);

			Debug.Log("autostart  "+preAssignOrder.CreatorID);
            SendMsg(objmsg2);

        }else
		{
			Debug.Log("autostart false  "+preAssignOrder.CreatorID);
		}

    }


    /// <summary>
    /// Looks up the order by CreatorID, unregisters it and announces the disposal with
    /// OrderDisposedMsgID; an unknown CreatorID is ignored.
    /// </summary>
    private void DisposeOrder(string creatorID)
    {
        if (!orderTree.ContainsKey(creatorID))
            return;
        var order = orderTree[creatorID];
        UnRegisterOrder(orderTree[order.CreatorID], true);
        SendMsg(new StringMessage(OrderDisposedMsgID, order.CreatorID));
    }


    /// <summary>
    /// Finds the order through the finished task's CreatorID and sends the order's info for the
    /// task's resid to every ID in updateOrderTargetMsgID. It then drops that info and unregisters
    /// the task, reading the task's next link first. A null next means the order is done: every
    /// OrderFinishTargetMsgID and OrderCompletedMsgId receive the whole order, and UnRegisterOrder
    /// is called in between. A task whose CreatorID is not in orderTree is ignored.
    /// </summary>
    private void UpdateOrder(ResTask donetask)
    {
        var orderid = donetask.CreatorID;

        if (orderTree.ContainsKey(orderid))
        {
            var orderReturner = orderTree[orderid];
            var handleresObj = orderReturner.getInfo(donetask.resid);

            var msgids = orderReturner.updateOrderTargetMsgID;
            for (int i = 0; i < msgids.Count; i++)
            {

                SendMsg(new ObjectMessage(msgids[i], handleresObj));
            }

            orderReturner.deleteHandleRes(handleresObj);
            var nextask = donetask.next;

            UnRegisterTask(orderReturner.id, donetask);

            if (nextask == null)
            {
                //为订单结束消息提供的接受ID
                var msgs = orderReturner.OrderFinishTargetMsgID;
                for (int i = 0; i < msgs.Count; i++)
                {
                    SendMsg(new ObjectMessage(msgs[i], orderReturner));
                }

                UnRegisterOrder(orderTree[orderReturner.CreatorID], true);

                SendMsg(new ObjectMessage(CoreMsgID.OrderCompletedMsgId, orderReturner));
            }
        }
    }

    /// <summary>
    /// 注册一批ResOrderBase任务
    /// </summary>
    public void RegisterModifyTask(ResOrderBase order)
    {

        if(order == null)
        {
            Debug.LogError("Add ResOrderBase = null");
            return;
        }
        // Builds one task per needhandleRes entry and registers it under the order's id. Each task
        // is tagged with the resource's Tag and the order's CreatorID, which UpdateOrder later
        // uses to find the order again. Only the DecompressTask type is mapped to a task class
        // here.
        for (ushort i = 0; i < order.needhandleRes.Count; i++)
        {
            ResInfo resInfo = order.needhandleRes[i] as ResInfo;
            TaskBase task=null;
            switch (resInfo.taskType)
            {

                case TaskType.DecompressTask:
                    task= new DecompressTask(resInfo as Zipinfo);
                    break;
            }


            task.tag = resInfo.Tag;
            task.CreatorID = order.CreatorID;
            RegisterTask(order.id, task);
        }
    }

   
}
