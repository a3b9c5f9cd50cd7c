/*
 * MonoBehaviour form of the priority-ordered listener table, with the same registration, removal
 * and dispatch rules as MsgManagerBase. init creates the table and attaches this object under a
 * root named MessageSystem, loading that root from Resources when the scene has none; it must run
 * before any registration or dispatch. Asynchronous messages start one thread per listener and
 * hand failures back through ThreadsHelper.QueueOnMainThread. HandleError returns false unless a
 * subclass overrides it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObdaZa
{
    public class MsgManagerMono : MonobehaviorListener, IMessageError
    {
        /// <summary>
        /// 键-消息id 值-消息节点
        /// </summary>
        private Dictionary<ushort, MessageNodeBase> nodeTrees;
        public virtual void init()
        {
            // A second init discards every registration made so far.
            nodeTrees = new Dictionary<ushort, MessageNodeBase>();
            GameObject root;
            // Reusing an existing MessageSystem object keeps every mono manager under one root;
            // the prefab is instantiated only when no object with that name is found.
            root = GameObject.Find("MessageSystem");
            if (root == null)
            {               
                GameObject go = Instantiate(Resources.Load("Prefabs/MessageSystem")) as GameObject;
                root = go;
            }
            // Setting transform.parent keeps this object's world position under the new root.
            transform.parent = root.transform;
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
                // One node per id, so registering a listener twice for the same id gives two nodes
                // and two calls per message.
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
                // Nodes stay in ascending priority order. A node with a lower value than the head
                // becomes the head; otherwise it goes after the last node whose priority is not
                // greater, e.g. inserting 3 into 1,3,7 gives 1,3,3(new),7.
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
                        // Setting node.next first keeps the nodes after the insertion point
                        // linked.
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
            // Removing the head either promotes its successor or, if the head was alone, deletes
            // the key.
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
                    nodeTrees.Remove(msgid);
                }
            }
            else//不是头部
            {
                // tmp stops on the predecessor of the first matching node so that node can be
                // unlinked; later duplicates remain.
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
                    // The listener is not in this id's list, so nothing changes.
                    Debug.LogError("UnRegisterMessage Error: nodes is not exits this listener msgid= " + msgid);
                }
            }
        }

        /// <summary>
        /// Same dispatch rules as MsgManagerBase, but async listeners run on a new thread, which
        /// captures its own node.
        /// </summary>
        public override bool HandleMessage(MessageBase msg)
        {
            // No listeners for the id: the message is logged, and false is returned without
            // calling HandleError.
            if (!nodeTrees.ContainsKey(msg.msgID))
            {
                Debug.LogError("nodeTrees is not exits this msgid" + msg.msgID);
                return false;
            }
            MessageNodeBase tmp = nodeTrees[msg.msgID];
            do
            {
                // Logs the id once per visited node, so a message with three listeners logs three
                // lines.
                Debug.Log("msg name = " + msg.msgID);
                MessageException me = null;
                try
                {
                    if (msg.isAsync)
                    {
                        // Each async listener gets a thread named by a fresh id from IdWorker.
                        string threadid = new IdWorker().nextId()+"";
                        // The loop moves tmp to the next node before the thread reads it, so the
                        // lambda uses this copy; reading tmp would give a later node or null.
                        MessageNodeBase asyncNode = tmp;
                        ThreadsHelper.StartThread(threadid, () =>
                        {
                            if (!asyncNode.listener.HandleMessage(msg))
                            {
                                Debug.Log("message false!");
                                ThreadsHelper.QueueOnMainThread(() =>
                                {
                                    // On the main thread the failure goes to HandleError, as in
                                    // MsgManagerBase, unless the message is marked ignore.
                                    if (msg.errorPriority == ErrorPriority.ignore) return;
                                    MessageException ame = new MessageException();
                                    ame.errorentry = new ErrorHandleEntry();
                                    ame.errorentry.errormsg = msg;
                                    ame.errorentry.errornode = asyncNode;
                                    HandleError(ame);
                                });

                            }
                            // Success reports nothing back; unlike MsgManagerBase, this path has
                            // no msg.callback call.
                            return;
                        }, true,false);

                    }
                    else
                    {
                        // Synchronous listeners run in priority order, and a false result becomes
                        // an exception handled by the catch below.
                        if (!tmp.listener.HandleMessage(msg))
                        {
                            Debug.Log("message false!");
                            throw new MessageException();
                        }
                    }
                }
                catch (MessageException message)
                {
                    // An entry already attached by the listener is kept; otherwise a new entry
                    // naming this message is created.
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
                    // The error priority decides the flow: ignore continues, warning reports and
                    // continues, and exception and system stop the walk and return HandleError's
                    // result.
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

            // Returns true even when async threads are still running or a warning was reported.
            return true;
        }

        public override int MessagePriority()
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
            // Returns the first node holding the listener for this id, or null.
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
            } while (tmp != null);

            return null;
        }

        public virtual bool HandleError(MessageException me)
        {
            return false;
        }
    }
}
