using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// An application client for interacting with the Unity Zones API.
    /// </summary>
    public class AppZonesClient : AppBaseClient
    {
        private ZonesClient _client;

        private IWebClientCallback _webClient;

        /// <summary>
        /// Gets the unity zones API client.
        /// </summary>
        private ZonesClient Client
        {
            get
            {
                if (_client == null)
                {
                    _client = new ZonesClient(_apiBaseUrl, _httpClient);
                }
                return _client;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppZonesClient"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="apiBaseUrl">The API base URL.</param>
        /// <param name="webClient">The web client</param>
        public AppZonesClient(IVeltelioHttpClient httpClient, string apiBaseUrl, IWebClientCallback webClient) : 
            base (httpClient, apiBaseUrl)
        {
            _webClient = webClient;
        }

        public async Task<byte[]> GetZoneImageAsync(Guid zoneId, CancellationToken cancellationToken)
        {
            var response = await Client.GetZoneImageAsync(zoneId, cancellationToken).ConfigureAwait(false);
            // A null response gives null rather than an empty array.
            if (response == null)
            {
                return null;
            }
            // The whole image is buffered in memory before it is returned.
            using (var memoryStream = new MemoryStream())
            {
                await response.Stream.CopyToAsync(memoryStream).ConfigureAwait(false);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Gets the display information.
        /// </summary>
        /// <param name="zoneId">The zone identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task with the display information</returns>
        public async Task<string> GetZoneDisplayInformationAsync(Guid zoneId, CancellationToken cancellationToken)
        {
            // The display information comes back as a raw string with no parsing.
            return await Client.GetZoneDisplayInformationAsync(zoneId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the zone residents.
        /// </summary>
        /// <param name="zoneId">The zone identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task with the zone residents</returns>
        public async Task<ICollection<GetZoneResidentItem>> GetResidentsAsync(Guid zoneId, CancellationToken cancellationToken)
        {
            return await Client.GetResidentsAsync(zoneId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Get resident call options
        /// </summary>
        /// <param name="zoneId">The zone identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task with the call options</returns>
        public async Task<ICollection<CallOption>> GetCallOptionsAsync(Guid zoneId, CancellationToken cancellationToken)
        {
            return await Client.GetCallOptionsAsync(zoneId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the zone details.
        /// </summary>
        /// <param name="zoneId">The zone id.</param>
        /// <param name="include">The include filter.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get zone details response</returns>
        public async Task<GetZoneDetailsResponse> GetZoneDetailsAsync(
            Guid zoneId,
            string include,
            CancellationToken cancellationToken)
        {
            return await Client.GetZoneDetailsAsync(zoneId, include, cancellationToken).ConfigureAwait(false);
        }
    }
}
