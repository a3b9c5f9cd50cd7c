/*
 * Holds orders in orderTree keyed by creator id. handleOrder registers an order with one task per
 * resource, then tells the scheduler to register it and, if asked, to start it. Start, pause and
 * stop requests come by creator id and go on as ORDER_SCHEDULE_* messages. Each finished task
 * returns through ORDER_UPDATE_RESLOAD. After the last task of an order, its finish ids are sent
 * and the order is unregistered.
 */
using ObdaZa;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class ResLoadOrderCtrl : OrderController
{
    void Awake()
    {
        msgids = new ushort[]{ MessageCenter.ORDER_CREATE_RESLOAD,
            MessageCenter.ORDER_START_RESLOAD,
            MessageCenter.ORDER_PROXY_CLEAR,
            MessageCenter.ORDER_PAUSE_RESLOAD,
            MessageCenter.ORDER_STOP_RESLOAD,
            MessageCenter.ORDER_UPDATE_RESLOAD,
            MessageCenter.ORDER_DISPOSED_RESLOAD,
            MessageCenter.ORDER_PROXY_CREATE,};
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MessageCenter.ORDER_CREATE_RESLOAD:
                {
                }
                break;
            // Unknown creator ids are ignored; tasks is indexed by the order's id, not its creator
            // id.
            case MessageCenter.ORDER_START_RESLOAD:
                {
                    StringMessage inmsg = msg as StringMessage;
                    if (orderTree.ContainsKey(inmsg.value))
                    {
                        ObjectMessage msgRes = new ObjectMessage(MessageCenter.ORDER_SCHEDULE_START,tasks[orderTree[inmsg.value].id]);
                        SendMsg(msgRes);
                    }
                }
                break;
            case MessageCenter.ORDER_PAUSE_RESLOAD:
                {
                    StringMessage inmsg = msg as StringMessage;
                    if (orderTree.ContainsKey(inmsg.value))
                    {
                        ObjectMessage msgRes = new ObjectMessage(MessageCenter.ORDER_SCHEDULE_PAUSE, tasks[orderTree[inmsg.value].id]);
                        SendMsg(msgRes);
                    }
                }
                break;
            case MessageCenter.ORDER_STOP_RESLOAD:
                {
                    StringMessage inmsg = msg as StringMessage;
                    if (orderTree.ContainsKey(inmsg.value))
                    {
                        ObjectMessage msgRes = new ObjectMessage(MessageCenter.ORDER_SCHEDULE_STOP, tasks[orderTree[inmsg.value].id]);
                        SendMsg(msgRes);
                    }
                }
                break;
            case MessageCenter.ORDER_UPDATE_RESLOAD:
                {
                    ObjectMessage inmsg = msg as ObjectMessage;
                    ResTask resTask = inmsg.value as ResTask;
                    UpdateOrder(resTask);
                }
                break;
            case MessageCenter.ORDER_DISPOSED_RESLOAD:
                {
                    StringMessage inmsg = msg as StringMessage;
                    DisposeOrder(inmsg.value);
                }
                break;
            case MessageCenter.ORDER_PROXY_CLEAR:
                {
                    SendMsg(new MessageBase(MessageCenter.ORDER_FINISHED_CLEARALLORDER));
                    deleteAlldata();
                }
                break;
            case MessageCenter.ORDER_PROXY_CREATE:
                {
                    ObjectMessage inmsg = msg as ObjectMessage;
                    OrderBase order = inmsg.value as OrderBase;
                    handleOrder(order);
                    break;
                }
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// Only one order per creator id is held at a time. The error text says orders in a chain are
    /// handled singly and in sequence. A chained order is therefore accepted only once the earlier
    /// order with that id has been unregistered, which UpdateOrder does when that order finishes.
    /// </summary>
    public void handleOrder(OrderBase preAssignOrder)
    {
        if (preAssignOrder == null)
        { 
            Debug.LogError("preAssignOrder is null");
            return;
        }
        Debug.Log("handleOrder" + preAssignOrder.id);
        if (orderTree.ContainsKey(preAssignOrder.CreatorID))
        {
            Debug.Log(preAssignOrder.CreatorID);
            Debug.LogError("每一个订单链中的订单，只允许按顺序单个处理");
            return;
        }
        orderTree.Add(preAssignOrder.CreatorID, preAssignOrder);
        RegisterLoadTask(preAssignOrder as ResOrderBase);

        ObjectMessage msg = new ObjectMessage(MessageCenter.ORDER_SCHEDULE_REGIST, tasks[preAssignOrder.id]);
        SendMsg(msg);

        if (preAssignOrder.autoStartTask)
        {
            ObjectMessage msg2 = new ObjectMessage(MessageCenter.ORDER_SCHEDULE_START, tasks[preAssignOrder.id]);
            Debug.Log("autostart  " + preAssignOrder.CreatorID);
            SendMsg(msg2);
        }
    }

    /// <summary>
    /// Drops the order without sending its finish ids, then tells the scheduler to remove it;
    /// unknown ids are ignored.
    /// </summary>
    private void DisposeOrder(string creatorID)
    {
        Debug.Log("DisposeOrder = " + creatorID);
        if (!orderTree.ContainsKey(creatorID))
            return;
        ResLoadOrder resOrder = orderTree[creatorID] as ResLoadOrder;
        UnRegisterOrder(orderTree[resOrder.CreatorID],true);
        SendMsg(new StringMessage(MessageCenter.ORDER_SCHEDULE_ORDER_REMOVE, resOrder.CreatorID));
    }

    /// <summary>
    /// Updates with no matching order are dropped. The info is found by the task's resid and must
    /// implement IHandleInfoData. It receives the loaded data before each update id is sent with
    /// the info as value.
    /// </summary>
    private void UpdateOrder(ResTask donetask)
    {
        string creatorID = donetask.CreatorID;
        if (orderTree.ContainsKey(creatorID))
        {
            ResLoadOrder currentOrder = orderTree[creatorID] as ResLoadOrder;
            //get resourceDo form currentOrder
            InfoBase donedata = currentOrder.getInfo(donetask.resid) as ResloadInfo;
            //deal the resource   this code will reflect runtime deal resource
            (donedata as IHandleInfoData).handleData(((donetask as ResLoadTask).data));
            //notify  finish update 
            List<ushort> msgids = currentOrder.updateOrderTargetMsgID;
            for (int i = 0; i < msgids.Count; i++)
            {
                SendMsg(new ObjectMessage(msgids[i], donedata));
                currentOrder.deleteHandleRes(donedata);
            }
            // next is read before UnRegisterTask; a null next marks the last task. The finish ids
            // then go out with the whole order, so a packet config order sends both of its
            // config-finish ids here.
            TaskBase right = donetask.next;
            UnRegisterTask(currentOrder.id,donetask);
            if (right == null)//finish order
            {
                List<ushort> orderMsgids = currentOrder.OrderFinishTargetMsgID;
                for (int i = 0; i < orderMsgids.Count; i++)
                {
                    SendMsg(new ObjectMessage(orderMsgids[i], currentOrder));
                }
                UnRegisterOrder(orderTree[currentOrder.CreatorID],true);
                SendMsg(new ObjectMessage(MessageCenter.ORDER_SCHEDULE_ORDER_FINISH, currentOrder));
            }
        }
    }

    
    /// <summary>
    /// Builds a task only for the WWWLoadTask type. Each task takes the info's tag and the order's
    /// creator id and is registered under the order's id. A null order, as when the order passed in
    /// is no ResOrderBase, is logged and skipped.
    /// </summary>
    public void RegisterLoadTask(ResOrderBase order)
    {
        if(order == null)
        {
            Debug.LogError("Add ResOrderBase = null");
            return;
        }
        for (ushort i = 0; i < order.needhandleRes.Count; i++)
        {
            ResInfo resInfo = order.needhandleRes[i] as ResInfo;
            TaskBase tmpTask = null;
            switch (resInfo.taskType)
            {
                case TaskType.WWWLoadTask:
                    tmpTask = new WWWLoadTask(resInfo); break;
            }
            tmpTask.tag = resInfo.Tag;
            tmpTask.CreatorID = order.CreatorID;
            RegisterTask(order.id, tmpTask);
        }
    }
}
