/*
 * Gets and deletes web service tokens through TokensClient. Before each request it sets the
 * Authorization header through the callback passed in: GetToken sends Basic credentials along with
 * device details and wraps the returned id and secret in a Token, and DeleteTokenAsync deletes a
 * token using that token's own authorization. Each call sets the header just before it creates its
 * TokensClient.
 */
using System;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Environment = System.Environment;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// An application client for the tokens API: signs in with the user's name and password
    /// (Basic) and gives the Token that later calls use; deletes the token on logout.
    /// </summary>
    public class AppTokensClient : AppBaseClient
    {
        private readonly IWebClientCallback _webClient;

        /// <summary>
        /// Called before each request with the header that request needs; the caller that supplies
        /// it decides where the header goes.
        /// </summary>
        private readonly Action<AuthenticationHeaderValue> _setAuthorization;

        public AppTokensClient(IVeltelioHttpClient httpClient, string apiBaseUrl, IWebClientCallback webClient, Action<AuthenticationHeaderValue> setAuthorization) :
            base(httpClient, apiBaseUrl)
        {
            _webClient = webClient;
            _setAuthorization = setAuthorization;
        }

        /// <summary>
        /// Signs in as "[site/][impersonated|]username:password"; wrong credentials throw
        /// ApiException with status 401.
        /// </summary>
        public async Task<Token> GetToken(string hostname, string username, string password, string siteName, string clientVersion,
            string impersonatedUsername, string deviceId, string deviceName, string deviceType, string clientType,
            string clientStoreApplicationId, string osVersion, CancellationToken cancellationToken = default)
        {
            // For example, site "home", impersonated "bob", user "admin" and password "pw" give
            // "home/bob|admin:pw", which is UTF-8 encoded and then Base64 encoded. A blank or
            // whitespace site name is left out, but an empty impersonated name still adds "|"
            // because only null is checked.
            _setAuthorization(new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(
                (!string.IsNullOrWhiteSpace(siteName) ? siteName + "/" : string.Empty) +
                (impersonatedUsername != null ? impersonatedUsername + "|" : string.Empty) +
                username + ":" + password))));
            // Null device fields fall back to the machine name, DeviceInfo.Id and the Android
            // release version, and the platform is always sent as "Android".
            var response = await new TokensClient(_apiBaseUrl, _httpClient).CreateTokenAsync(new TokenRequest
            {
                ClientStoreApplicationId = clientStoreApplicationId,
                DeviceName = deviceName ?? Environment.MachineName,
                DeviceId = deviceId ?? DeviceInfo.Id,
                DeviceType = deviceType,
                OsVersion = osVersion ?? Build.VERSION.Release,
                Platform = "Android",
                ClientType = clientType,
                ClientVersion = clientVersion
            }, cancellationToken).ConfigureAwait(false);
            // The token is labelled with the impersonated username when one was given, otherwise
            // with the name used to sign in.
            return new Token(hostname, impersonatedUsername ?? username, response.TokenId, response.TokenSecret,
                siteName, clientType);
        }

        public async Task DeleteTokenAsync(Token token, CancellationToken cancellationToken = default)
        {
            // Switches from Basic to the authorization of the token being deleted, so the delete
            // request is made with that token.
            _setAuthorization(WebClient.TokenAuthorization(token));
            await new TokensClient(_apiBaseUrl, _httpClient).DeleteTokenAsync(token.Id, cancellationToken).ConfigureAwait(false);
        }
    }
}
