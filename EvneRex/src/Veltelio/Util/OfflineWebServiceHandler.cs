/*
 * Routes named async calls through one process-wide handler whose default only awaits the call.
 * Init must come before the first RunAsync, because RunAsync otherwise installs the default and a
 * later Init throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Veltelio.Util
{
    public class OfflineWebServiceHandler
    {
        private static OfflineWebServiceHandler _instance;

        public static void Init(OfflineWebServiceHandler instance)
        {
            if (_instance != null)
            {
                throw new Exception("Don't initialize me twice!");
            }
            _instance = instance;
        }

        [SuppressMessage("ReSharper", "ConvertToUsingDeclaration")]
        public static async Task<T> RunAsync<T>(string name, Func<Task<T>> func)
        {
            return await (_instance ?? (_instance = new OfflineWebServiceHandler())).Handle(name, func);            
        }

        /// <summary>
        /// This is an overridable hook, and the base version ignores name.
        /// </summary>
        public virtual async Task<T> Handle<T>(string name, Func<Task<T>> func)
        {
            return await func();
        }
    }
}
