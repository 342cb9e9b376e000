using System.Threading;
using System.Threading.Tasks;

using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// An application client for interacting with the Unity Traffic Servers API.
    /// </summary>
    public class AppTrafficServersClient : AppBaseClient
    {
        private TrafficServersClient _client;

        private IWebClientCallback _webClient;

        /// <summary>
        /// Gets the unity traffic servers API client.
        /// </summary>
        private TrafficServersClient Client
        {
            get
            {
                // Lazily created and never rebuilt, so it keeps the base URL and HTTP client from
                // construction.
                if (_client == null)
                {
                    _client = new TrafficServersClient(_apiBaseUrl, _httpClient);
                }
                return _client;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppTrafficServersClient"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="apiBaseUrl">The API base URL.</param>
        /// <param name="webClient">The web client.</param>
        public AppTrafficServersClient(IVeltelioHttpClient httpClient, string apiBaseUrl, IWebClientCallback webClient) : 
            base (httpClient, apiBaseUrl)
        {
            _webClient = webClient;
        }

        /// <summary>
        /// Gets the traffic server list.
        /// </summary>
        /// <param name="allTenants">if set to <c>true</c> [all tenants].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task with traffic server list</returns>
        public async Task<GetTrafficServerListResponse> GetTrafficServerListAsync(bool? allTenants, CancellationToken cancellationToken)
        {
            // A null allTenants leaves the choice to the server.
            return await Client.GetTrafficServerListAsync(allTenants, cancellationToken).ConfigureAwait(false);
        }

    }
}
