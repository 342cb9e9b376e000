namespace Veltelio.Util.OperationContext
{
    /// <summary>
    /// <see cref="IOperationContextProvider"/> provides means to set and get operation oriented
    /// properties to the operation context. These properties can be used for example in the
    /// log messages.
    /// </summary>
    public interface IOperationContextProvider
    {
        /// <summary>
        /// Fetches the value of operation ID which is to be associated with the entire
        /// operation context of execution. This operation ID could be provided from
        /// the device and is associated with a unique operation that is taking place.
        /// </summary>
        /// <returns> Returns the Operation ID that was provided to the operation context</returns>
        string GetOperationId();

        /// <summary>
        /// Sets the value of the operation ID which is then associated with the entire
        /// operation context of execution. This operation ID could be provided from
        /// the device and is associated with a unique operation that is taking place.
        /// </summary>
        /// <param name="operationId">The operation identifier that is to be associated
        /// with the operation context of execution.</param>
        void SetOperationId(string operationId);

        /// <summary>
        /// Fetches the authenticated user ID associated with the entire operation context
        /// of execution. This User ID could be used to trace a certain user action over
        /// different execution operations and workflows.
        /// </summary>
        /// <returns>Returns the Authenticated User ID value that was provided to the
        /// operation context.</returns>
        System.Nullable<System.Guid> GetAuthenticatedUserId();

        /// <summary>
        /// Sets the authenticated user ID that is to be associated with the entire
        /// operation context of execution. This User ID could be used to trace a certain
        /// user action over different execution operations and workflows.
        /// </summary>
        /// <param name="userId">The Authenticated User ID to be associated with the
        /// operation context of execution.</param>
        void SetAuthenticatedUserId(System.Nullable<System.Guid> userId);

        /// <summary>
        /// Fetches the name of the component which has been associated with the
        /// operation context of execution. This informs the logger and other
        /// external systems which component is been running.
        /// </summary>
        /// <returns>Returns the value of component name that was set in the operation context.</returns>
        string GetComponentName();

        /// <summary>
        /// Sets the name of the component which is to be associated with the operation
        /// context of execution. This will allow the logger and other external systems
        /// to understand which component is running the operation.
        /// </summary>
        /// <param name="name">Name of the component software to be associated with this
        /// operation context</param>
        void SetComponentName(string name);

        /// <summary>
        /// Fetches the version of the application which has been associated with the
        /// operation context of execution. This informs the logger and other
        /// external systems which component version is been running.
        /// </summary>
        /// <returns>Returns the value of application version that was set in the operation context.</returns>
        string GetApplicationVersion();

        /// <summary>
        /// Sets the application version which is to be associated with the operation
        /// context of execution. This will allow the logger and other external systems
        /// to understand which application version is running the operation.
        /// </summary>
        /// <param name="version">Version of the application software to be associated with this
        /// operation context</param>
        void SetApplicationVersion(string version);

        /// <summary>
        /// Fetches the value of Oauth's jti (token id) which has been associated with the
        /// operation context of execution.
        /// </summary>
        /// <returns>Returns the value of token id that was set in the operation context.</returns>
        string GetTokenId();

        /// <summary>
        /// Sets the Oauth's jti (token id) which is to be associated with the operation
        /// context of execution.
        /// </summary>
        /// <param name="tokenId">Id of the token to be associated with this  operation context</param>
        void SetTokenId(string tokenId);
    }
}
