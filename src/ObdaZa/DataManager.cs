/*
 * Keeps a string-keyed table of shared objects and routes messages. A message whose id equals
 * DataMsg is handled by this manager through its base class, and any other message goes to
 * MessageCenter. An error is first broadcast as a DataMsgErr message carrying the exception, then
 * passed to the base handler.
 */
using System.Collections.Generic;
using UnityEngine;


namespace ObdaZa
{
    public class DataManager : MsgManagerBase<DataManager>
    {
        /// <summary>
        /// Table from id to value, used by DataBase. UpdateData never stores null here; given null,
        /// it removes the id instead.
        /// </summary>
        Dictionary<string, object> LinkPathPairs = new Dictionary<string, object>();

        public override bool HandleError(MessageException me)
        {
            SendMsg(new ObjectMessage((ushort)MessageID.DataMsgErr, me));
            return base.HandleError(me);
        }

        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.DataMsg)
            {
                this.HandleMessage(msg);
            }
            else
            {
                MessageCenter.Instance.SendMsg(msg);
            }
        }

        //注册Data
        public void RegisterData(string id, object data)
        {
            // A duplicate id is rejected with an error log, and the first value is kept.
            if (LinkPathPairs.ContainsKey(id))
            {
                Debug.LogError("DataBase id " + id + "has register");
            }
            else
            {
                LinkPathPairs[id] = data;
            }
        }

        public void UnRegisterData(string id)
        {
            if (LinkPathPairs.ContainsKey(id))
            {
                LinkPathPairs[id] = null;
                LinkPathPairs.Remove(id);
            }
        }

        /// <summary>
        /// Returns null for an unknown id, so callers cannot tell that case apart from a registered
        /// null value.
        /// </summary>
        public object GetData(string id)
        {
            if (LinkPathPairs.ContainsKey(id))
            {
                return LinkPathPairs[id];
            }
            return null;
        }

        public void UpdateData(string id, object data)
        {
            if (LinkPathPairs.ContainsKey(id))
            {
                // Writing null unregisters the id, so a later UpdateData for it only logs that the
                // data is not registered.
                if (data != null)
                {
                    LinkPathPairs[id] = data;
                }
                else
                {
                    UnRegisterData(id);
                }

            }
            else
            {
                Debug.Log("data is not register");
            }
        }
    }



}
