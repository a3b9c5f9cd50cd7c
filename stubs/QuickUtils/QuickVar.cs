// Stand-in for QuickUtils' typed variables: a value holder typed by T, read through a virtual GenericValue.
using System;

namespace QuickUtils
{
    public interface IQuickVar
    {
        Type Type { get; }
        object Value { get; set; }
    }

    [Serializable]
    public class QuickVar<T> : IQuickVar
    {
        protected T aov;

        public QuickVar() { }
        public QuickVar(T value) { aov = value; }

        public Type Type { get { return typeof(T); } }

        public virtual object Value
        {
            get { return aov; }
            set { aov = value == null ? default(T) : (T)value; }
        }

        public virtual T GenericValue
        {
            get { return aov; }
            set { aov = value; }
        }

        public static implicit operator T(QuickVar<T> v) { return v == null ? default(T) : v.GenericValue; }
    }

    [Serializable]
    public class QuickVarContainer { }
}
