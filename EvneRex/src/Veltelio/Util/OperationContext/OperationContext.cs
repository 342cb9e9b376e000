/*
 * Exposes static context properties that each forward straight to one swappable provider, shared
 * by the whole process. Until Init is given a provider, reads return null and writes are dropped
 * by the default null provider.
 */
using System;

namespace Veltelio.Util.OperationContext
{
    public class OperationContext
    {
        /// <summary>
        /// Init replaces this field, so properties read after a swap show only the new provider's
        /// state.
        /// </summary>
        private static IOperationContextProvider _provider = new NullOperationContextProvider();

        public static string AppVersion
        {
            get => _provider.GetApplicationVersion();
            set => _provider.SetApplicationVersion(value);
        }
        public static string OperationId
        {
            get => _provider.GetOperationId();
            set => _provider.SetOperationId(value);
        }
        public static Guid? AuthenticatedUserId
        {
            get => _provider.GetAuthenticatedUserId();
            set => _provider.SetAuthenticatedUserId(value);
        }
        public static string ComponentName
        {
            get => _provider.GetComponentName();
            set => _provider.SetComponentName(value);
        }
        public static string TokenId
        {
            get => _provider.GetTokenId();
            set => _provider.SetTokenId(value);
        }

        public static void Init(IOperationContextProvider operationContextProvider)
        {
            // A null argument resets to the no-op provider instead of storing null, which keeps
            // the property accessors from dereferencing null.
            if (operationContextProvider != null)
            {
                _provider = operationContextProvider;
            }
            else
            {
                _provider = new NullOperationContextProvider();
            }
        }
    }
}
