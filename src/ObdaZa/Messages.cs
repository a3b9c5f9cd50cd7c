// The message bus's message classes, listener interfaces and error records (ObdaZa's own types).
using System;

namespace ObdaZa
{
    public enum ErrorPriority { ignore, warning, exception, system }

    public enum ErrorTipType { none, dialogTip, notifyTip, customTip }

    public interface IMessageListener
    {
        bool HandleMessage(MessageBase msg);
        int MessagePriority();
    }

    public interface IMessageError
    {
        bool HandleError(MessageException me);
    }

    public delegate bool MessageDelegate<T>(T msg);

    public class ErrorHandleEntry
    {
        public MessageBase errormsg;
        public MessageNodeBase errornode;
        public ErrorTipType tiptype;
        public object info;
    }

    public class MessageBase
    {
        public ushort msgID;
        public bool isAsync;
        // exception: a failing listener stops its chain and the manager's HandleError reports it;
        // TipErrorCtrl's retry (ErrorMsgID.ErrorMessage) then resumes the chain from that node,
        // which with warning would run the later listeners twice.
        public ErrorPriority errorPriority = ErrorPriority.exception;
        public Action<bool> callback;

        public MessageBase(ushort msgID) { this.msgID = msgID; }

        /// <summary>The category: the start of the MessageDef.MsgSpan block holding msgID.</summary>
        public ushort getMessageID()
        {
            return (ushort)(msgID / MessageDef.MsgSpan * MessageDef.MsgSpan);
        }
    }

    public class ObjectMessage : MessageBase
    {
        public object value;
        public ObjectMessage(ushort msgID, object value) : base(msgID) { this.value = value; }
    }

    public class StringMessage : MessageBase
    {
        public string value;
        public StringMessage(ushort msgID, string value) : base(msgID) { this.value = value; }
    }

    public class IntegerMessage : MessageBase
    {
        public int value;
        public IntegerMessage(ushort msgID, int value) : base(msgID) { this.value = value; }
    }

    /// <summary>Request with a reply: the handler fills datas and calls callback(datas).</summary>
    public class EventMessage : MessageBase
    {
        public new Action<object[]> callback;
        public object[] datas { get; set; }
        public EventMessage(ushort msgID, Action<object[]> callback, params object[] datas) : base(msgID)
        {
            this.callback = callback;
            this.datas = datas == null || datas.Length == 0 ? new object[1] : datas;
        }
    }

    public class NetMessage : MessageBase
    {
        public object param;
        public new Action<object> callback;
        public NetMessage(ushort msgID, object param, Action<object> callback) : base(msgID)
        {
            this.param = param;
            this.callback = callback;
        }
    }

    /// <summary>Wraps another message, which the receiver unwraps and routes.</summary>
    public class ContextMessage : MessageBase
    {
        public MessageBase value;
        public ContextMessage(ushort msgID, MessageBase value) : base(msgID) { this.value = value; }
    }

    /// <summary>Asks a resource controller to build an order for creatorID, with extra finish ids.</summary>
    public class OrderMessage : MessageBase
    {
        public string creatorID;
        public ushort[] orderfinishMsgID;
        public OrderMessage(ushort msgID, string creatorID, ushort[] orderfinishMsgID) : base(msgID)
        {
            this.creatorID = creatorID;
            this.orderfinishMsgID = orderfinishMsgID ?? new ushort[0];
        }
    }
}
