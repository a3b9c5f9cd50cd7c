/*
 * Name-value message with a sender. CastValue casts Value directly and throws on a type mismatch;
 * Dispose clears all three references.
 */
using System;
using UnityEngine;

namespace ObdaZa
{
    public class ObservableMessage : IDisposable
    {
        [SerializeField]
        public object Sender;
        [SerializeField]
        public string Name;
        [SerializeField]
        public object Value;

        public T CastValue<T> ()
        {
            return (T)Value;
        }

        public void Dispose ()
        {
            Name = null;
            Value = Sender = null;
        }

        public override string ToString ()
        {
            // A Name of hp and a Value of 5 give "BindingMessage -hp:5".
            return "BindingMessage -" + Name + ":" + Value;
        }
    }
}
