using Veltelio.UnityWebService.Client;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// An application client for interacting with the Unity Calls API.
    /// </summary>
    public class AppCallsClient : AppBaseClient
    {
        private CallsClient _client;

        private IWebClientCallback _webClient;

        /// <summary>
        /// Gets the unity calls API client.
        /// </summary>
        private CallsClient Client
        {
            // Created on first use and then reused; the lazy check has no lock, so two threads can
            // each build one.
            get
            {
                if (_client == null)
                {
                    _client = new CallsClient(_apiBaseUrl, _httpClient);
                }
                return _client;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppCallsClient"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="apiBaseUrl">The API base URL.</param>
        /// <param name="webClient">The web client.</param>
        public AppCallsClient(IVeltelioHttpClient httpClient, string apiBaseUrl, IWebClientCallback webClient) :
            base(httpClient, apiBaseUrl)
        {
            _webClient = webClient;
        }

        /// <summary>
        /// Creates a phone call for the given call option.
        /// </summary>
        public async Task<CreateCallResponse> CreatePhoneCallAsync(CallOption callOption, ImageMode videoOutMode, CancellationToken cancellationToken)
        {
            // Only the first category of the option is sent; with no categories the request
            // carries the enum's default value.
            var request = new CreateCallRequest
            {
                CallCategory = callOption.Categories.FirstOrDefault(),
                Transport = callOption.Transport,
                CallType = callOption.Type,
                VideoOutMode = videoOutMode,
                PhoneNumber = callOption.Number,
                TargetId = callOption.TargetId,
                EnableAudioOut = callOption.TargetCanSendAudio,
                EnableVideoOut = callOption.TargetCanSendVideo
            };

            // ConfigureAwait(false) means the caller must not rely on resuming on the UI thread.
            return await Client.CreateCallAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the call.
        /// </summary>
        /// <param name="callId">The call identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>async task</returns>
        public async Task DeleteCallAsync(Guid callId, CancellationToken cancellationToken)
        {
            await Client.DeleteCallAsync(callId, cancellationToken).ConfigureAwait(false);
        }
    }
}
