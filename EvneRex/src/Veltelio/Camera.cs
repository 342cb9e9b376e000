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
    /// The time of a camera's last snapshot (its value); its action has the controller take one.
    /// </summary>
    public class CameraTimestamp : ControllerObject
    {
        public CameraTimestamp(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction SnapShotAction { get; set; }
    }

    /// <summary>
    /// A camera of a zone (a device of the project, with its streams). A camera whose snapshots the
    /// controller takes has MakeTimeStampAction.
    /// </summary>
    public class Camera
    {
        static readonly HttpClient _http = new HttpClient();

        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<string> VideoStreams { get; set; } = new List<string>();
        public List<string> ImageStreams { get; set; } = new List<string>();
        public CameraTimestamp MakeTimeStampAction { get; set; }

        public bool IsSnapShotAvailable => MakeTimeStampAction != null;

        /// <summary>Has the controller take a snapshot; its time comes back in MakeTimeStampAction.</summary>
        public Task MakeSnapShot() => MakeTimeStampAction?.SnapShotAction?.InvokeAsync() ?? Task.CompletedTask;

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
