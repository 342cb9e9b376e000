/*
 * Scopes an operation id, authenticated user id and token id on the shared OperationContext. The
 * constructor saves the current values and installs new ones, and Dispose puts the saved values
 * back, so nested scopes unwind correctly when disposed in reverse order.
 */
using System;

namespace Veltelio.Util.OperationContext
{
    public class DisposableOperationId : IDisposable
    {
        private readonly string _resetOperationId;
        private readonly Guid? _resetAuthUserId;
        private readonly string _resetTokenId;

        public DisposableOperationId(string operationId = null, Guid? authUserId = null, string tokenId = null)
        {
            _resetTokenId = OperationContext.TokenId;
            OperationContext.TokenId = tokenId;

            _resetOperationId = OperationContext.OperationId;
            // A blank or missing id gets a fresh GUID string.
            OperationContext.OperationId = string.IsNullOrWhiteSpace(operationId) ? Guid.NewGuid().ToString() : operationId;

            _resetAuthUserId = OperationContext.AuthenticatedUserId;
            OperationContext.AuthenticatedUserId = authUserId;
        }

        public void Dispose()
        {
            OperationContext.OperationId = _resetOperationId;
            OperationContext.AuthenticatedUserId = _resetAuthUserId;
            OperationContext.TokenId = _resetTokenId;
        }
    }
}
