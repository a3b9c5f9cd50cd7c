/*
 * Listener that turns order messages into work messages for the managers. AddAndAssignOrder
 * registers an order and dispatches it when autoAssignTask is set, while AddOrder dispatches
 * without registering. OrderFinish unregisters the finished order and dispatches its next order if
 * that order auto-assigns. CancleOrder unregisters an order looked up in orderTree by its string
 * key. DisPatchOrderMsg picks the main message id from the order type.
 */
using UnityEngine;

namespace ObdaZa
{
    public class OrderCenterController : OrderController
    {
        private void Awake()
        {
            // The ids are assigned first because RegisterSelf unions them into the msgids array it
            // already holds.
            this.msgids = new ushort[] {

                (ushort)MainMsgID.MainFinish,
                (ushort)OrderMsgID.AddAndAssignOrder,
                (ushort)OrderMsgID.AddOrder,
                (ushort)OrderMsgID.OrderFinish,
                (ushort)OrderMsgID.CancleOrder,

            };
            this.RegisterSelf(this, msgids);
            ConvertInstance();
        }


        /// <summary>
        /// 当监听器收发到订阅的消息时被调用
        /// </summary>
        /// <param name="msg">Message.</param>
        public override bool HandleMessage(MessageBase msg)
        {
            switch (msg.msgID)
            {
                case (ushort)MainMsgID.MainFinish:
                    break;
                case (ushort)OrderMsgID.OrderFinish:
                    ObjectMessage om = msg as ObjectMessage;
                    OrderBase order = om.value as OrderBase;
                    // The follow-on order is captured before the finished order is unregistered;
                    // it is dispatched here only when its autoAssignTask flag is set.
                    OrderBase next = order.next;
                    UnRegisterOrder(order, false);
                    //NextOrder
                    if (next != null && next.autoAssignTask)
                    {
                        SendMsg(DisPatchOrderMsg(next));
                    }
                    break;
                case (ushort)OrderMsgID.CancleOrder:
                    StringMessage sm = msg as StringMessage;
                    // A cancel whose key is not in orderTree is ignored.
                    if (orderTree.ContainsKey(sm.value))
                    {
                        UnRegisterOrder(orderTree[sm.value], true);
                    }
                    break;
                case (ushort)OrderMsgID.AddOrder:
                    ObjectMessage addorderom = msg as ObjectMessage;
                    OrderBase addorder = addorderom.value as OrderBase;
                    // Unlike AddAndAssignOrder, this path dispatches the order without calling
                    // RegisterOrder.
                    SendMsg(DisPatchOrderMsg(addorder));
                    break;
                case (ushort)OrderMsgID.AddAndAssignOrder:
                    ObjectMessage addandassignorderom = msg as ObjectMessage;
                    OrderBase addandassignorder = addandassignorderom.value as OrderBase;
                    OrderBase orderinload = addandassignorder;
                    RegisterOrder(orderinload);
                    if (addandassignorder.autoAssignTask)
                    {
                        SendMsg(DisPatchOrderMsg(addandassignorder));
                    }
                    break;
            }
            // Every message, including MainFinish, is reported as handled.
            return true;
        }

        /// <summary>
        /// 创建Order信息并下发到各个Manager中
        /// </summary>
        /// <param name="order">Order.</param>
        private ObjectMessage DisPatchOrderMsg(OrderBase order)
        {
            ObjectMessage om = null;
            // Maps the order type to a main message id; e.g. a ResLoadOrder becomes HandleResLoad
            // carrying the order. OrderType.none or any unlisted type leaves om null, and that
            // null is what SendMsg then receives.
            switch (order.type)
            {
                case OrderType.none:
                    break;
                case OrderType.downloadResOrder:
                    om = new ObjectMessage((ushort)MainMsgID.AssignTask, order);
                    break;
                case OrderType.StreamDataOrder:
                    om = new ObjectMessage((ushort)MainMsgID.HandleStreamData, order);
                    break;
                case OrderType.ResModifyOrder:
                    om = new ObjectMessage((ushort)MainMsgID.HandelResMd, order);
                    break;
                case OrderType.ResLoadOrder:
                    om = new ObjectMessage((ushort)MainMsgID.HandleResLoad, order);
                    break;
            }
            return om;
        }
    }

}
