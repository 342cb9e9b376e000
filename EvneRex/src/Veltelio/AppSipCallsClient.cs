using Veltelio.UnityWebService.Client;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// An application client for interacting with the Unity Calls API.
    /// </summary>
    public class AppSipCallsClient : AppBaseClient
    {
        private SipCallsClient _client;

        private IWebClientCallback _webClient;

        /// <summary>
        /// Gets the unity calls API client.
        /// </summary>
        private SipCallsClient Client
        {
            get
            {
                if (_client == null)
                {
                    _client = new SipCallsClient(_apiBaseUrl, _httpClient);
                }
                return _client;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppSipCallsClient"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="apiBaseUrl">The API base URL.</param>
        /// <param name="webClient">The web client.</param>
        public AppSipCallsClient(IVeltelioHttpClient httpClient, string apiBaseUrl, IWebClientCallback webClient) :
            base(httpClient, apiBaseUrl)
        {
            _webClient = webClient;
        }

        /// <summary>
        /// Creates a SIP session between the given SIP devices for the call option.
        /// </summary>
        public async Task<CreateSipSessionRequest> CreateSipSessionAsync(CallOption callOption, CallCategory callCategory, string fromSipDeviceIdentifier, string toSipDeviceIdentifier, CancellationToken cancellationToken, bool? enableAudioOut = null)
        {
            // The caller's audio override is used when given; otherwise the target's ability to
            // send audio decides.
            var request = new CreateSipSessionRequest
            {
                CallCategory = callCategory,
                FromSipDeviceIdentifier = fromSipDeviceIdentifier,
                ToSipDeviceIdentifier = toSipDeviceIdentifier,
                EnableAudioOut = enableAudioOut ?? callOption.TargetCanSendAudio,
                EnableVideoOut = callOption.TargetCanSendVideo
            };

            // Returns the request type as the response, as declared by the underlying client.
            return await Client.CreateSipSessionAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
