/*
 * Keeps registered orders and tasks in two dictionaries of singly linked chains. Orders are
 * grouped by CreatorID; each key holds the first order, and the rest hang off next in registration
 * order. Tasks are grouped by a long id and kept sorted by Priority; UnRegisterOrder treats an
 * order's id as such a key. Unregistering an order also deletes its PlayerPrefs tag entry and
 * drops the task chain under its id. deleteAlldata clears and removes every creator's chain.
 */
using ObdaZa;
using ObdaZa.JsonTool;
using System.Collections.Generic;
using UnityEngine;

namespace ObdaZa
{
    public class OrderController : DataControllerBase
    {
        /// <summary>
        /// Key is CreatorID and value is the head of that creator's chain; a null CreatorID throws
        /// because Dictionary keys cannot be null.
        /// </summary>
        public Dictionary<string, OrderBase> orderTree = new Dictionary<string, OrderBase>();
        protected Dictionary<long, TaskBase> tasks = new Dictionary<long, TaskBase>();

        public OrderController()
            : base()
        {

        }
        #region  执行队列管理
        public void RegisterOrder(OrderBase order)
        {
            // Null is ignored without a log, unlike the other register and unregister methods.
            if (order == null)
            {
                return;
            }
            if (!orderTree.ContainsKey(order.CreatorID))
            {
                // add new tree 
                orderTree.Add(order.CreatorID, order);
            }
            else
            {

                // add  to tree  
                OrderBase node = orderTree[order.CreatorID];
                // Walks to the tail on each append, so cost grows with chain length and
                // registration order is kept.
                while (node.next != null)
                {
                    node = node.next;
                }
                node.next = order;
            }
        }
        public void RegisterTask(long id, TaskBase task)
        {
            if (task == null)
            {
                Debug.LogError("add node = null");
                return;
            }
            if (!tasks.ContainsKey(id))
            {
                // add new tree 
                tasks.Add(id, task);
            }
            else
            {
                // add  to tree  
                TaskBase node = tasks[id];
                // A task with lower Priority than the head becomes the new head.
                if (node.Priority > task.Priority)
                {
                    // insert before node
                    task.next = node;
                    tasks[id] = task;
                    return;
                }

                // Stops after the last task whose priority is at most the new one, so equal
                // priorities keep insertion order. Example: chain 1,3,3,5 plus a new 3 becomes
                // 1,3,3,new 3,5.
                while (node.next != null && node.next.Priority <= task.Priority)
                {
                    node = node.next;
                }
                if (node.next != null)
                {
                    task.next = node.next;
                }
                node.next = task;
            }
        }
        public void UnRegisterOrder(OrderBase order, bool dispose = false)
        {
            if (order == null)
            {
                Debug.LogError("UnRegister order = null");
                return;
            }
            // Once the creator is known, the tag and task cleanup below runs even if the order
            // later turns out not to be in the chain.
            if (!orderTree.ContainsKey(order.CreatorID))
            {
                Debug.LogError("The ordertrees not has this ordercreatorid = " + order.CreatorID + ",id = " + order.id);
                return;
            }
            //删除指令引用的tag
            PlayerPrefs.DeleteKey(order.tag);
            //删除指令引用的mainTask
            if (tasks.ContainsKey(order.id))
            {
                var maintask = tasks[order.id];
                maintask = null;
                tasks.Remove(order.id);
            }
            // add  to tree  
            OrderBase node = orderTree[order.CreatorID];
            // With dispose set, the creator's whole chain is dropped, whichever order was passed.
            if (dispose)
            {
                orderTree.Remove(order.CreatorID);
                order = null;
                return;
            }
            // Orders are matched by reference. A matching head is replaced by its successor, or
            // the key is removed when it was the only order.
            if (node == order)
            {
                if (node.next == null)
                {
                    // dispose order
                    orderTree.Remove(order.CreatorID);
                }
                else
                {
                    orderTree[order.CreatorID] = node.next;
                    // dispose order
                    node = null;
                }
            }
            else
            {
                // Stops on the order's predecessor, which is then pointed past the order to splice
                // it out.
                while (node.next!=null && node.next!= order)
                {
                    node = node.next;
                }
                if (node.next != null)
                {
                    node.next = order.next;
                    // dispose order
                    order = null;
                }
                else
                {
                    Debug.LogError("The ordertrees not has this order=" + order.CreatorID + "," + order.id);
                }
            }
        }
        public void UnRegisterTask(long id, TaskBase task)
        {
            if (task == null)
            {
                Debug.LogError("UnRegisterTask task = null id=" + id);
                return;
            }
            if (!tasks.ContainsKey(id))
            {
                Debug.LogError("tasks not contains this idid=" + id + " creatorid=" + task.CreatorID + " tag=" + task.tag);
                return;
            }
            // add  to tree  
            TaskBase node = tasks[id];
            // Same unlinking as for orders. A matching head is replaced by its successor or the id
            // removed; otherwise the predecessor is relinked past the task.
            if (node == task)
            {
                if (node.next == null)
                {
                    // dispose task
                    tasks.Remove(id);
                }
                else
                {
                    tasks[id] = node.next;
                    // dispose task
                    node = null;
                }
            }
            else
            {

                while (node.next != null && node.next != task)
                {
                    node = node.next;
                }
                if (node.next != null)
                {
                    node.next = task.next;
                    // dispose order
                    task = null;
                }
                else
                {
                    Debug.LogError("tasks not contains this idid=" + id + " creatorid=" + task.CreatorID + " tag=" + task.tag);
                }
            }
        }
        #endregion

       #region 数据库操作
        public void deleteAlldata()
        {
            // Keys are copied first because UnRegisterOrder removes entries, and changing a
            // Dictionary while enumerating it throws.
            var keylist = new List<string>(orderTree.Keys);
            for (ushort i = 0; i < keylist.Count; i++)
            {
                var key = keylist[i];
                // Only each chain's head gets deleteself; disposing then drops the rest of the
                // chain along with it.
                orderTree[key].deleteself();
                UnRegisterOrder(orderTree[key], true);
            }
        }
       #endregion

    }
}
