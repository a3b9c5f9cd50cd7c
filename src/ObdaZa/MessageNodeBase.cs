/*
 * Singly linked node that pairs a listener with its priority, read once at construction; managers
 * chain these nodes per message id in ascending priority.
 */
namespace ObdaZa
{
    /// <summary>
    /// 消息节点
    /// </summary>
    public class MessageNodeBase
    {
        public IMessageListener listener;
        public MessageNodeBase next;

        public int MessageNodePriority { get; set; }

        public MessageNodeBase(IMessageListener mlistener)
        {
            listener = mlistener;
            MessageNodePriority = mlistener.MessagePriority();
            next = null;
        }
    }
}
