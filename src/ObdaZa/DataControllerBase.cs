/*
 * Base for components that listen to DataManager messages. It records the message ids it registers
 * and hands registration, sending and error handling to the DataManager singleton. When the
 * component is destroyed, it passes every recorded id back to UnRegisterSelf.
 */
using UnityEngine.Events;
using System.Linq;

namespace ObdaZa
{
    public class DataControllerBase : MonobehaviorListener
    {
        public ushort[] msgids;

        public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // Union merges the new ids without duplicates, e.g. {1,2} with {2,3} gives {1,2,3}.
            // The recorded array has to be non-null first, because Union throws on a null source.
            this.msgids = this.msgids.Union(msgids).ToArray();
            Singleton<DataManager>.Instance.RegisterMessage(listener, msgids);
        }

        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            this.msgids = this.msgids.Except(msgids).ToArray();
            Singleton<DataManager>.Instance.UnRegisterMessage(listener, msgids);
        }

        public void SendMsg(MessageBase msg)
        {
            Singleton<DataManager>.Instance.SendMsg(msg);
        }

        public MessageNodeBase GetSelfNode(ushort msgid)
        {
            return Singleton<DataManager>.Instance.GetMessageNode(msgid, this);
        }

        public virtual void HandleError(MessageException e)
        {
            Singleton<DataManager>.Instance.HandleError(e);
        }

        /// <summary>
        /// Unity calls this when the object is destroyed, and each id still recorded is passed to
        /// UnRegisterSelf.
        /// </summary>
        void OnDestroy()
        {
            if (msgids != null)
            {
                UnRegisterSelf(this, msgids);
            }
        }


    }



}
