/*
 * Supplies a do-nothing operation context: every getter returns null and every setter discards its
 * value, so code that reads operation, user, component, version, token or tenant values through it
 * must cope with null.
 */
using System;

namespace Veltelio.Util.OperationContext
{
    internal sealed class NullOperationContextProvider : IOperationContextProvider
    {
        public string GetOperationId()
        {
            return null;
        }

        /// <summary>
        /// Stores nothing, so a later GetOperationId still returns null.
        /// </summary>
        public void SetOperationId(string operationId)
        {
        }

        public Guid? GetAuthenticatedUserId()
        {
            return null;
        }

        public void SetAuthenticatedUserId(Guid? userId)
        {
        }

        public string GetComponentName()
        {
            return null;
        }

        public void SetComponentName(string name)
        {
        }

        public string GetApplicationVersion()
        {
            return null;
        }

        public void SetApplicationVersion(string version)
        {
        }

        public string GetTokenId()
        {
            return null;
        }

        public void SetTokenId(string tokenId)
        {
        }

        public int? GetTenantId()
        {
            return null;
        }

        public void SetTenantId(int? tenantId)
        {
        }
    }
}
