/*
 * Keeps the current operation id, authenticated user id, component name, application version and
 * token id in static async-local slots, so each value follows the logical call flow it was set in
 * and every provider instance shares the same values. An instance only supplies fallbacks: the
 * component name and version getters return the constructor values when their slot holds null.
 */
using System;
using System.Reflection;

namespace Veltelio.Util.OperationContext
{
    public class AsyncLocalOperationContextProvider : IOperationContextProvider
    {
        private static readonly AsyncLocal<string> OperationId = new AsyncLocal<string>();
        private static readonly AsyncLocal<Guid?> AuthenticatedUser = new AsyncLocal<Guid?>();
        private static readonly AsyncLocal<string> ComponentName = new AsyncLocal<string>();
        private static readonly AsyncLocal<string> AppVersion = new AsyncLocal<string>();
        private static readonly AsyncLocal<string> TokenId = new AsyncLocal<string>();

        private readonly string _defaultApplicationVersion;
        private readonly string _defaultComponentName;

        public AsyncLocalOperationContextProvider(string componentName)
        {
            // Taken from the assembly that contains this class, not from the calling program, and
            // read once per instance.
            _defaultApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            _defaultComponentName = componentName;
        }

        public string GetOperationId() => OperationId.Value;
        public void SetOperationId(string operationId) => OperationId.Value = operationId;

        public Guid? GetAuthenticatedUserId() => AuthenticatedUser.Value;
        public void SetAuthenticatedUserId(Guid? userId) => AuthenticatedUser.Value = userId;

        /// <summary>
        /// Setting null makes the getter return the constructor's fallback again.
        /// </summary>
        public string GetComponentName() => ComponentName.Value ?? _defaultComponentName;
        public void SetComponentName(string name) => ComponentName.Value = name;

        public string GetApplicationVersion() => AppVersion.Value ?? _defaultApplicationVersion;
        public void SetApplicationVersion(string version) => AppVersion.Value = version;

        public string GetTokenId() => TokenId.Value;
        public void SetTokenId(string tokenId) => TokenId.Value = tokenId;
    }
}
