using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// An application client for interacting with the Unity Sites API.
    /// </summary>
    public class AppSitesClient : AppBaseClient
    {
        private SitesClient _client;

        private IWebClientCallback _webClient;

        /// <summary>
        /// Gets the unity sites API client.
        /// </summary>
        private SitesClient Client
        {
            get
            {
                if (_client == null)
                {
                    _client = new SitesClient(_apiBaseUrl, _httpClient);
                }
                return _client;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppSitesClient"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="apiBaseUrl">The API base URL.</param>
        /// <param name="webClient">The web client.</param>
        public AppSitesClient(IVeltelioHttpClient httpClient, string apiBaseUrl, IWebClientCallback webClient) :
            base (httpClient, apiBaseUrl)
        {
            _webClient = webClient;
        }

        /// <summary>
        /// Gets the site details.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get site details response</returns>
        public async Task<GetSiteDetailsResponse> GetSiteDetailsAsync(CancellationToken cancellationToken)
        {
            // Details are asked for the site identified by Self.
            return await Client.GetDetailsAsync(Self, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the site devices.
        /// </summary>
        /// <param name="equipmentFilter">The equipment filter.</param>
        /// <param name="include">The include filter.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get site devices response</returns>
        public async Task<GetDevicesResponse> GetDevicesAsync(
            string equipmentFilter,
            string include,
            CancellationToken cancellationToken)
        {
            // The equipment and include filters are forwarded unchanged, and null values go
            // through as they are.
            return await Client.GetDevicesAsync(Self, equipmentFilter, include, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the site zone data.
        /// </summary>
        /// <param name="include">The include filter.</param>
        /// <param name="zoneFilter">The zone filter.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get site zones response</returns>
        public async Task<GetSiteZonesResponse> GetZonesAsync(
            string include,
            string zoneFilter,
            CancellationToken cancellationToken)
        {
            // Only residence zones are asked for; the zone filter narrows that set further.
            var types = new List<ZoneType> { ZoneType.Residence };
            return await Client.GetZonesAsync(Self, zoneFilter, types, include, cancellationToken).ConfigureAwait(false);
        }
    }
}
