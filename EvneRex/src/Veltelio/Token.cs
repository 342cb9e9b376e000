using Android.OS;
using Environment = System.Environment;
using JsonSubTypes;
using Newtonsoft.Json;
using Veltelio.UnityWebService.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static Veltelio.Project;

namespace Veltelio
{
    /// <summary>
    /// The instance methods build their target from Hostname, and the header-based ones also from
    /// Id and Secret, so a Token made with the parameterless constructor needs those properties set
    /// before any call.
    /// </summary>
    public class Token
    {
        /// <summary>
        /// Only the Name field of the sites/self response is bound; Newtonsoft ignores JSON members
        /// with no matching property, so extra fields in the response do not break reading.
        /// </summary>
        private class ApiSiteDetails
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Holds the users/self response. GetUserAsync copies it into a User and never exposes it.
        /// </summary>
        private class ApiUser
        {
            public Guid UserId { get; set; }
            public string Name { get; set; }
            public string Username { get; set; }
            public string EmailAddress { get; set; }
        }

        /// <summary>
        /// Holds the users/self/sites/self response. If the body has no zones member, Zones stays
        /// null and GetUserSiteZonesAsync returns null rather than an empty sequence.
        /// </summary>
        private class ApiSiteZones
        {
            public IEnumerable<UserSiteZone> Zones { get; set; }
        }

        /// <summary>
        /// Holds the tokens response from CreateAsync. TokenId and TokenSecret become the Id and
        /// Secret of the new Token and feed every later "Token" Authorization header.
        /// </summary>
        private class ApiToken
        {
            public Guid TokenId { get; set; }
            public string TokenSecret { get; set; }
        }

        /// <summary>
        /// Holds the guiselection response, which GetGuiSelectionAsync turns into a GuiSelection of
        /// the same two ids.
        /// </summary>
        private class ApiGuiSelection
        {
            public Guid GuiId { get; set; }
            public Guid ProjectId { get; set; }
        }

        private class ApiProjects
        {
            public IEnumerable<ApiProject> Projects { get; set; }
        }

        /// <summary>
        /// Public project shape. In this class it is only read by GetProjectDetailsAsync, which
        /// keeps just its Zones collection.
        /// </summary>
        public class ApiProject
        {
            public Guid ProjectId { get; set; }
            public string Name { get; set; }
            public IEnumerable<ApiGui> Guis { get; set; }
            public IEnumerable<ApiController> Controllers { get; set; }
            public DateTime LastModifiedTimeUtc { get; set; }
            public Guid? ZoneId { get; set; }

            public string YrWeatherUrl { get; set; }
            public string YrWheatherUrl { get; set; }

            public IEnumerable<ApiZone> Zones { get; set; }

            public string SchemaVersion { get; set; }
            public int? CompatibilityLevel { get; set; }
            public string SiteName { get; set; }
        }

        public class ApiGui
        {
            public Guid GuiId { get; set; }
            public string Name { get; set; }
            public DateTime? UploadTimeLocal { get; set; }
            public int? Version { get; set; }
            public int? Height { get; set; }
            public int? Width { get; set; }
            /// <summary>
            /// GroupId is a plain int, so a missing or null JSON value reads as 0. The other
            /// numeric members here are nullable and read as null instead.
            /// </summary>
            public int GroupId { get; set; }
            public GuiType? Type { get; set; }
        }

        public class ApiController
        {
            public Guid ControllerId { get; set; }
            public string MacAddress { get; set; }
            public string SerialNumber { get; set; }
            public string TrafficServerHostAddress { get; set; }
            public string LocalIp { get; set; }
            public string PublicIp { get; set; }
            public DateTime? LicenseExpireTimeLocal { get; set; }
        }

        /// <summary>
        /// Internal user profile shape. BillingAddress is a nested object, so the JSON carries the
        /// address as a sub-object and not as flat fields.
        /// </summary>
        internal class ApiUserInfo
        {
            public Guid UserId { get; set; }
            public string Name { get; set; }
            public string UserName { get; set; }
            public string EmailAddress { get; set; }
            public string LanguageCode { get; set; }
            public ApiBillingAddress BillingAddress { get; set; }
            public string PhoneNumber { get; set; }
        }

        internal class ApiBillingAddress
        {
            public string AddressLine1 { get; set; }
            public string AddressLine2 { get; set; }
            public string PostalCode { get; set; }
            public string PostalArea { get; set; }
            public string Country { get; set; }
        }

        private class ApiSipDevice
        {
#pragma warning disable 0649 // Field is never assigned to, and will always have its default value null
            public string SipDeviceId { get; set; }
            public string SipDevicePassword { get; set; }
            public string SipServerHost { get; set; }
            public string SipServerPort { get; set; }
#pragma warning restore 0649 // Field is never assigned to, and will always have its default value
        }




        /// <summary>
        /// Leaves every property at its default: null strings and an all-zero Guid for Id. The
        /// setters must fill them before the instance calls are used.
        /// </summary>
        public Token() { }

        /// <summary>
        /// Stores the values as given, with no checks. CreateAsync uses this constructor with the
        /// token id and secret returned by the server.
        /// </summary>
        public Token(
            string hostname, 
            string username, 
            Guid id, 
            string secret,
            string site, 
            string clientType)
        {
            Hostname = hostname;
            Username = username;
            Id = id;
            Secret = secret;
            Site = site;
            ClientType = clientType;
        }

        /// <summary>
        /// Hands the password change to a WebClient built from Hostname, passing this Token for the
        /// credentials. Any failure reaches the caller unchanged. ChangePassword below does the
        /// same job with a direct PUT.
        /// </summary>
        public async Task ChangePasswordAsync(string oldPassword, string newPassword, HttpClient httpClient = null)
        {
            var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger); // Don't care about project state in this task
            try
            {
                await _webClient.UpdatePasswordAsync(oldPassword, newPassword, this);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string Hostname { get; set; }

        public string Username { get; set; }

        public Guid Id { get; set; }

        public string Secret { get; set; }

        public string Site { get; set; }

        public string ClientType { get; set; }

        /// <summary>
        /// Overload without a cancellation token; passes CancellationToken.None and the optional
        /// client on.
        /// </summary>
        public Task<string> GetSiteNameAsync(HttpClient httpClient = null)
        {
            return this.GetSiteNameAsync(CancellationToken.None, httpClient);
        }

        /// <summary>
        /// Sends GET sites/self with the token header and returns the Name field of the JSON body.
        /// </summary>
        public async Task<string> GetSiteNameAsync(CancellationToken cancellationToken, HttpClient httpClient)
        {
            // Ownership flag. Only a client created here is disposed in the finally block, so a
            // caller's client stays usable after the call and on failure.
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                // This replaces the Authorization header on the client itself, so a client passed
                // in by the caller keeps this token's header for later requests. For an Id of
                // 0f8fad5b-d9cb-469f-a165-70867728950e and secret "s", the text encoded is
                // "0f8fad5b-d9cb-469f-a165-70867728950e:s", because Guid's default string form has
                // hyphens.
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                var response = await httpClient.GetAsync("https://" + Hostname + "/api/v1/sites/self", cancellationToken).ConfigureAwait(false);
                // A non-2xx status raises HttpRequestException here, unlike the methods further
                // down, which throw HttpResponseException with the response.
                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<ApiSiteDetails>(await response.Content.ReadAsStringAsync().ConfigureAwait(false)).Name;
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Overload that passes CancellationToken.None.
        /// </summary>
        public Task<User> GetUserAsync(HttpClient httpClient = null)
        {
            return this.GetUserAsync(CancellationToken.None, httpClient);
        }

        /// <summary>
        /// Sends GET users/self and maps the body into a User.
        /// </summary>
        public async Task<User> GetUserAsync(CancellationToken cancellationToken, HttpClient httpClient)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                var response = await httpClient.GetAsync("https://" + Hostname + "/api/v1/users/self", cancellationToken).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                var user = JsonConvert.DeserializeObject<ApiUser>(
                    await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                // The User constructor takes Username before Name, the reverse of how ApiUser
                // lists them. Keep this argument order if either type changes.
                return new User(user.UserId, user.Username, user.Name, user.EmailAddress);
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Overload that passes CancellationToken.None.
        /// </summary>
        public Task<IEnumerable<UserSiteZone>> GetUserSiteZonesAsync(HttpClient httpClient = null)
        {
            return this.GetUserSiteZonesAsync(CancellationToken.None, httpClient);
        }

        /// <summary>
        /// Sends GET users/self/sites/self and returns the Zones sequence from the body as
        /// deserialized, without copying it.
        /// </summary>
        public async Task<IEnumerable<UserSiteZone>> GetUserSiteZonesAsync(CancellationToken cancellationToken, HttpClient httpClient)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                var response = await httpClient.GetAsync("https://" + Hostname + "/api/v1/users/self/sites/self", cancellationToken).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<ApiSiteZones>(
                    await response.Content.ReadAsStringAsync().ConfigureAwait(false)).Zones;
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Logs in with username and password, asks the server for a new token for this device, and
        /// returns a Token holding the issued id and secret. The token header is not used here,
        /// only Basic credentials.
        /// </summary>
        public static async Task<Token> CreateAsync(
            string hostname, 
            string username, 
            string password,
            string clientType,
            string clientVersion,
            CancellationToken cancellationToken,
            string siteName = null, 
            string impersonatedUsername = null, 
            HttpClient httpClient = null,
            string forcedDeviceId = null,
            string forcedVersionString = null,
            string clientStoreApplicationId = null,
            string forcedDeviceType = null,
            string forcedDeviceName = null
            )
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                // The Basic credential is site, then impersonated user, then user and password.
                // For site "home", impersonated "bob", user "admin" and password "pw", the text is
                // "home/bob|admin:pw". A whitespace-only site is left out, but an empty
                // impersonated name still adds a bare "|", since only null is tested.
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes(
                            (!string.IsNullOrWhiteSpace(siteName) ? siteName + "/" : string.Empty) +
                            (impersonatedUsername != null ? impersonatedUsername + "|" : string.Empty) +
                            username + ":" + password)));

                // An explicit forcedDeviceId takes precedence; otherwise the id comes from
                // DeviceInfo.Id.
                var deviceId = forcedDeviceId ?? DeviceInfo.Id; // DeviceInfo.Id
                // Takes the first environment variable that is set, COMPUTERNAME then HOSTNAME,
                // and only then Environment.MachineName. An empty but defined variable still wins,
                // because ?? tests only for null.
                var deviceName = Environment.GetEnvironmentVariable("COMPUTERNAME")
                            ?? Environment.GetEnvironmentVariable("HOSTNAME")
                            ?? Environment.MachineName;
                // deviceType is always sent as null from this method.
                string deviceType = null;
                // The Android OS release string from Build.VERSION.Release; platform is fixed to
                // "Android".
                var osVersion = Build.VERSION.Release;
                var platform = "Android";

                // The anonymous object is serialized with its member names as JSON keys
                // (clientStoreApplicationId, deviceName, deviceId and so on). Renaming a local
                // variable renames the key the server receives.
                var response = await httpClient.PostAsync("https://" + hostname + "/api/v1/tokens",
                    new StringContent(JsonConvert.SerializeObject(new
                    {
                        clientStoreApplicationId,
                        deviceName,
                        deviceId,
                        deviceType,
                        osVersion,
                        platform,
                        clientType,
                        clientVersion
                    }), Encoding.UTF8, "application/json"), cancellationToken);

                // Any non-2xx status throws HttpResponseException carrying the response, before
                // the body is read.
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpResponseException(response);
                }

                var apiToken = JsonConvert.DeserializeObject<ApiToken>(await response.Content.ReadAsStringAsync());

                // The stored Username is the impersonated name when one was given, so later calls
                // run as that user. The site name is kept as passed, including null or whitespace.
                return new Token(
                    hostname,
                    impersonatedUsername ?? username,
                    apiToken.TokenId,
                    apiToken.TokenSecret,
                    siteName,
                    clientType);
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Overload without cancellation or the forced device options. It passes
        /// CancellationToken.None and null for each forced and store value.
        /// </summary>
        public static Task<Token> CreateAsync(
            string hostname,
            string username,
            string password, 
            string clientType, 
            string clientVersion,
            string siteName = null,
            string impersonatedUsername = null, 
            HttpClient httpClient = null)
        {
            return CreateAsync(
                hostname, 
                username, 
                password, 
                clientType, 
                clientVersion,
                CancellationToken.None,
                siteName, 
                impersonatedUsername, 
                httpClient, 
                null, 
                null, 
                null, 
                null, 
                null);
        }


        /// <summary>
        /// Always uses its own client, with a BaseAddress so the request can use a relative path.
        /// It returns the current GUI selection, or null when the server has none.
        /// </summary>
        public async Task<GuiSelection> GetGuiSelectionAsync()
        {
            // The using block disposes the client after the body is read, on both the return path
            // and the throw path.
            using (var httpClient = new HttpClient { BaseAddress = new Uri("https://" + Hostname) })
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                var response = await httpClient.GetAsync("/api/v1/clients/self/guiselection");

                // 204 No Content counts as a success status, so it passes this check and is
                // handled just below.
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpResponseException(response);
                }

                // A 204 response has no body to deserialize, so it becomes null. Any other 2xx
                // status is parsed as ApiGuiSelection.
                if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    return null;
                }

                var guiSelection = JsonConvert.DeserializeObject<ApiGuiSelection>(await response.Content.ReadAsStringAsync());

                return new GuiSelection(guiSelection.GuiId, guiSelection.ProjectId);
            }
        }

        /// <summary>
        /// Deletes this token on the server through the WebClient's AppTokensClient. The using
        /// block disposes the WebClient once the delete completes or fails.
        /// </summary>
        public async Task RevokeAsync()
        {
            using (var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger))
            {
                await _webClient.AppTokensClient.DeleteTokenAsync(this).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// siteId defaults to "self". The two flags are passed unchanged to
        /// WebClient.GetProjectsAsync, which applies the filtering.
        /// </summary>
        public async Task<List<Project>> GetProjectsAsync(
            string siteId = "self", 
            HttpClient httpClient = null,
            bool installerProjectsOnly = false,
            bool ownedProjectsOnly = false)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                using (var _webClient = new WebClient(Hostname, null, true, null, ProjectData.Logger)) // Only care about properly initialized projects
                {
                    // ToList materializes the returned sequence, so the caller gets a list that no
                    // longer depends on the WebClient disposed at the end of the using block.
                    return (await _webClient.GetProjectsAsync(this, siteId, installerProjectsOnly, ownedProjectsOnly)).ToList();
                }
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Fetches residencies through a WebClient built with true as its third argument and
        /// returns its dictionary as is. GetResidenciesAsync below makes the same call with false.
        /// </summary>
        public async Task<Dictionary<Guid, Tuple<Guid, string>>> GetResidencesAsync(
            HttpClient httpClient = null)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                using (var _webClient = new WebClient(Hostname, null, true, null, ProjectData.Logger)) // Only care about properly initialized projects
                {
                    return await _webClient.GetResidenciesAsync(this);
                }
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Registers a push handle for this client with PUT clients/self/pushnotification. Non-2xx
        /// responses throw HttpResponseException.
        /// </summary>
        public async Task SubscribeToPushNotificationsAsync(string handle, HttpClient httpClient = null)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                // The body is a JSON array holding one object with type 0 and the handle as token,
                // for example [{"type":0,"token":"abc"}]. Keep the array wrapper.
                using (var jsonContent = new StringContent(JsonConvert.SerializeObject(new[]
                    {
                new
                {
                    type = 0,
                    token = handle
                }
            }), Encoding.UTF8, "application/json"))
                {
                    var response = await httpClient.PutAsync("https://" + Hostname + "/api/v1/clients/self/pushnotification", jsonContent).ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpResponseException(response);
                    }
                }
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Changes the password with PUT users/self/password, signed with this token. A non-2xx
        /// status throws HttpResponseException with the response.
        /// </summary>
        public async Task ChangePassword(string oldPassword, string newPassword, HttpClient httpClient = null)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                // As with push registration, the body is an array of one object, for example
                // [{"currentPassword":"old","newPassword":"new"}].
                using (var jsonContent = new StringContent(JsonConvert.SerializeObject(new[]
                                    {
                        new
                        {
                            currentPassword = oldPassword,
                            newPassword = newPassword
                        }
                    }), Encoding.UTF8, "application/json"))
                {
                    var response = await httpClient.PutAsync("https://" + Hostname + "/api/v1/users/self/password", jsonContent).ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpResponseException(response);
                    }
                }
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// The string form is only the token id, in Guid's hyphenated format. The secret and host
        /// do not appear in it.
        /// </summary>
        public override string ToString()
        {
            return Id.ToString();
        }

        /// <summary>
        /// Sends the five address parts to WebClient.UpdateBillingAddressAsync, in the same order
        /// as the parameters, with this Token for credentials.
        /// </summary>
        public async Task UpdateBillingAddressAsync(string addressLine1, string addressLine2, string postalCode, string postalArea, string country, HttpClient httpClient = null)
        {
            var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger); // Don't care about project state in this task
            try
            {
                await _webClient.UpdateBillingAddressAsync(addressLine1, addressLine2, postalCode, postalArea, country, this);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The optional code is passed through to WebClient.UpdatePhoneNumberAsync unchanged,
        /// including null.
        /// </summary>
        public async Task UpdatePhoneNumberAsync(string phoneNumber, HttpClient httpClient = null, string code = null)
        {
            var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger); // Don't care about project state in this task
            try
            {
                await _webClient.UpdatePhoneNumberAsync(phoneNumber, this, code);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists the devices of one project with their camera streams, deserializing the body
        /// straight into VideoSurveillanceDevices.
        /// </summary>
        public async Task<VideoSurveillanceDevices> GetCamerasAsync(Guid projectId, HttpClient httpClient = null)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                // projectId is formatted with hyphens, for example
                // projectid=0f8fad5b-d9cb-469f-a165-70867728950e, and include=camerastreams asks
                // for the stream data in the same response.
                var response = await httpClient.GetAsync($"https://{Hostname}/api/v1/devices?projectid={projectId}&include=camerastreams").ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpResponseException(response);
                }

                return JsonConvert.DeserializeObject<VideoSurveillanceDevices>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }


        /// <summary>
        /// Reads one project with include=zones and returns only its Zones. The rest of the
        /// ApiProject fields are read and then dropped.
        /// </summary>
        public async Task<IEnumerable<ApiZone>> GetProjectDetailsAsync(Guid projectId, HttpClient httpClient = null)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                var response = await httpClient.GetAsync($"https://{Hostname}/api/v1/projects/{projectId}?include=zones").ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpResponseException(response);
                }

                return JsonConvert.DeserializeObject<ApiProject>(await response.Content.ReadAsStringAsync().ConfigureAwait(false)).Zones;
            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Downloads one file of a project by its name and wraps the status, merged headers, body
        /// stream and response in a FileResponse.
        /// </summary>
        public async Task<FileResponse> GetZoneImageAsync(Guid projectId, string zoneImage, HttpClient httpClient = null)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                // ResponseHeadersRead returns as soon as headers arrive, so the body is streamed
                // rather than buffered when the caller passed a client. The returned FileResponse holds the open stream and the
                // response, which the receiver has to dispose.
                var response = await httpClient.GetAsync($"https://{Hostname}/api/v1/projects/{projectId}/files/{zoneImage}?guiId=null", HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpResponseException(response);
                }

                // Response headers go in first. Content headers such as Content-Type and
                // Content-Length are then written over them, so on a duplicate key the content
                // header's value wins.
                var headers =
                   response.Headers.ToDictionary(h => h.Key, h => h.Value);
                foreach (var item in response.Content.Headers)
                    headers[item.Key] = item.Value;

                // The status is always 2xx at this point, because any other status has already
                // thrown.
                var status = (int)response.StatusCode;
                if (disposeHttpClient)
                {
                    await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
                }
                // When the client was created here, this stream reads from the buffer filled just
                // above. Otherwise it reads the live network body.
                var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                return new FileResponse(status, headers, stream, null, response);
            }
            finally
            {
                // A client created here is disposed only after the body has been buffered, so the
                // returned stream stays readable; a caller that wants the body streamed can pass its own
                // client to keep it alive.
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }
        /// <summary>
        /// Sends POST devices/{deviceId}/events/10012 with the video and audio flags.
        /// </summary>
        public async Task PostCameraDeviceEvent(Guid deviceId, bool videoOn, bool audioOn, HttpClient httpClient = null)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                // The flags go inside a data wrapper, for example
                // {"data":{"videoOn":true,"audioOn":false}}.
                var jsonContent = new StringContent(JsonConvert.SerializeObject(new
                {
                    data = new
                    {
                        videoOn,
                        audioOn
                    }
                }), Encoding.UTF8, "application/json");

                // PutCameraDeviceEvent and DeleteCameraDeviceEvent use this same event path, so a
                // change to it has to be made in all three methods.
                var requestUrl = $"https://{Hostname}/api/v1/devices/{deviceId}/events/10012";

                var response = await httpClient.PostAsync(requestUrl, jsonContent).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpResponseException(response);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Same URL and body shape as PostCameraDeviceEvent, but sent with PUT.
        /// </summary>
        public async Task PutCameraDeviceEvent(Guid deviceId, bool videoOn, bool audioOn, HttpClient httpClient = null)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                var jsonContent = new StringContent(JsonConvert.SerializeObject(new
                {
                    data = new
                    {
                        videoOn,
                        audioOn
                    }
                }), Encoding.UTF8, "application/json");

                var requestUrl = $"https://{Hostname}/api/v1/devices/{deviceId}/events/10012";

                var response = await httpClient.PutAsync(requestUrl, jsonContent).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpResponseException(response);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes the same device event with DELETE. No body is sent.
        /// </summary>
        public async Task DeleteCameraDeviceEvent(Guid deviceId, HttpClient httpClient = null)
        {
            var disposeHttpClient = false;
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                disposeHttpClient = true;
            }

            try
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Token", Convert.ToBase64String(Encoding.UTF8.GetBytes(Id + ":" + Secret)));

                // Builds the URL with string.Format rather than interpolation, but it resolves to
                // the same path as the post and put methods.
                var response = await httpClient.DeleteAsync(string.Format("https://{0}/api/v1/devices/{1}/events/10012", Hostname, deviceId)).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpResponseException(response);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (disposeHttpClient)
                {
                    httpClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the dictionary from WebClient.GetUserDetailsAsync as given. Failures propagate,
        /// so the null start value is only ever returned if that call itself returns null.
        /// </summary>
        public async Task<Dictionary<string, string>> GetUserInfoAsync(HttpClient httpClient = null)
        {
            Dictionary<string, string> result = null;

            var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger);
            try
            {
                result = await _webClient.GetUserDetailsAsync(this);

            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }


        /// <summary>
        /// Overload that passes CancellationToken.None.
        /// </summary>
        public Task<DeviceConfig> GetDeviceConfigAsync(HttpClient httpClient = null)
        {
            return GetDeviceConfigAsync(CancellationToken.None, httpClient);
        }

        /// <summary>
        /// Builds a DeviceConfig from the server's client configuration, adding a SIP registration
        /// and telemetry settings when the configuration calls for them.
        /// </summary>
        public async Task<DeviceConfig> GetDeviceConfigAsync(CancellationToken cancellationToken, HttpClient httpClient)
        {
            using (var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger))
            {
                try
                {
                    var deviceConfig = new DeviceConfig();

                    // The configuration has to be fetched first, because both steps below decide
                    // from it.
                    var config = await _webClient.GetClientConfigurationAsync(this, null);

                    // SIP registration runs only when the configuration enables the SIP server.
                    // Otherwise SipDevice is set to null, so callers can test it to see whether
                    // SIP is on.
                    if (config.SipServerConfig.Enabled)
                    {
                        deviceConfig.SipDevice = await _webClient.RegisterForSipAsync(this, null);

                    }
                    else
                    {
                        deviceConfig.SipDevice = null;
                    }


                    // When the configuration has no telemetry section, TelemetryConfig is left at
                    // whatever DeviceConfig's constructor gives it.
                    if (config.TelemetryConfig != null)
                    {
                        deviceConfig.TelemetryConfig = new TelemetryConfig(
                            config.TelemetryConfig.ComponentName,
                            config.TelemetryConfig.InstrumentationKey);
                    }

                    return deviceConfig;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Overload that passes CancellationToken.None; channel defaults to PushChannelType.Normal.
        /// </summary>
        public Task PutVoipPushtokenAsync(string pushToken, HttpClient httpClient = null, PushChannelType channel = PushChannelType.Normal)
        {
            return PutVoipPushtokenAsync(pushToken, CancellationToken.None, httpClient, channel);
        }

        /// <summary>
        /// Registers the push token on the chosen channel through
        /// WebClient.RegisterPushNotificationAsync, with this Token for credentials.
        /// </summary>
        public async Task PutVoipPushtokenAsync(string pushToken, CancellationToken cancellationToken,
            HttpClient httpClient, PushChannelType channel = PushChannelType.Normal)
        {
            var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger); // Don't care about project state in this task
            try
            {
                await _webClient.RegisterPushNotificationAsync(pushToken, this, channel);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Overload that passes CancellationToken.None.
        /// </summary>
        public Task DeleteSipDeviceAsync(HttpClient httpClient = null)
        {
            return DeleteSipDeviceAsync(CancellationToken.None, httpClient);
        }

        /// <summary>
        /// Removes this client's SIP registration through WebClient.UnregisterFromSipAsync, the
        /// reverse of the registration made in GetDeviceConfigAsync.
        /// </summary>
        public async Task DeleteSipDeviceAsync(CancellationToken cancellationToken, HttpClient httpClient)
        {
            var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger); // Don't care about project state in this task
            try
            {
                await _webClient.UnregisterFromSipAsync(this, null);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the new display name through WebClient.UpdateNameAsync with this Token.
        /// </summary>
        public async Task UpdateNameAsync(string name, HttpClient httpClient = null)
        {
            var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger); // Don't care about project state in this task
            try
            {
                await _webClient.UpdateNameAsync(name, this);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same call as GetResidencesAsync, but the WebClient is built with false as its third
        /// argument. The dictionary comes back as the WebClient returns it.
        /// </summary>
        public async Task<Dictionary<Guid, Tuple<Guid, string>>> GetResidenciesAsync(HttpClient httpClient = null)
        {
            Dictionary<Guid, Tuple<Guid, string>> result = null;

            var _webClient = new WebClient(Hostname, null, false, null, ProjectData.Logger); // Don't care about project state in this task
            try
            {
                result = await _webClient.GetResidenciesAsync(this);

            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
    }

}
