using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// A camera of a zone (a device of the project, with its streams). A camera whose snapshots the
    /// controller takes has MakeSnapShot and MakeTimeStampAction, whose value is the time of the
    /// last snapshot.
    /// </summary>
    public class Camera
    {
        static readonly HttpClient _http = new HttpClient();

        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<string> VideoStreams { get; set; } = new List<string>();
        public List<string> ImageStreams { get; set; } = new List<string>();
        public ControllerAction MakeSnapShot { get; set; }
        public ControllerObject MakeTimeStampAction { get; set; }

        public bool IsSnapShotAvailable => MakeTimeStampAction != null;

        public string Timestamp => MakeTimeStampAction?.Values?.FirstOrDefault()?.ToString();

        /// <summary>
        /// The picture of the first image stream; 204 No Content when the camera has none.
        /// </summary>
        public async Task<HttpResponseMessage> GetLatestPublicImageAsync(CancellationToken cancellationToken)
        {
            var url = ImageStreams?.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
            if (url == null)
                return new HttpResponseMessage(HttpStatusCode.NoContent);
            return await _http.GetAsync(url, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The latest picture the web service keeps of the camera: GET devices/{id}/images/latest.
        /// </summary>
        public async Task<HttpResponseMessage> GetLatestImageAsync(Token token, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, $"https://{token.Hostname}/api/v1/devices/{Id}/images/latest");
            request.Headers.Authorization = new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(token.Id + ":" + token.Secret)));
            return await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
