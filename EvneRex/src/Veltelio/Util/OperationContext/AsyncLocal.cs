using System;

namespace Veltelio.Util.OperationContext
{
    /// <summary>
    /// An `AsyncLocal` implementation with a default constructed value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <seealso cref="System.Threading.AsyncLocal"/>
    /// <remarks>
    /// https://docs.microsoft.com/en-us/dotnet/api/system.threading.asynclocal-1#remarks
    /// </remarks>
    public sealed class AsyncLocal<T>
    {
        /// <summary>
        /// One slot per instance keeps instances from sharing a value.
        /// </summary>
        private readonly System.Threading.AsyncLocal<object> _slot = new System.Threading.AsyncLocal<object>();
        private readonly T _defaultValue;

        public AsyncLocal() : this(default(T))
        { }

        public AsyncLocal(T defaultValue) => _defaultValue = defaultValue;

        /// <summary>
        /// Setting null or default is the same as unset, because a null slot falls back to the
        /// default value.
        /// </summary>
        public bool IsValueSet => _slot.Value != null;

        public T Value
        {
            get
            {
                var value = _slot.Value;
                return value != null ? (T)value : _defaultValue;
            }
            // The value flows into async continuations and child threads started from this context.
            set => _slot.Value = value;
        }

        public void ClearValue() => _slot.Value = null;
    }
}
