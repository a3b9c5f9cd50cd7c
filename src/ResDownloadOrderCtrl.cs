/*
 * Runs resource orders as chains of download tasks. Orders live in orderTree keyed by CreatorID,
 * and each order's task chain is looked up in tasks by the order's id; handleOrder admits an
 * order, builds one task per needed resource and hands the chain to the task layer. Each finished
 * task comes back as Order_RegisterReasourceDownloadOrder, and UpdateOrder applies its result,
 * notifies the order's listeners, drops the task and, at the end of the chain, finishes and
 * removes the order. The remaining messages find an order by CreatorID and forward start, stop or
 * remove requests for its chain.
 */
using UnityEngine;
using System.Collections.Generic;
using ObdaZa;


public class ResDownloadOrderCtrl : OrderController
{    
    public ResDownloadOrderCtrl() { }
    void Awake()
    {
        msgids = new ushort[] {
            (ushort)C2O.Order_CheckContainOrderByCreatorID,
            (ushort)C2O.Order_GetTaskByCreatorIDAndResid,
            (ushort)C2O.Order_DeleteAll,
            (ushort)C2O.Order_StopReasourceDownloadOrder,
            (ushort)C2O.Order_GetOrderState,
            (ushort)C2O.Order_RegisterReasourceDownloadOrder,
            (ushort)C2O.Order_GetDownloadOrderProgress,
            (ushort)C2O.Order_HandleContinueDownloadTask,
            (ushort)C2O.Order_DeleteOrder,
            (ushort)C2O.Order_SetOrderProgessChangedEvent,
            (ushort)C2O.Order_GetDownloadOrderProgressByCreatorID,
            (ushort)C2O.Order_ClearCache
        };
        RegisterSelf(this, msgids);
		ConvertInstance();
    }
    public override bool HandleMessage(MessageBase msg)
    {
        ushort msgid = msg.msgID;
        switch (msgid)
        {
            case (int)C2O.Order_CheckContainOrderByCreatorID:
                break;
            // Looks up by CreatorID only and starts every task in that order's chain; an unknown
            // id does nothing.
            case (ushort)C2O.Order_GetTaskByCreatorIDAndResid:
                StringMessage onlyByCreatorsmg = msg as StringMessage;
                Debug.Log(onlyByCreatorsmg.value);
                if (orderTree.ContainsKey(onlyByCreatorsmg.value))
                {
                    Debug.Log("ContainsKey=" + onlyByCreatorsmg.value);
                    ObjectMessage getdwonmsg = new ObjectMessage((int)O2T.Task_StartAllTask, tasks[orderTree[onlyByCreatorsmg.value].id]);
                    SendMsg(getdwonmsg);
                }
                break;
            // This case sends Task_StopAllTask for the order's chain rather than returning a
            // state.
            case (ushort)C2O.Order_GetOrderState:
                StringMessage getOrderStateGetmsg = msg as StringMessage;
                if (orderTree.ContainsKey(getOrderStateGetmsg.value))
                {
                    ObjectMessage stopallmsg = new ObjectMessage((int)O2T.Task_StopAllTask, tasks[orderTree[getOrderStateGetmsg.value].id]);
                    SendMsg(stopallmsg);
                }
                break;
            // Removes the chain's tasks in the task layer but leaves the order in orderTree.
            case (ushort)C2O.Order_StopReasourceDownloadOrder:
                StringMessage stopOrderGetmsg = msg as StringMessage;
                if (orderTree.ContainsKey(stopOrderGetmsg.value))
                {
                    ObjectMessage stopdwonmsg = new ObjectMessage((int)O2T.Task_RemoveAllTask, tasks[orderTree[stopOrderGetmsg.value].id]);
                    SendMsg(stopdwonmsg);
                }
                break;
            case (ushort)C2O.Order_RegisterReasourceDownloadOrder:
                ObjectMessage objmsg = msg as ObjectMessage;
                ResTask donetask = objmsg.value as ResTask;
                UpdateOrder(donetask);
                break;
            case (ushort)C2O.Order_DeleteOrder:
                StringMessage DeleteOrder1getmsg = msg as StringMessage;
                DisposeOrder(DeleteOrder1getmsg.value);
                break;
            // The task layer is told to delete all tasks before this controller's own order and
            // task data are cleared.
            case (ushort)C2O.Order_DeleteAll:
                SendMsg(new MessageBase((int)O2T.Task_DeleteAllTask));
                deleteAlldata();
                break;
            case (ushort)C2O.Order_HandleContinueDownloadTask:
                ObjectMessage HandleContinueDownloadTaskobj = msg as ObjectMessage;
                OrderBase OrderBaseOrder = HandleContinueDownloadTaskobj.value as OrderBase;
                handleOrder(OrderBaseOrder);
                break;
            // The reply goes through the message's own callback as [CreatorID, progress]; an
            // unknown CreatorID answers 0.
            case (ushort)C2O.Order_GetDownloadOrderProgressByCreatorID:
                {
                    EventMessage evnmsg = msg as EventMessage;
                    float progress = 0;
                    string CreatorID = evnmsg.datas[0] as string;
                    if (orderTree.ContainsKey(CreatorID))
                    {
                        OrderBase order = orderTree[CreatorID];
                        progress = getOrderProgress(order);
                    }
                    evnmsg.datas = new object[2]{CreatorID,progress};
                    evnmsg.callback(evnmsg.datas);
                }
                break;
            case (ushort)C2O.Order_ClearCache:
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
		Debug.Log ("handleOrder"+preAssignOrder.id);
		// A CreatorID can hold one order at a time; a second order for the same id is logged and
		// dropped until the first is removed.
		if (orderTree.ContainsKey (preAssignOrder.CreatorID)) {
			Debug.LogError ("每一个订单链中的订单，只允许按顺序单个处理");
			return;
		}
		orderTree.Add (preAssignOrder.CreatorID, preAssignOrder);
		
		RegisterDownTask (preAssignOrder as ResOrderBase);
		
		// Message 3001 is sent with the chain for every admitted order; Task_StartAllTask follows
		// only when autoStartTask is set, otherwise the chain waits for
		// Order_GetTaskByCreatorIDAndResid.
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
		// Removal is confirmed with Order_DeleteOrder_Ret; an unknown CreatorID returns early with
		// no reply.
		UnRegisterOrder (orderTree [order.CreatorID], true);
		SendMsg(new StringMessage((int)O2C.Order_DeleteOrder_Ret,order.CreatorID));
	}

    private void UpdateOrder(ResTask donetask)
    {
        string creatorID = donetask.CreatorID;
        if (orderTree.ContainsKey(creatorID))
        {
            OrderBase order = orderTree[creatorID];
            InfoBase info = order.getInfo(donetask.resid);

            // Download orders persist progress in the database and in PlayerPrefs under the
            // order's tag; stream orders instead pass the task's data to the matching info to
            // parse.
            switch (order.type)
            {
                case OrderType.downloadResOrder:
                    DBHelper.UpdateOrderProgress(order.CreatorID, (order as DownloadOrderBase).progress);
                    PlayerPrefs.SetFloat(order.tag, (order as DownloadOrderBase).progress);
                    break;

                case OrderType.StreamDataOrder:
                    (info as IHandleInfoData).handleData((donetask as StreamDataTask).data);
                    break;
                default:
                    break;
            }
            List<ushort> updatemsgids = order.updateOrderTargetMsgID;
            for (int i = 0; i < updatemsgids.Count; i++)
            {

                SendMsg(new ObjectMessage(updatemsgids[i], info));
            }
            order.deleteHandleRes(info);
            // next is read before the task is unregistered; a finished task with no successor
            // marks the end of the order, so tasks are expected to finish in chain order.
            TaskBase next = donetask.next;
            UnRegisterTask(order.id, donetask);
            if (next == null)
            {
                List<ushort> finishmsgids = order.OrderFinishTargetMsgID;
                for (int i = 0; i < finishmsgids.Count; i++)
                {
                    SendMsg(new ObjectMessage(finishmsgids[i], order));
                }
                // The saved progress key is deleted once the order completes, and message 18026 is
                // sent with the order after it is unregistered.
                PlayerPrefs.DeleteKey(order.tag);
                UnRegisterOrder(orderTree[order.CreatorID], true);
                SendMsg(new ObjectMessage(18026, order));
            }

        }
    }

    public float getOrderProgress(OrderBase order)
    {
        float progress = 0f;
        switch (order.type)
        {
            case OrderType.none:
                break;
            case OrderType.downloadResOrder:
                {
                    float doneSize = 0;
                    int i = 0;
                    DownResTask finishtask = tasks[order.id] as DownResTask;
                    DownloadOrderBase ctrolorder = order as DownloadOrderBase;
                    // Walks the chain from its head and sums progress times size; e.g. sizes 100
                    // and 300 at progress 1.0 and 0.5 give 100 + 150 = 250, which CalcProgress
                    // turns into the order's value. Other order types report 0.
                    while (finishtask != null && i < 1)
                    {
                        float per = finishtask.progress;
                        doneSize += per * finishtask.size;
                        finishtask = finishtask.next as DownResTask;
                    }
                    progress = ctrolorder.CalcProgress(doneSize);

                }
                break;
            case OrderType.StreamDataOrder:
                break;
            case OrderType.ResModifyOrder:
                break;

            default:
                break;
        }
        return progress;
    }

    public void RegisterDownTask(ResOrderBase order)
    {
        if (order == null)
        {
            Debug.LogError("Add DownloadInfo = null");
            return;
        }
        for (ushort i = 0; i < order.needhandleRes.Count; i++)
        {
            ResInfo info = order.needhandleRes[i] as ResInfo;
            Debug.LogWarning("resinfo state"+info.state);
            DownResTask task = null;
            // Each resource's taskType picks the downloader; only stream tasks copy the cookie
            // setting.
            switch (info.taskType)
            {
                case TaskType.WWWDownTask:
                    task = new WWWDownTask(info);
                    break;
                case TaskType.HttpDownTask:
                    task = new HttpDownTask(info);
                    break;
                case TaskType.StreamDataTask:
                    task = new StreamDataTask(info);
                    task.IsCookiesEnabled = info.isCookiesEnable;
                    break;
                default:
                    break;
            }
            // Tag and CreatorID are copied onto the task so UpdateOrder and the error controller
            // can route its result or failure back to the order.
            task.tag = info.Tag;
            task.CreatorID = order.CreatorID;
            RegisterTask(order.id, task);
        }

    }

}
