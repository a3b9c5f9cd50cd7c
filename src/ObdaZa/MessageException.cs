/*
 * Exception type for the message system. Besides the standard constructors, it can carry an
 * ErrorHandleEntry, which TipErrorCtrl fills with the failed message and node before reporting.
 */
using System;
using System.Runtime.Serialization;

namespace ObdaZa
{
    [Serializable]
    public class MessageException : Exception
    {
        /// <summary>
        /// Null unless the entry constructor is used or a handler assigns it after catching the
        /// exception.
        /// </summary>
        public ErrorHandleEntry errorentry;
        public MessageException()
        {
        }

        public MessageException(string message)
            : base(message)
        {
        }

        public MessageException(ErrorHandleEntry entry, string message)
            : base(message)
        {
            errorentry = entry;
        }

        public MessageException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected MessageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
