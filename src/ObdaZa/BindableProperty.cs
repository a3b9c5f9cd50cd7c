/*
 * Wraps a value and calls `OnValueChanged` with the old and new value. The call happens only when
 * the setter receives a value that `object.Equals` considers different, so assigning an equal
 * value raises nothing.
 */
namespace ObdaZa
{
    public class BindableProperty<T>
    {
        public delegate void ValueChangeHandler(T oldValue, T newValue);

        public ValueChangeHandler OnValueChanged;

        private T _value;

        public T Value
        {
            get { return _value; }

            set
            {
                // Static `Equals` accepts nulls on either side, so switching between null and
                // non-null still notifies.
                if (!Equals(_value, value))
                {
                    T _oldValue = _value;
                    _value = value;
                    ValueChanged(_oldValue, _value);
                }
            }
        }

        private void ValueChanged(T oldValue, T newValue)
        {
            if (OnValueChanged != null)
            {
                OnValueChanged(oldValue, newValue);
            }
        }

        public override string ToString()
        {
            return Value != null ? Value.ToString() : "null";
        }
    }
}
