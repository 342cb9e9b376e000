using System;

namespace TwoPS.Tapper
{
    /// <summary>
    /// Holds one value and passes it through a getter and a setter function on every read and write.
    /// </summary>
    public class Boxer<T>
    {
        readonly Func<T, T> _get;
        readonly Func<T, T> _set;
        T _value;

        public Boxer(Func<T, T> get, Func<T, T> set)
        {
            _get = get;
            _set = set;
        }

        public T Value
        {
            get { return _get(_value); }
            set { _value = _set(value); }
        }
    }
}
