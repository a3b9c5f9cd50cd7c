/*
 * Runs stream-data orders with the same order bookkeeping as the resource download controller, but
 * on its own StreamOrder message ids. Every needed resource becomes a StreamDataTask, and each
 * finished task's data is always parsed by its info and posted to the order's update listeners.
 * Order_StreamUpdate2 delivers a result without advancing the order, while
 * StreamOrder_RegisterReasourceDownloadOrder also removes the task and finishes the order when its
 * chain ends.
 */
using UnityEngine;
using System.Collections.Generic;
using ObdaZa;


public class StreamDownOrderCtrl : OrderController
{    
    public StreamDownOrderCtrl() { }
    void Awake()
    {
        msgids = new ushort[] {
            (ushort)C2O.StreamOrder_CheckContainOrderByCreatorID,
            (ushort)C2O.StreamOrder_GetTaskByCreatorIDAndResid,
            (ushort)C2O.StreamOrder_DeleteAll,
            (ushort)C2O.StreamOrder_StopReasourceDownloadOrder,
            (ushort)C2O.StreamOrder_GetOrderState,
            (ushort)C2O.StreamOrder_RegisterReasourceDownloadOrder,
            (ushort)C2O.StreamOrder_HandleContinueDownloadTask,
            (ushort)C2O.StreamOrder_DeleteOrder,
            (ushort)C2O.StreamOrder_ClearCache,
            (ushort)C2O.Order_StreamUpdate2,
        };
        RegisterSelf(this, msgids);
		ConvertInstance();
    }
    public override bool HandleMessage(MessageBase msg)
    {
        ushort msgid = msg.msgID;
        switch (msgid)
        {
            case (int)C2O.StreamOrder_CheckContainOrderByCreatorID:
                break;
            // Starts every task in the order's chain by CreatorID; an unknown id does nothing.
            case (ushort)C2O.StreamOrder_GetTaskByCreatorIDAndResid:
                StringMessage onlyByCreatorsmg2 = msg as StringMessage;
                if (orderTree.ContainsKey(onlyByCreatorsmg2.value))
                {
                    ObjectMessage getdwonmsg = new ObjectMessage((int)O2T.Task_StartAllTask, tasks[orderTree[onlyByCreatorsmg2.value].id]);
                    SendMsg(getdwonmsg);
                }
                break;
            case (ushort)C2O.StreamOrder_StopReasourceDownloadOrder:
                StringMessage stopOrderGetmsg = msg as StringMessage;
                if (orderTree.ContainsKey(stopOrderGetmsg.value))
                {
                    ObjectMessage stopdwonmsg = new ObjectMessage((int)O2T.Task_RemoveAllTask, tasks[orderTree[stopOrderGetmsg.value].id]);
                    SendMsg(stopdwonmsg);
                }
                break;
            // As in the resource controller, this case stops all tasks of the chain instead of
            // reporting a state.
            case (ushort)C2O.StreamOrder_GetOrderState:
                StringMessage getOrderStateGetmsg = msg as StringMessage;
                if (orderTree.ContainsKey(getOrderStateGetmsg.value))
                {
                    ObjectMessage stopallmsg = new ObjectMessage((int)O2T.Task_StopAllTask, tasks[orderTree[getOrderStateGetmsg.value].id]);
                    SendMsg(stopallmsg);
                }
                break;
            case (ushort)C2O.StreamOrder_RegisterReasourceDownloadOrder:
                ObjectMessage objmsg = msg as ObjectMessage;
                ResTask donetask = objmsg.value as ResTask;
                UpdateOrder(donetask);
                break;
            case (ushort)C2O.Order_StreamUpdate2:
                {
                    ObjectMessage objmsg2 = msg as ObjectMessage;
                    ResTask donetask2 = objmsg2.value as ResTask;
                    UpdateOrderFromCache(donetask2);
                }
                break;
            case (ushort)C2O.StreamOrder_DeleteOrder:
                StringMessage DeleteOrder1getmsg = msg as StringMessage;
                DisposeOrder(DeleteOrder1getmsg.value);
                break;
            // Task layer deletion is requested before local order and task data are cleared.
            case (ushort)C2O.StreamOrder_DeleteAll:
                SendMsg(new MessageBase((int)O2T.Task_DeleteAllTask));
                deleteAlldata();
                break;
            case (ushort)C2O.StreamOrder_HandleContinueDownloadTask:
                ObjectMessage HandleContinueDownloadTaskobj = msg as ObjectMessage;
                OrderBase OrderBaseOrder = HandleContinueDownloadTaskobj.value as OrderBase;
                handleOrder(OrderBaseOrder);
                break;
            case (ushort)C2O.StreamOrder_ClearCache:
                deleteAlldata();
                break;

        }
        return true;
    }
	public void handleOrder(OrderBase preAssignOrder)
	{
		if (preAssignOrder == null) {
			Debug.LogError ("preAssignOrder is null");
			return;
		}
		Debug.Log ("handleOrder" + preAssignOrder.id);
		// One order per CreatorID; a duplicate is logged with its id and dropped until the first
		// order is disposed.
		if (orderTree.ContainsKey (preAssignOrder.CreatorID)) {
			Debug.LogError ("每一个订单链中的订单，只允许按顺序单个处理 = " + preAssignOrder.CreatorID);
			return;
		}
		orderTree.Add (preAssignOrder.CreatorID, preAssignOrder);
		Debug.LogWarning ("add orderTree[doneorder.CreatorID] = " + preAssignOrder.CreatorID);
		RegisterDownTask (preAssignOrder as ResOrderBase);
		
		// Message 3001 goes out for every admitted order; the chain starts at once only if
		// autoStartTask is set.
		ObjectMessage StartTaskGetmsg = new ObjectMessage (3001, tasks [preAssignOrder.id]);
		SendMsg (StartTaskGetmsg);
		if (preAssignOrder.autoStartTask) {
			ObjectMessage getdwonmsg = new ObjectMessage ((int)O2T.Task_StartAllTask, tasks [preAssignOrder.id]);
			Debug.Log ("autostart  " + preAssignOrder.CreatorID);
			SendMsg (getdwonmsg);
		} else {
			Debug.Log ("autostart false  " + preAssignOrder.CreatorID);
		}
	}
	private void DisposeOrder(string creatorID)
	{   
		if (!orderTree.ContainsKey (creatorID))
			return;
		OrderBase order = orderTree [creatorID];
		// An unknown CreatorID returns above with no Order_DeleteOrder_Ret reply.
		UnRegisterOrder (orderTree [order.CreatorID], true);
		SendMsg(new StringMessage((int)O2C.Order_DeleteOrder_Ret,order.CreatorID));
	}
    /// <summary>
    /// Parses the task's data and notifies listeners but neither unregisters the task nor checks
    /// for the chain end, so the same order can receive more results and a later completion message
    /// still closes it.
    /// </summary>
    private void UpdateOrderFromCache(ResTask donetask)
    {
        string creatorID = donetask.CreatorID;
        if (orderTree.ContainsKey(creatorID))
        {
            OrderBase order = orderTree[creatorID];
            InfoBase info = order.getInfo(donetask.resid);
            (info as IHandleInfoData).handleData((donetask as StreamDataTask).data);
            List<ushort> updatemsgids = order.updateOrderTargetMsgID;
            for (int i = 0; i < updatemsgids.Count; i++)
            {
                SendMsg(new ObjectMessage(updatemsgids[i], info));
            }
        }
    }

    private void UpdateOrder(ResTask donetask)
    {
        string creatorID = donetask.CreatorID;
        if (orderTree.ContainsKey(creatorID))
        {
            OrderBase order = orderTree[creatorID];
            InfoBase info = order.getInfo(donetask.resid);

            (info as IHandleInfoData).handleData((donetask as StreamDataTask).data);
            List<ushort> updatemsgids = order.updateOrderTargetMsgID;
            for (int i = 0; i < updatemsgids.Count; i++)
            {
                SendMsg(new ObjectMessage(updatemsgids[i], info));
            }

            order.deleteHandleRes(info);
            // The successor is read before unregistering; a task with none ends the order, which
            // then sends its finish ids, drops the PlayerPrefs key under its tag, is unregistered
            // and is announced with message 18026.
            TaskBase next = donetask.next;
            UnRegisterTask(order.id, donetask);
            Debug.LogWarning("update orderTree[doneorder.CreatorID] = " + order.CreatorID);
            if (next == null)
            {
                List<ushort> finishmsgids = order.OrderFinishTargetMsgID;
                for (int i = 0; i < finishmsgids.Count; i++)
                {
                    SendMsg(new ObjectMessage(finishmsgids[i], order));
                }
                PlayerPrefs.DeleteKey(order.tag);
                Debug.LogWarning("del orderTree[doneorder.CreatorID] = " + order.CreatorID);
                UnRegisterOrder(orderTree[order.CreatorID], true);
                SendMsg(new ObjectMessage(18026, order));
            }

        }
    }

    public void RegisterDownTask(ResOrderBase order)
    {
        if (order == null)
        {
            Debug.LogError("Add DownloadInfo = null");
            return;
        }
        // No switch on taskType here: every resource becomes a stream task carrying its cookie
        // flag, tag and the order's CreatorID.
        for (ushort i = 0; i < order.needhandleRes.Count; i++)
        {
            ResInfo info = order.needhandleRes[i] as ResInfo;
            DownResTask task = null;
            task = new StreamDataTask(info);
            task.IsCookiesEnabled = info.isCookiesEnable;
            task.tag = info.Tag;
            task.CreatorID = order.CreatorID;
            RegisterTask(order.id, task);
        }

    }

}
