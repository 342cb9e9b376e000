using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// A factory which creates create mobile clients.
    /// </summary>
    public static class ClientFactory
    {
        /// <summary>
        /// Ensures the users client setup is current given thel ast set base url.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="baseUrl">The base url.</param>
        /// <param name="httpClient">The http client.</param>
        /// <returns></returns>
        public static UsersClient Create(UsersClient client, string baseUrl, IVeltelioHttpClient httpClient) {
            // The existing client is reused only while its base URL matches; otherwise a new one
            // is built with the given HTTP client. The comparison is ordinal and case sensitive.
            if (client == null || client.BaseUrl != baseUrl) {
                client = new UsersClient(baseUrl, httpClient);
            }
            return client;
        }

        /// <summary>
        /// Ensures the projects client setup is current given thel ast set base url.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="baseUrl">The base url.</param>
        /// <param name="httpClient">The http client.</param>
        /// <returns></returns>
        public static ProjectsClient Create(ProjectsClient client, string baseUrl, IVeltelioHttpClient httpClient) {
            // A client whose base URL differs is replaced, so callers must store the returned
            // instance.
            if (client == null || client.BaseUrl != baseUrl) {
                client = new ProjectsClient(baseUrl, httpClient);
            }
            return client;
        }

        /// <summary>
        /// Ensures the devices client setup is current given thel ast set base url.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="baseUrl">The base url.</param>
        /// <param name="httpClient">The http client.</param>
        /// <returns></returns>
        public static DevicesClient Create(DevicesClient client, string baseUrl, IVeltelioHttpClient httpClient) {
            // The same rule as above: reuse only on an exact base URL match.
            if (client == null || client.BaseUrl != baseUrl) {
                client = new DevicesClient(baseUrl, httpClient);
            }
            return client;
        }

        /// <summary>
        /// Creates the specified client.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="baseUrl">The base URL.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <returns></returns>
        public static ClientsClient Create(ClientsClient client, string baseUrl, IVeltelioHttpClient httpClient) {
            // Rebuilt when null or when the base URL changed; a change of HTTP client alone does
            // not rebuild it.
            if (client == null || client.BaseUrl != baseUrl) {
                client = new ClientsClient(baseUrl, httpClient);
            }
            return client;
        }

        /// <summary>
        /// Creates the specified client.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="baseUrl">The base URL.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <returns></returns>
        public static ControllersClient Create(ControllersClient client, string baseUrl, IVeltelioHttpClient httpClient) {
            // Reuse depends only on the base URL.
            if (client == null || client.BaseUrl != baseUrl) {
                client = new ControllersClient(baseUrl, httpClient);
            }
            return client;
        }

        /// <summary>
        /// Creates the specified client.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="baseUrl">The base URL.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <returns></returns>
        public static ServerClient Create(ServerClient client, string baseUrl, IVeltelioHttpClient httpClient) {
            // Reuse depends only on the base URL.
            if (client == null || client.BaseUrl != baseUrl) {
                client = new ServerClient(baseUrl, httpClient);
            }
            return client;
        }

        /// <summary>
        /// Creates the zones client.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="baseUrl">The base URL.</param>
        /// <param name="httpClient">The HTTP client.</param>
        /// <returns></returns>
        public static ZonesClient Create(ZonesClient client, string baseUrl, IVeltelioHttpClient httpClient)
        {
            // Reuse depends only on the base URL.
            if (client == null || client.BaseUrl != baseUrl)
            {
                client = new ZonesClient(baseUrl, httpClient);
            }
            return client;
        }
    }
}
