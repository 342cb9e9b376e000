using System.Threading;

namespace Veltelio.Util
{
    public class Toggle
    {
        /// <summary>
        /// Held as int because Interlocked.Exchange has no bool overload; 0 means false and 1 means
        /// true.
        /// </summary>
        private int _value;

        public Toggle()
        {
        }

        public Toggle(bool value) => Set(value);

        /// <summary>
        /// Sets new value (atomic operation).
        /// </summary>
        /// <returns>Returns true if value has changed.</returns>
        public bool Set(bool value)
        {
            var i = value ? 1 : 0;
            // The result is true only for the caller whose exchange actually flipped the value, so
            // it can guard one-time transitions.
            return Interlocked.Exchange(ref _value, i) != i;
        }

        public bool Value => _value != 0;
    }
}
