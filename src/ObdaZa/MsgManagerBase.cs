/*
 * Generic singleton message manager that keeps, for each message id, a linked list of listener
 * nodes in ascending priority and dispatches messages along that list. init must run before any
 * registration or dispatch, since it creates the table. Synchronous listeners run in order on the
 * calling thread, and a false result becomes a MessageException handled according to the message's
 * error priority. Asynchronous messages start one task per listener, and each task reports a
 * failure or invokes the callback from the worker. Derived managers override HandleError to react
 * to failures; here it returns false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace ObdaZa
{
    public class MsgManagerBase<T> : Singleton<T>, IMessageListener, IMessageError where T : class, new()
    {
        /// <summary>
        /// 键-消息id 值-消息节点
        /// </summary>
        private Dictionary<ushort, MessageNodeBase> nodeTrees;

        public virtual void init()
        {
            // Calling init again replaces the table and drops every existing registration.
            nodeTrees = new Dictionary<ushort, MessageNodeBase>();

        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        /// <param name="listener">监听器</param>
        /// <param name="msgids">消息id数组</param>
        public void RegisterMessage(IMessageListener listener, params ushort[] msgids)
        {
            if (listener == null)
            {
                Debug.LogError("add listener = null");
                return;
            }
            for (ushort i = 0; i < msgids.Length; i++)
            {
                ushort msgid = msgids[i];
                // Each id gets its own node, so one listener registered for three ids owns three
                // nodes. The same listener registered twice for one id gets two nodes and is
                // called twice.
                MessageNodeBase node = new MessageNodeBase(listener);
                RegisterMessage(node, msgid);
            }
        }

        /// <summary>
        /// 根据优先级添加结点,消息与结点映射后加入到消息集合中.
        /// </summary>
        /// <param name="node"></param>
        public void RegisterMessage(MessageNodeBase node, ushort msgid)
        {
            if (node == null)
            {
                Debug.LogError("add node = null");
                return;
            }
            if (!nodeTrees.ContainsKey(msgid))
            {
                nodeTrees.Add(msgid, node);
            }
            else
            {
                // Lower priority values sort earlier. With nodes 0 then 5, a new -1 becomes the
                // head, while a new 5 walks past both (because of <=) and lands after the existing
                // 5, so equal priorities keep registration order.
                MessageNodeBase tmp = nodeTrees[msgid];
                //如果优先级大于头部,头部后移
                if (tmp.MessageNodePriority > node.MessageNodePriority)
                {
                    node.next = tmp;
                    nodeTrees[msgid] = node;
                }
                else
                {
                    while (tmp.next != null && tmp.next.MessageNodePriority <= node.MessageNodePriority)
                    {
                        tmp = tmp.next;
                    }
                    if (tmp.next != null)
                    {
                        // Linking the new node to the rest of the list before attaching it keeps
                        // the tail intact.
                        node.next = tmp.next;
                    }
                    tmp.next = node;
                }
            }

        }

        public void UnRegisterMessage(IMessageListener listener, params ushort[] msgids)
        {
            for (ushort i = 0; i < msgids.Length; i++)
            {
                UnRegisterMessage(listener, msgids[i]);
            }
        }

        public void UnRegisterMessage(IMessageListener listener, ushort msgid)
        {
            if (!nodeTrees.ContainsKey(msgid))
            {
                Debug.LogError("UnRegisterMessage Error: nodes is not exits this msgid = " + msgid);
                return;
            }
            //如果是头部
            MessageNodeBase tmp = nodeTrees[msgid];
            // Only the first node holding this listener is removed; a duplicate registration
            // leaves one node behind.
            if (tmp.listener == listener)
            {
                if (tmp.next != null)
                {
                    MessageNodeBase next = tmp.next;
                    nodeTrees[msgid] = next;
                    tmp = null;
                }
                else
                {
                    // Removing the key when the last node goes sends later dispatch of this id
                    // down the missing-id path.
                    nodeTrees.Remove(msgid);
                }
            }
            else//不是头部
            {
                // The walk stops on the node before the match, because unlinking needs the
                // predecessor.
                while (tmp.next != null && tmp.next.listener != listener)
                {
                    tmp = tmp.next;
                }
                MessageNodeBase next = tmp.next;
                if (next != null)
                {
                    tmp.next = tmp.next.next;
                    next = null;
                }
                else
                {
                    Debug.LogError("UnRegisterMessage Error: nodes is not exits this listener msgid= " + msgid);
                }
            }
        }

        public virtual bool HandleMessage(MessageBase msg)
        {
            // A message with no registered listeners is logged and reported as not handled.
            if (!nodeTrees.ContainsKey(msg.msgID))
            {
                Debug.LogError("nodeTrees is not exits this msgid" + msg.msgID);
                return false;
            }
            MessageNodeBase tmp = nodeTrees[msg.msgID];
            do
            {
                MessageException me = null;
                try
                {
                    // Async listeners run on a worker task, and their failures
                    // arrive in AsyncHandleMsgCallBack rather than in this catch, so the loop
                    // continues regardless.
                    if (msg.isAsync)
                    {
                        MessageDelegate<MessageBase> mdele = new MessageDelegate<MessageBase>(tmp.listener.HandleMessage);
                        Task.Run(() => AsyncHandleMsgCallBack(mdele, msg));

                    }
                    else
                    {
                        // A false result is turned into an exception, so synchronous failures
                        // share the catch below with MessageExceptions thrown by listeners.
                        if (!tmp.listener.HandleMessage(msg))
                        {
                            Debug.Log("message false!");
                            throw new MessageException();
                        }
                    }
                }
                catch (MessageException message)
                {
                    // A listener may throw with its own error entry; only a bare exception gets an
                    // entry naming this message.
                    if (message.errorentry == null)
                    {
                        ErrorHandleEntry entry = new ErrorHandleEntry();
                        entry.errormsg = msg;
                        message.errorentry = entry;
                    }
                    me = message;
                }
                if (me != null)
                {
                    // ignore moves on silently, and warning reports and continues with the next
                    // listener. exception and system stop the walk and return HandleError's
                    // result, which is false in this class.
                    switch (msg.errorPriority)
                    {
                        case ErrorPriority.ignore:
                            break;
                        case ErrorPriority.warning:
                            me.errorentry.errornode = tmp;
                            HandleError(me);
                            break;
                        case ErrorPriority.exception:
                            me.errorentry.errornode = tmp;
                            return HandleError(me);
                        case ErrorPriority.system:
                            me.errorentry.errornode = tmp;
                            return HandleError(me);
                    }
                }
                tmp = tmp.next;
            } while (tmp != null);

            // Reached once every node has been visited; async tasks may still be running at this
            // point.
            return true;
        }

        public virtual int MessagePriority()
        {
            return 0;
        }

        /// <summary>
        /// 根据消息映射，立即返回该消息对应的结点
        /// </summary>
        /// <param name="msgid">消息ID</param>
        /// <returns>对应的结点</returns>
        public MessageNodeBase GetMessageNode(ushort msgid, IMessageListener listener)
        {
            // Returns the first node for the listener, or null when the id has no list or the
            // listener is absent.
            if (!nodeTrees.ContainsKey(msgid))
            {
                return null;
            }
            MessageNodeBase tmp = nodeTrees[msgid];
            do
            {
                if (tmp.listener == listener)
                {
                    return tmp;
                }
                tmp = tmp.next;
            }
            while (tmp != null);

            return null;
        }

        public virtual bool HandleError(MessageException me)
        {
            return false;
        }

        private void AsyncHandleMsgCallBack(MessageDelegate<MessageBase> handle, MessageBase msg)
        {
            // Runs on the worker task. A failure not marked ignore calls HandleError there, with
            // no errornode set, and skips the callback.
            bool result = handle(msg);
            if (!result && msg.errorPriority != ErrorPriority.ignore)
            {
                MessageException me = new MessageException();
                ErrorHandleEntry entry = new ErrorHandleEntry();
                entry.errormsg = msg;
                me.errorentry = entry;
                HandleError(me);
                return;
            }
            else
            {
                // The optional callback receives true on success, or false when the failure is
                // marked ignore.
                msg.callback?.Invoke(result);
            }
        }
    }
}
