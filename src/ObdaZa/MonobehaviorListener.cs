/*
 * Base component for listeners. By default it accepts every message with priority 0, and
 * ConvertInstance adds an InstanceMonoBehavior to its GameObject.
 */
using UnityEngine;

namespace ObdaZa
{
    public class MonobehaviorListener : ObservableBehaviour, IMessageListener
    {
        public virtual bool HandleMessage(MessageBase msg)
        {
            return true;
        }

        public virtual int MessagePriority()
        {
            return 0;
        }

        public void ConvertInstance()
        {
            gameObject.AddComponent<InstanceMonoBehavior>();
        }
    }
}
