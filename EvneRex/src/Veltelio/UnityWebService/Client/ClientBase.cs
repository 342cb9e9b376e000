/*
 * Wraps one HttpClient per instance, and every request gets that same client, so Authorization and
 * Timeout set here carry over to all later requests.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Veltelio.UnityWebService.Client
{
    public partial class ClientBase
    {
        private HttpClient _client;
        public ClientBase()
        {
            _client = new HttpClient();
        }

        protected async Task<HttpClient> CreateHttpClientAsync(CancellationToken cancellationToken)
        {
            // Wraps the shared client in a completed task; no new client is built per call.
            return await Task.FromResult(_client);
        }

        public AuthenticationHeaderValue Authorization
        {
            set => _client.DefaultRequestHeaders.Authorization = value;
        }

        public System.TimeSpan Timeout
        {
            get => _client.Timeout;
            set => _client.Timeout = value;
        }
    }
}
