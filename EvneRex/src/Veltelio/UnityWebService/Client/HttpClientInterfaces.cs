/*
 * Abstractions over outgoing HTTP: one supplies an authentication header value, the other mirrors
 * HttpClient's SendAsync, DefaultRequestHeaders and Dispose.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Veltelio.UnityWebService.Client
{
    public interface IAuthenticationProvider
    {
        AuthenticationHeaderValue GetAuthenticationHeaderValue();
    }

    public interface IVeltelioHttpClient
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken);
        HttpRequestHeaders DefaultRequestHeaders { get; }
        void Dispose();
    }
}
