using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// The base of the application clients: the http client that carries the credentials and the
    /// API base URL that their API clients are made with.
    /// </summary>
    public abstract class AppBaseClient
    {
        /// <summary>
        /// The id the web service takes for the signed-in user, site or client.
        /// </summary>
        protected string Self => "self";

        protected readonly IVeltelioHttpClient _httpClient;

        protected readonly string _apiBaseUrl;

        protected AppBaseClient(IVeltelioHttpClient httpClient, string apiBaseUrl)
        {
            _httpClient = httpClient;
            _apiBaseUrl = apiBaseUrl;
        }
    }
}
