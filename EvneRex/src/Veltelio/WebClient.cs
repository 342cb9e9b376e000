/*
 * Wraps the web service's REST calls behind one object. Every client built for the api/v1 base
 * address shares one inner sender, which puts the current authorization header and a cancellation
 * token on each request. Most public methods go through CallAsync, which sets that header from the
 * given token, reports the outcome to the optional callback, logs failures and raises InvalidToken
 * on a 401 before rethrowing. Some methods also shape the reply: they filter projects, sort
 * events, or store devices, serializations and the licence time on a Project. CancelRequests swaps
 * the shared cancellation source, so calls under way stop and later ones still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// The web service client of the app: one http client for https://{host}/api/v1/ and the
    /// application clients over it; each call is made with the token it is given.
    /// </summary>
    public partial class WebClient : IDisposable, IAuthenticationProvider
    {
        /// <summary>
        /// Compared by IsHostChanged; the clients see the host only through the base address built
        /// in the constructor.
        /// </summary>
        private readonly string _hostAddress;
        /// <summary>
        /// When true, GetProjectsAsync drops projects whose Controller is null.
        /// </summary>
        private readonly bool _onlyInitializedProjects;
        /// <summary>
        /// Optional: every use is null-conditional, so null means failures are not logged.
        /// </summary>
        private readonly IConnectionStateRepository _logger;
        /// <summary>
        /// Optional sink for operation ids and outcomes; every use is null-conditional.
        /// </summary>
        private readonly IWebClientCallback _callback;
        /// <summary>
        /// The one sender behind all ten clients; on each request it reads _authorization and
        /// _cancellation from this object.
        /// </summary>
        private readonly VeltelioHttpClient _httpClient;
        /// <summary>
        /// CancelRequests replaces it, never resets it; each request links its own token with
        /// whichever source is current when it is sent.
        /// </summary>
        private CancellationTokenSource _cancellation = new CancellationTokenSource();
        /// <summary>
        /// The header for the call in progress. CallAsync writes it, AppTokensClient may write it
        /// through the setter given in the constructor, and the inner sender copies it onto every
        /// request. One field serves every call, so the last value written is the one sent.
        /// </summary>
        private AuthenticationHeaderValue _authorization;

        /// <summary>Raised when the web service refuses the token (401).</summary>
        public event Action InvalidToken;

        /// <summary>
        /// certificates is only stored on Certificates here; callback and logger may be null.
        /// </summary>
        public WebClient(string hostAddress, IWebClientCallback callback = null, bool onlyInitializedProjects = false,
            List<X509Certificate2> certificates = null, IConnectionStateRepository logger = null)
        {
            _hostAddress = hostAddress;
            _onlyInitializedProjects = onlyInitializedProjects;
            _logger = logger;
            _callback = callback;
            Certificates = certificates;
            _httpClient = new VeltelioHttpClient(this);
            var apiBaseUrl = "https://" + hostAddress + "/api/v1/";
            // Only this client gets a way to set _authorization; the four App clients get the
            // callback and the other six do not.
            AppTokensClient = new AppTokensClient(_httpClient, apiBaseUrl, callback, value => _authorization = value);
            AppUsersClient = new AppUsersClient(_httpClient, apiBaseUrl, callback);
            AppProjectsClient = new AppProjectsClient(_httpClient, apiBaseUrl, callback);
            AppZonesClient = new AppZonesClient(_httpClient, apiBaseUrl, callback);
            ProjectsClient = new ProjectsClient(apiBaseUrl, _httpClient);
            ZonesClient = new ZonesClient(apiBaseUrl, _httpClient);
            ClientsClient = new ClientsClient(apiBaseUrl, _httpClient);
            ControllersClient = new ControllersClient(apiBaseUrl, _httpClient);
            UsersClient = new UsersClient(apiBaseUrl, _httpClient);
            ServerClient = new ServerClient(apiBaseUrl, _httpClient);
        }

        /// <summary>The certificate authorities the login screen gives for the vendor's hosts.</summary>
        public List<X509Certificate2> Certificates { get; }

        public AppTokensClient AppTokensClient { get; }
        public AppUsersClient AppUsersClient { get; }
        public AppProjectsClient AppProjectsClient { get; }
        public AppZonesClient AppZonesClient { get; }
        private ProjectsClient ProjectsClient { get; }
        private ZonesClient ZonesClient { get; }
        private ClientsClient ClientsClient { get; }
        private ControllersClient ControllersClient { get; }
        private UsersClient UsersClient { get; }
        private ServerClient ServerClient { get; }

        /// <summary>
        /// The scheme is "Token" with the Base64 of the UTF-8 text "id:secret"; a new header value
        /// is made on each call.
        /// </summary>
        public static AuthenticationHeaderValue TokenAuthorization(Token token) =>
            new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(token.Id + ":" + token.Secret)));

        /// <summary>
        /// Null until CallAsync or AppTokensClient sets it.
        /// </summary>
        public AuthenticationHeaderValue GetAuthenticationHeaderValue() => _authorization;

        /// <summary>
        /// The comparison ignores letter case, so hosts that differ only in case count as the same
        /// host.
        /// </summary>
        public bool IsHostChanged(string hostAddress) => !string.Equals(_hostAddress, hostAddress, StringComparison.OrdinalIgnoreCase);

        /// <summary>Cancels the requests under way; later requests run again.</summary>
        public void CancelRequests()
        {
            // The swap is atomic: a request sent afterwards links to the new source, which is not
            // cancelled, while requests already linked to the old one are cancelled. The old
            // source is then disposed.
            var old = Interlocked.Exchange(ref _cancellation, new CancellationTokenSource());
            old.Cancel();
            old.Dispose();
        }

        public void Dispose()
        {
            // Disposes without cancelling first.
            _cancellation.Dispose();
            _httpClient.Dispose();
        }

        /// <summary>
        /// Makes the call with the token's credentials and reports its end (or failure) to the
        /// callback under one operation id; a refused token (401) raises InvalidToken.
        /// </summary>
        private async Task<T> CallAsync<T>(Token token, string name, Func<Task<T>> call)
        {
            // Set before the call starts, because the inner sender reads it when the request goes
            // out.
            _authorization = TokenAuthorization(token);
            // Null when there is no callback; the same id goes to the success report or to the
            // error report.
            var operationId = _callback?.NewOperationId();
            try
            {
                // Any exception, cancellation included, reaches the catch below.
                var result = await call().ConfigureAwait(false);
                _callback?.CompletionHandling(operationId, name);
                return result;
            }
            catch (Exception exception)
            {
                _callback?.CompletionErrorHandling(operationId, exception);
                var apiException = exception as ApiException;
                // Logs the status code for an ApiException and the message otherwise; for example,
                // a refused token logs "WebClient GetProjectsAsync: 401".
                _logger?.AddMessage("WebClient " + name + ": " + (apiException?.StatusCode.ToString() ?? exception.Message), DebugOptions.Api);
                // Raised before the rethrow, so InvalidToken handlers run before the caller sees
                // the exception.
                if (apiException?.StatusCode == 401)
                    InvalidToken?.Invoke();
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Runs a call with no result through the generic overload with a dummy true result, so
        /// both kinds get the same reporting.
        /// </summary>
        private Task CallAsync(Token token, string name, Func<Task> call) =>
            CallAsync(token, name, async () => { await call().ConfigureAwait(false); return true; });

        public async Task<IEnumerable<Project>> GetProjectsAsync(Token token, string siteId, bool installerProjectsOnly = false, bool ownedProjectsOnly = false)
        {
            // Filtering is done here, after the reply: a project with a null Permissions list
            // fails the ownedProjectsOnly test. With both flags set, only projects that have a
            // controller and hold Administrate remain.
            var projects = await CallAsync(token, nameof(GetProjectsAsync), () => AppUsersClient.GetProjectsAsync(siteId, installerProjectsOnly)).ConfigureAwait(false);
            // Properly initialized projects have a controller; owned ones may be administrated.
            return projects
                .Where(p => !_onlyInitializedProjects || p.Controller != null)
                .Where(p => !ownedProjectsOnly || p.Permissions?.Contains(UserProjectPermission.Administrate) == true)
                .ToList();
        }

        /// <summary>The residences of the user: zone id to (project id, name).</summary>
        public async Task<Dictionary<Guid, Tuple<Guid, string>>> GetResidenciesAsync(Token token)
        {
            // Uses only this object's cancellation; the caller cannot pass a token.
            var residences = await CallAsync(token, nameof(GetResidenciesAsync), () => UsersClient.GetUserResidencesAsync("self", _cancellation.Token)).ConfigureAwait(false);
            // A null reply gives an empty dictionary; two residences with the same ZoneId make
            // ToDictionary throw.
            return (residences ?? new List<UserResidence>()).ToDictionary(r => r.ZoneId, r => Tuple.Create(r.ProjectId, r.Name));
        }

        public Task<GetProjectDetailsResponse> GetProjectDetailsAsync(Token token, Project project) =>
            CallAsync(token, nameof(GetProjectDetailsAsync), () => AppProjectsClient.GetProjectDetailsAsync(token, project));

        /// <summary>Reloads the project's details when it changed since it was loaded.</summary>
        public async Task UpdateProjectDetailsAsync(Token token, Project project, CancellationToken cancellationToken)
        {
            // This request is only used to read the last-modified time; the full reload goes
            // through GetProjectDetailsAsync.
            var details = await CallAsync(token, nameof(UpdateProjectDetailsAsync), () => ProjectsClient.GetProjectDetailsAsync(project.Id, null, cancellationToken)).ConfigureAwait(false);
            if (details.LastModifiedTimeUtc != project.ProjectModifiedTimestamp)
            {
                await GetProjectDetailsAsync(token, project).ConfigureAwait(false);
                // Stored only after the reload has finished, so a failed reload leaves the old
                // time and the next call tries again.
                project.ProjectModifiedTimestamp = details.LastModifiedTimeUtc;
            }
        }

        /// <summary>Keeps on the project the serializations it was built from.</summary>
        public static void GetProjectDetailsJson(Project project, Token token, string zonesSerialization, string functionsSerialization, string devicesSerialization)
        {
            // Nothing is parsed or checked here.
            project.ZonesSerialization = zonesSerialization;
            project.FunctionsSerialization = functionsSerialization;
            project.DevicesSerialization = devicesSerialization;
        }

        /// <summary>
        /// A zone that the app adds to every project (e.g. "favorite"), under the project's zone;
        /// its id is made from its name, so it is the same on every load.
        /// </summary>
        public static ProjectZone AddReservedZones(string name, Guid? parentZoneId)
        {
            // The same name always gives the same MD5-derived id, so anything saved under that id
            // matches again after a reload.
            return new ProjectZone
            {
                ZoneId = NameGuid("reserved-zone:" + name),
                ParentZoneId = parentZoneId,
                Name = name,
                Type = UnityWebService.Client.ZoneType.SubZone,
                DisplaySortOrder = int.MinValue
            };
        }

        public async Task GetDevicesAsync(Token token, Project project)
        {
            // The reply's Devices go to Project.InitializeDevices first; the whole reply is then
            // saved as JSON on the project.
            var devices = await CallAsync(token, nameof(GetDevicesAsync), () => ProjectsClient.GetDevicesAsync(project.Id, "camerastreams", _cancellation.Token)).ConfigureAwait(false);
            Project.InitializeDevices(project, devices.Devices, token);
            project.DevicesSerialization = devices.ToJson();
        }

        public async Task<List<Event>> GetProjectEventsAsync(Token token, Project project, CancellationToken cancellationToken)
        {
            // Takes the caller's token; the inner sender still links it with this object's current
            // source.
            var events = await CallAsync(token, nameof(GetProjectEventsAsync), () => ProjectsClient.GetProjectEventsAsync(project.Id, cancellationToken)).ConfigureAwait(false);
            // A null reply becomes an empty list; events are sorted newest first by Timestamp.
            return (events ?? new List<Event>()).OrderByDescending(e => e.Timestamp).ToList();
        }

        public Task<ProjectModelDto> GetProjectSetupAsync(Token token, Project project) =>
            CallAsync(token, nameof(GetProjectSetupAsync), () => ProjectsClient.GetProjectSetupAsync(project.Id, _cancellation.Token));

        public Task UpdateProjectSetupAsync(Token token, Guid projectId, ProjectModelDto setup, bool notify) =>
            CallAsync(token, nameof(UpdateProjectSetupAsync), () => ProjectsClient.UpdateProjectSetupAsync(projectId, setup, notify, _cancellation.Token));

        public Task<GetControllerFirmwareResponse> GetFirmwareAsync(Token token, string controllerIdentifier) =>
            CallAsync(token, nameof(GetFirmwareAsync), () => ControllersClient.GetFirmwareAsync(controllerIdentifier, _cancellation.Token));

        public Task<GetControllerDetailsResponse> GetControllerDetailsAsync(Token token, string controllerIdentifier) =>
            CallAsync(token, nameof(GetControllerDetailsAsync), () => ControllersClient.GetControllerDetailsAsync(controllerIdentifier, _cancellation.Token));

        public Task StartFirmwareUpdateAsync(Token token, string controllerIdentifier) =>
            CallAsync(token, nameof(StartFirmwareUpdateAsync), () => ControllersClient.StartFirmwareUpdateAsync(controllerIdentifier, _cancellation.Token));

        public Task RebuildProjectAsync(Token token, Guid projectId) =>
            CallAsync(token, nameof(RebuildProjectAsync), () => ProjectsClient.RebuildAsync(projectId, _cancellation.Token));

        public Task<Dictionary<string, string>> GetUserDetailsAsync(Token token) =>
            CallAsync(token, nameof(GetUserDetailsAsync), () => AppUsersClient.GetUserDetailsAsync());

        public Task UpdatePasswordAsync(string oldPassword, string newPassword, Token token) =>
            CallAsync(token, nameof(UpdatePasswordAsync), () => UsersClient.UpdatePasswordAsync("self", new { CurrentPassword = oldPassword, NewPassword = newPassword }, _cancellation.Token));

        public Task UpdateNameAsync(string name, Token token) =>
            CallAsync(token, nameof(UpdateNameAsync), () => UsersClient.UpdateUserAsync("self", new { Name = name }, _cancellation.Token));

        public Task UpdateEmailAsync(string email, Token token) =>
            CallAsync(token, nameof(UpdateEmailAsync), () => UsersClient.UpdateUserAsync("self", new { EmailAddress = email }, _cancellation.Token));

        public Task UpdatePhoneNumberAsync(string phoneNumber, Token token, string code = null) =>
            CallAsync(token, nameof(UpdatePhoneNumberAsync), () => UsersClient.UpdateUserAsync("self", new { PhoneNumber = phoneNumber, VerificationCode = code }, _cancellation.Token));

        public Task UpdateBillingAddressAsync(string addressLine1, string addressLine2, string postalCode, string postalArea, string country, Token token) =>
            CallAsync(token, nameof(UpdateBillingAddressAsync), () => UsersClient.UpdateUserAsync("self", new
            {
                BillingAddress = new BillingAddressDto { AddressLine1 = addressLine1, AddressLine2 = addressLine2, PostalCode = postalCode, PostalArea = postalArea, Country = country }
            }, _cancellation.Token));

        /// <summary>
        /// A null clientId is sent as "self"; the SIP methods below follow the same rule.
        /// </summary>
        public Task<ClientConfiguration> GetClientConfigurationAsync(Token token, string clientId) =>
            CallAsync(token, nameof(GetClientConfigurationAsync), () => ClientsClient.GetConfigurationAsync(clientId ?? "self", _cancellation.Token));

        /// <summary>Registers this client's SIP device and gives its credentials and server.</summary>
        public async Task<SipDevice> RegisterForSipAsync(Token token, string clientId)
        {
            var device = await CallAsync(token, nameof(RegisterForSipAsync), () => ClientsClient.RegisterSipDeviceAsync(clientId ?? "self", _cancellation.Token)).ConfigureAwait(false);
            // The reply's fields are copied in order; a null reply throws here.
            return new SipDevice(device.SipDeviceId, device.SipDevicePassword, device.SipServerHost, device.SipServerPort, device.Transport);
        }

        public Task UnregisterFromSipAsync(Token token, string clientId) =>
            CallAsync(token, nameof(UnregisterFromSipAsync), () => ClientsClient.DeleteSipDeviceAsync(clientId ?? "self", _cancellation.Token));

        /// <summary>
        /// The push token is sent as a one-entry array, with the channel given as its int value.
        /// </summary>
        public Task RegisterPushNotificationAsync(string pushToken, Token token, PushChannelType channel) =>
            CallAsync(token, nameof(RegisterPushNotificationAsync), () => ClientsClient.SetPushNotificationAsync("self", new[] { new { Type = (int)channel, Token = pushToken } }, _cancellation.Token));

        /// <summary>The local time the project's licence runs out, kept on its controller; null when it has none.</summary>
        public async Task<DateTime?> GetProjectLicenseExpireTimeAsync(Token token, Project project)
        {
            var license = await CallAsync(token, nameof(GetProjectLicenseExpireTimeAsync), () => ProjectsClient.GetLicenseAsync(project.Id, _cancellation.Token)).ConfigureAwait(false);
            // The time is stored only when the project has a controller but is returned either
            // way; a null licence gives null.
            if (project.Controller != null)
                project.Controller.LicenseExpireTimeLocal = license?.LicenseExpireTimeLocal;
            return license?.LicenseExpireTimeLocal;
        }

        public Task<List<SubscriptionProduct>> GetSubscriptionProductsAsync(Token token, Guid projectId) =>
            CallAsync(token, nameof(GetSubscriptionProductsAsync), () => ProjectsClient.GetSubscriptionProductsAsync(projectId, _cancellation.Token));

        public Task AddSubscriptionAsync(Token token, Guid projectId, string productId) =>
            CallAsync(token, nameof(AddSubscriptionAsync), () => ProjectsClient.AddSubscriptionAsync(projectId, productId, _cancellation.Token));

        public Task StartTrialSubscriptionAsync(Token token, Guid projectId) =>
            CallAsync(token, nameof(StartTrialSubscriptionAsync), () => ProjectsClient.StartTrialSubscriptionAsync(projectId, _cancellation.Token));

        /// <summary>
        /// The reply type is passed as the type argument of the generic invitation getter.
        /// </summary>
        public async Task<List<GetProjectInvitationItem>> GetUserInvitationsAsync(Token token, Project project) =>
            await CallAsync(token, nameof(GetUserInvitationsAsync), () => ProjectsClient.GetInvitationsAsync<List<GetProjectInvitationItem>>(project.Id, _cancellation.Token)).ConfigureAwait(false);

        public async Task<List<GetResidenceInvitationItem>> GetUserInvitationsZonesAsync(Token token, Guid zoneId) =>
            await CallAsync(token, nameof(GetUserInvitationsZonesAsync), () => ZonesClient.GetInvitationsAsync<List<GetResidenceInvitationItem>>(zoneId, _cancellation.Token)).ConfigureAwait(false);

        public Task CreateUserInvitationAsync(Token token, Guid projectId, CreateProjectInvitationRequest request) =>
            CallAsync(token, nameof(CreateUserInvitationAsync), () => ProjectsClient.CreateInvitationAsync(projectId, request, _cancellation.Token));

        public Task CreateUserInvitationZonesAsync(Token token, Guid zoneId, CreateResidenceInvitationRequest request) =>
            CallAsync(token, nameof(CreateUserInvitationZonesAsync), () => ZonesClient.CreateInvitationAsync(zoneId, request, _cancellation.Token));

        public Task DeleteUserInvitationAsync(Token token, Guid projectId, long invitationId) =>
            CallAsync(token, nameof(DeleteUserInvitationAsync), () => ProjectsClient.DeleteInvitationAsync(projectId, invitationId, _cancellation.Token));

        public Task DeleteUserInvitationZonesAsync(Token token, Guid zoneId, long invitationId) =>
            CallAsync(token, nameof(DeleteUserInvitationZonesAsync), () => ZonesClient.DeleteInvitationAsync(zoneId, invitationId, _cancellation.Token));

        public Task<ICollection<GetZoneResidentItem>> GetZoneResidentsAsync(Token token, Guid zoneId) =>
            CallAsync(token, nameof(GetZoneResidentsAsync), () => ZonesClient.GetResidentsAsync(zoneId, _cancellation.Token));

        public Task<List<ProjectUserAccessItem>> GetProjectUsersAsync(Token token, Guid projectId) =>
            CallAsync(token, nameof(GetProjectUsersAsync), () => ProjectsClient.GetUsersAsync(projectId, _cancellation.Token));

        public Task UpdateProjectPreferencesAsync(Token token, Guid projectId, bool loggingEnabled, bool adaptiveHeatingEnabled) =>
            CallAsync(token, nameof(UpdateProjectPreferencesAsync), () => ProjectsClient.UpdateProjectPreferencesAsync(projectId,
                new ProjectPreferences { LoggingEnabled = loggingEnabled, AdaptiveHeatingEnabled = adaptiveHeatingEnabled }, _cancellation.Token));

        public Task DeleteResidentUserAsync(Token token, Guid zoneId, Guid userId) =>
            CallAsync(token, nameof(DeleteResidentUserAsync), () => ZonesClient.DeleteResidentAsync(zoneId, userId, _cancellation.Token));

        public Task UpdateUserProjectRolesAsync(Token token, Guid projectId, Guid userId, UpdateUserProjectRolesRequest request) =>
            CallAsync(token, nameof(UpdateUserProjectRolesAsync), () => ProjectsClient.UpdateUserRolesAsync(projectId, userId, request, _cancellation.Token));

        /// <summary>A metrics request of the charts and its answer.</summary>
        public class GetMetricsValuesRequest
        {
            public Guid ProjectId { get; set; }
            public List<Guid> MetricIds { get; set; }
            public DateTime From { get; set; }
            public DateTime To { get; set; }
            public ProjectMetricTimeResolution TimeResolution { get; set; }
        }

        public enum RequestStatus
        {
            Pending,
            Success,
            Failed
        }

        public Task<List<ProjectMetricItem>> GetProjectMetricsAsync(Token token, Guid projectId) =>
            CallAsync(token, nameof(GetProjectMetricsAsync), () => ProjectsClient.GetMetricsAsync(projectId, _cancellation.Token));

        /// <summary>
        /// MetricIds, From, To and TimeResolution are passed as given; nothing here checks that
        /// From comes before To.
        /// </summary>
        public Task<List<ProjectMetricValueSet>> GetMetricsValuesAsync(Token token, GetMetricsValuesRequest request) =>
            CallAsync(token, nameof(GetMetricsValuesAsync), () => ProjectsClient.GetMetricValuesAsync(request.ProjectId, request.MetricIds, request.From, request.To, request.TimeResolution, _cancellation.Token));

        /// <summary>A document of the service (e.g. "PrivacyPolicy") as HTML; url names the page it stands for.</summary>
        public Task<string> DocumentationAsync(string name, string url) =>
            ServerClient.GetDocumentationAsync(name, _cancellation.Token);

        /// <summary>The radio channels whose name has the search text (all when null), from the service's OPML directory.</summary>
        public async Task<List<RadioChannel>> GetChannelsAsync(string search)
        {
            // Not sent through CallAsync, so there is no callback report and no InvalidToken, and
            // the request carries whatever authorization header was set last.
            var xml = await ServerClient.GetRadioChannelsAsync(search, _cancellation.Token).ConfigureAwait(false);
            // A missing body gives an empty list, and malformed XML throws from Deserialize.
            // Channels are numbered from 1 in document order, so the third outline gets ChannelNo
            // 3. Each Id comes from NameGuid of "radio:" plus guide_id, so a station keeps its id
            // across searches.
            var outlines = ((opml)new XmlSerializer(typeof(opml)).Deserialize(new System.IO.StringReader(xml))).body ?? new opmlBodyOutline[0];
            return outlines.Select((o, i) => new RadioChannel
            {
                Id = NameGuid("radio:" + o.guide_id),
                Name = o.text,
                FullName = o.text,
                Image = o.image,
                FullImageUrl = o.image,
                Url = o.guide_id,
                ChannelNo = i + 1
            }).ToList();
        }

        /// <summary>Asks the SIP server to open the door of the calling device; gives the answer's status.</summary>
        public async Task<HttpStatusCode> OpenDoorAsync(string sipServerHost, string deviceName, string deviceSecret)
        {
            // Goes to the SIP server host, not the api host, and uses a new HttpClient, so neither
            // the token header nor the shared sender is involved.
            using (var request = new HttpRequestMessage(HttpMethod.Post, "https://" + sipServerHost + "/api/v1/devices/" + deviceName + "/opendoor"))
            {
                // Basic authorization with the Base64 of "deviceName:deviceSecret".
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(deviceName + ":" + deviceSecret)));
                // A status that is not a success is returned, not thrown; a network failure or a
                // cancellation throws.
                using (var client = new HttpClient())
                using (var response = await client.SendAsync(request, _cancellation.Token).ConfigureAwait(false))
                    return response.StatusCode;
            }
        }

        /// <summary>
        /// MD5 yields 16 bytes, the length the Guid constructor needs, so one name always maps to
        /// the same Guid.
        /// </summary>
        private static Guid NameGuid(string name)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
        }

        /// <summary>
        /// Sends the requests of the API clients with the credentials of the current call and the
        /// WebClient's cancellation.
        /// </summary>
        private class VeltelioHttpClient : IVeltelioHttpClient
        {
            /// <summary>
            /// One HttpClient serves every request of all the API clients.
            /// </summary>
            private readonly HttpClient _client = new HttpClient();
            private readonly WebClient _owner;

            public VeltelioHttpClient(WebClient owner)
            {
                _owner = owner;
            }

            public HttpRequestHeaders DefaultRequestHeaders => _client.DefaultRequestHeaders;

            public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
            {
                // Overwrites any header the API client set with the owner's current value, which
                // may be null.
                request.Headers.Authorization = _owner.GetAuthenticationHeaderValue();
                // The request stops when either the caller's token or the owner's current source
                // is cancelled; the linked source is disposed once the send completes.
                using (var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _owner._cancellation.Token))
                    return await _client.SendAsync(request, completionOption, linked.Token).ConfigureAwait(false);
            }

            /// <summary>
            /// Called from WebClient.Dispose.
            /// </summary>
            public void Dispose() => _client.Dispose();
        }
    }
}
