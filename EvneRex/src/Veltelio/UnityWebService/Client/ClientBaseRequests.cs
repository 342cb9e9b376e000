/*
 * Sends the JSON requests of the resource clients and turns their responses into typed results,
 * raw text, streams or exceptions. Url assembles the address from BaseUrl and query pairs.
 * SendAsync and GetFileAsync both go through SendRawAsync, which serializes the body, sends it on
 * the shared http client and throws ApiException on any non-success status. SendAsync buffers and
 * disposes the response itself, while GetFileAsync leaves it open and hands its ownership to a
 * FileResponse. Headers merges response and content headers for both results and errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Veltelio.UnityWebService.Client
{
    /// <summary>
    /// The part of the generated clients' base that sends their requests: each client is made with
    /// the API base URL and the http client that carries the credentials.
    /// </summary>
    public partial class ClientBase
    {
        /// <summary>
        /// Every request of this instance goes through this client; it is assigned once, in the
        /// constructor.
        /// </summary>
        private readonly IVeltelioHttpClient _httpClient;

        protected ClientBase(string baseUrl, IVeltelioHttpClient httpClient)
        {
            BaseUrl = baseUrl;
            _httpClient = httpClient;
        }

        /// <summary>
        /// Read on each Url call, so a change applies to later requests. Trailing slashes are
        /// trimmed there, so "api" and "api/" give the same prefix.
        /// </summary>
        public string BaseUrl { get; set; }

        /// <summary>
        /// Builds "base/path?name=value&amp;..." leaving out null values; lists are sent comma separated.
        /// </summary>
        protected string Url(string path, params (string Name, object Value)[] query)
        {
            // For BaseUrl "api/", path "users/u1" and pairs (include, "a b"), (siteId, null),
            // (flag, true), the result is api/users/u1?include=a%20b&flag=true. The first kept
            // pair gets '?' and later ones get '&'.
            var url = new StringBuilder(BaseUrl.TrimEnd('/')).Append('/').Append(path);
            var separator = '?';
            foreach (var (name, value) in query.Where(q => q.Value != null))
            {
                // Any enumerable other than a string becomes one value of comma-joined element
                // texts, and an empty one gives "name=". Booleans are written lower-case, and
                // everything else uses the invariant culture.
                var text = value is System.Collections.IEnumerable list && !(value is string)
                    ? string.Join(",", list.Cast<object>())
                    : value is bool b ? (b ? "true" : "false") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                url.Append(separator).Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(text));
                separator = '&';
            }
            return url.ToString();
        }

        protected async Task<T> SendAsync<T>(HttpMethod method, string url, object body, CancellationToken cancellationToken)
        {
            using (var response = await SendRawAsync(method, url, body, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // An empty body, or object as T, gives default(T); this is how the non-generic
                // overload skips parsing.
                if (string.IsNullOrEmpty(text) || typeof(T) == typeof(object))
                    return default(T);
                // With string as T, the body is returned unparsed.
                if (typeof(T) == typeof(string))
                    return (T)(object)text;
                try
                {
                    return JsonConvert.DeserializeObject<T>(text);
                }
                catch (JsonException exception)
                {
                    // A body that is not valid JSON for T is reported with the status, text and
                    // headers of an otherwise successful response.
                    throw new ApiException("Could not deserialize the response body.", (int)response.StatusCode, text, Headers(response), exception);
                }
            }
        }

        protected Task SendAsync(HttpMethod method, string url, object body, CancellationToken cancellationToken)
        {
            return SendAsync<object>(method, url, body, cancellationToken);
        }

        protected async Task<FileResponse> GetFileAsync(string url, CancellationToken cancellationToken)
        {
            // ResponseHeadersRead returns once the headers arrive, so the content is streamed
            // rather than buffered. The response is not disposed here because the stream depends
            // on it.
            var response = await SendRawAsync(HttpMethod.Get, url, null, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            return new FileResponse((int)response.StatusCode, Headers(response), stream, null, response);
        }

        private async Task<HttpResponseMessage> SendRawAsync(HttpMethod method, string url, object body, HttpCompletionOption completion, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, url);
            // A null body sends no content. Any other object, an empty anonymous one included, is
            // sent as JSON.
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await _httpClient.SendAsync(request, completion, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                // Text, status and headers are captured before the response is disposed, so the
                // exception still carries them.
                var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var status = (int)response.StatusCode;
                var headers = Headers(response);
                response.Dispose();
                throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, text, headers, null);
            }
            return response;
        }

        private static IReadOnlyDictionary<string, IEnumerable<string>> Headers(HttpResponseMessage response)
        {
            // Content headers are copied over the response headers, so when both use the same name
            // the content value wins.
            var headers = response.Headers.ToDictionary(h => h.Key, h => h.Value);
            if (response.Content != null)
                foreach (var item in response.Content.Headers)
                    headers[item.Key] = item.Value;
            return headers;
        }
    }

    public class ApiException : Exception
    {
        /// <summary>
        /// The message embeds the status and the body text, so logging the exception shows both.
        /// </summary>
        public ApiException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers, Exception innerException = null)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + response, innerException)
        {
            StatusCode = statusCode;
            Response = response;
            Headers = headers;
        }

        public int StatusCode { get; private set; }

        public string Response { get; private set; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; private set; }
    }

    public class FileResponse : IDisposable
    {
        private IDisposable _client;
        private IDisposable _response;

        public FileResponse(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers, Stream stream, IDisposable client, IDisposable response)
        {
            StatusCode = statusCode;
            Headers = headers;
            Stream = stream;
            _client = client;
            _response = response;
        }

        public int StatusCode { get; private set; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; private set; }

        public Stream Stream { get; private set; }

        /// <summary>
        /// Disposes the stream, then the response, then the client; each of them may be null.
        /// </summary>
        public void Dispose()
        {
            Stream?.Dispose();
            _response?.Dispose();
            _client?.Dispose();
        }
    }
}
