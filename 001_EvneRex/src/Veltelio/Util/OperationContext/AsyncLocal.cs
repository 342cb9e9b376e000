using System;
using System.Runtime.Remoting.Messaging;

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
        /// A unique slot name per instance keeps instances from sharing a CallContext slot.
        /// </summary>
        private readonly string _slotName = Guid.NewGuid().ToString("N");
        private readonly T _defaultValue;

        public AsyncLocal() : this(default(T))
        { }

        public AsyncLocal(T defaultValue) => _defaultValue = defaultValue;

        /// <summary>
        /// Setting null or default is the same as unset, because a null slot falls back to the
        /// default value.
        /// </summary>
        public bool IsValueSet => CallContext.LogicalGetData(_slotName) != null;

        public T Value
        {
            get
            {
                var value = CallContext.LogicalGetData(_slotName);
                return value != null ? (T)value : _defaultValue;
            }
            // Logical call-context data flows into async continuations and child threads started
            // from this context.
            set => CallContext.LogicalSetData(_slotName, value);
        }

        public void ClearValue() => CallContext.FreeNamedDataSlot(_slotName);
    }
}
