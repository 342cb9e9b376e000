/*
 * Each class wraps one resource of the web service. Its methods build a relative path plus
 * optional query pairs with Url, then hand that to the base's SendAsync or GetFileAsync along with
 * an HTTP verb and an optional body. Reads return the JSON body deserialized into the named type;
 * writes return a plain Task and discard the body. Every call shares the base's behaviour: null
 * query values are dropped, a null body sends no content, and a non-success status raises
 * ApiException. The clients hold no state beyond the base URL and the http client passed to their
 * constructors.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

// The web service's API clients (one per resource), with the calls the application clients make.
namespace Veltelio.UnityWebService.Client
{
    /// <summary>
    /// Creates and deletes tokens through the same http client and base URL handling as every other
    /// client.
    /// </summary>
    public class TokensClient : ClientBase
    {
        public TokensClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// The request is serialized to JSON as the POST body. An empty response body yields null
        /// instead of a TokenResponse.
        /// </summary>
        public Task<TokenResponse> CreateTokenAsync(TokenRequest request, CancellationToken cancellationToken = default) =>
            SendAsync<TokenResponse>(HttpMethod.Post, Url("tokens"), request, cancellationToken);

        /// <summary>
        /// The Guid is appended in its default hyphenated 36-character form. The response body is
        /// read but never deserialized, because the non-generic SendAsync uses object as its type.
        /// </summary>
        public Task DeleteTokenAsync(Guid tokenId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Delete, Url("tokens/" + tokenId), null, cancellationToken);
    }

    /// <summary>
    /// Calls scoped to one user; the user id is a string and goes into the path as given.
    /// </summary>
    public class UsersClient : ClientBase
    {
        public UsersClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// When include is null it is dropped, so the request carries no query string at all.
        /// </summary>
        public Task<GetUserDetailsResponse> GetUserDetailsAsync(string userId, string include, CancellationToken cancellationToken = default) =>
            SendAsync<GetUserDetailsResponse>(HttpMethod.Get, Url("users/" + userId, ("include", include)), null, cancellationToken);

        /// <summary>
        /// changes is typed object, so Json.NET serializes whatever shape the caller passes,
        /// anonymous types included.
        /// </summary>
        public Task UpdateUserAsync(string userId, object changes, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Put, Url("users/" + userId), changes, cancellationToken);

        /// <summary>
        /// Works like UpdateUserAsync but targets the password sub-path, with passwords sent as the
        /// JSON body.
        /// </summary>
        public Task UpdatePasswordAsync(string userId, object passwords, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Put, Url("users/" + userId + "/password"), passwords, cancellationToken);

        /// <summary>
        /// With include "zones", installerProjectsOnly true and siteId null, the query is
        /// ?include=zones&amp;installerProjectsOnly=true. Booleans are written lower-case and the
        /// null site is left out.
        /// </summary>
        public Task<UserProjectsResponse> GetUserProjectsAsync(string userId, string include, bool? installerProjectsOnly, string siteId, CancellationToken cancellationToken = default) =>
            SendAsync<UserProjectsResponse>(HttpMethod.Get, Url("users/" + userId + "/projects", ("include", include), ("installerProjectsOnly", installerProjectsOnly), ("siteId", siteId)), null, cancellationToken);

        /// <summary>
        /// An empty body returns null rather than an empty list, so callers that iterate the result
        /// need a null check.
        /// </summary>
        public Task<List<UserResidence>> GetUserResidencesAsync(string userId, CancellationToken cancellationToken = default) =>
            SendAsync<List<UserResidence>>(HttpMethod.Get, Url("users/" + userId + "/residences"), null, cancellationToken);

        /// <summary>
        /// The site id is a string here, while residents elsewhere in this class are addressed by
        /// Guid.
        /// </summary>
        public Task<GetUserSiteInfoResponse> GetUserSiteInfoAsync(string userId, string siteId, CancellationToken cancellationToken = default) =>
            SendAsync<GetUserSiteInfoResponse>(HttpMethod.Get, Url("users/" + userId + "/sites/" + siteId), null, cancellationToken);

        /// <summary>
        /// The relative's user id and the resident's Guid form the path, and
        /// SetResidentRelativeNotificationRuleAsync below uses exactly the same path.
        /// </summary>
        public Task<GetRelativeNotificationRuleResponse> GetResidentRelativeNotificationRuleAsync(string relativeUserId, Guid residentId, CancellationToken cancellationToken = default) =>
            SendAsync<GetRelativeNotificationRuleResponse>(HttpMethod.Get, Url("users/" + relativeUserId + "/residents/" + residentId + "/notificationrule"), null, cancellationToken);

        /// <summary>
        /// PUTs the rule as JSON to the path that the getter above reads.
        /// </summary>
        public Task SetResidentRelativeNotificationRuleAsync(string relativeUserId, Guid residentId, RelativeRule rule, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Put, Url("users/" + relativeUserId + "/residents/" + residentId + "/notificationrule"), rule, cancellationToken);

        public Task<GetUserAvailabilityResponse> GetUserAvailabilityAsync(string userId, CancellationToken cancellationToken = default) =>
            SendAsync<GetUserAvailabilityResponse>(HttpMethod.Get, Url("users/" + userId + "/availability"), null, cancellationToken);

        /// <summary>
        /// Writes to the path that GetUserAvailabilityAsync reads, so a set followed by a get
        /// addresses the same resource.
        /// </summary>
        public Task SetUserAvailabilityAsync(string userId, AvailabilitySettings settings, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Put, Url("users/" + userId + "/availability"), settings, cancellationToken);

        /// <summary>
        /// Json.NET fills the ICollection result with a list it creates. The optional include is
        /// added to the query only when it is not null.
        /// </summary>
        public Task<ICollection<ResidentRelativeEntry>> GetResidentRelativesAsync(string userId, Guid residentId, string include, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<ResidentRelativeEntry>>(HttpMethod.Get, Url("users/" + userId + "/residents/" + residentId + "/relatives", ("include", include)), null, cancellationToken);

        /// <summary>
        /// Returns the same call-option shape as ZonesClient.GetCallOptionsAsync, but reaches it
        /// through a user and resident instead of a zone.
        /// </summary>
        public Task<ICollection<CallOption>> GetResidentCallOptionsAsync(string userId, Guid residentId, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<CallOption>>(HttpMethod.Get, Url("users/" + userId + "/residents/" + residentId + "/calloptions"), null, cancellationToken);
    }

    /// <summary>
    /// Calls scoped to one project by Guid. Most build projects/{id}/... paths, but GetDevicesAsync
    /// passes the id as a query value instead.
    /// </summary>
    public class ProjectsClient : ClientBase
    {
        public ProjectsClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// include defaults to null, in which case no query string is added.
        /// </summary>
        public Task<GetProjectDetailsResponse> GetProjectDetailsAsync(Guid projectId, string include = null, CancellationToken cancellationToken = default) =>
            SendAsync<GetProjectDetailsResponse>(HttpMethod.Get, Url("projects/" + projectId, ("include", include)), null, cancellationToken);

        public Task<GetProjectFunctionsResponse> GetProjectFunctionsAsync(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync<GetProjectFunctionsResponse>(HttpMethod.Get, Url("projects/" + projectId + "/functions"), null, cancellationToken);

        /// <summary>
        /// Goes to the top-level devices path with projectid as a query pair, the same URL that
        /// DevicesClient.GetDevicesAsync builds. A Guid is never null, so projectid is always sent.
        /// </summary>
        public Task<GetDevicesResponse> GetDevicesAsync(Guid projectId, string include = null, CancellationToken cancellationToken = default) =>
            SendAsync<GetDevicesResponse>(HttpMethod.Get, Url("devices", ("projectid", projectId), ("include", include)), null, cancellationToken);

        /// <summary>
        /// zoneId is always present in the query. includeDefaults is added only when it has a
        /// value, as true or false.
        /// </summary>
        public Task<GetProjectEventParametersResponse> GetProjectEventParametersAsync(Guid projectId, Guid zoneId, bool? includeDefaults, CancellationToken cancellationToken = default) =>
            SendAsync<GetProjectEventParametersResponse>(HttpMethod.Get, Url("projects/" + projectId + "/eventparameters", ("zoneId", zoneId), ("includeDefaults", includeDefaults)), null, cancellationToken);

        public Task<List<Event>> GetProjectEventsAsync(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync<List<Event>>(HttpMethod.Get, Url("projects/" + projectId + "/events"), null, cancellationToken);

        public Task<ProjectModelDto> GetProjectSetupAsync(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync<ProjectModelDto>(HttpMethod.Get, Url("projects/" + projectId + "/setup"), null, cancellationToken);

        /// <summary>
        /// The setup read by GetProjectSetupAsync can be sent back whole as the PUT body. When
        /// notify is null, that query pair is omitted.
        /// </summary>
        public Task UpdateProjectSetupAsync(Guid projectId, ProjectModelDto setup, bool? notify, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Put, Url("projects/" + projectId + "/setup", ("notify", notify)), setup, cancellationToken);

        public Task UpdateProjectPreferencesAsync(Guid projectId, ProjectPreferences preferences, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Put, Url("projects/" + projectId + "/preferences"), preferences, cancellationToken);

        public Task<ProjectLicense> GetLicenseAsync(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync<ProjectLicense>(HttpMethod.Get, Url("projects/" + projectId + "/license"), null, cancellationToken);

        public Task<List<SubscriptionProduct>> GetSubscriptionProductsAsync(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync<List<SubscriptionProduct>>(HttpMethod.Get, Url("projects/" + projectId + "/subscriptions/products"), null, cancellationToken);

        /// <summary>
        /// The product id is wrapped in an anonymous object, so the body is a JSON object with a
        /// single ProductId property rather than a bare string.
        /// </summary>
        public Task AddSubscriptionAsync(Guid projectId, string productId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Post, Url("projects/" + projectId + "/subscriptions"), new { ProductId = productId }, cancellationToken);

        /// <summary>
        /// The empty anonymous object makes the body {} with a JSON content type; passing null here
        /// would send the POST with no content at all.
        /// </summary>
        public Task StartTrialSubscriptionAsync(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Post, Url("projects/" + projectId + "/trial"), new { }, cancellationToken);

        /// <summary>
        /// The caller picks the result type. object always gives null, string gives the raw body,
        /// and any other type is deserialized from JSON.
        /// </summary>
        public Task<T> GetInvitationsAsync<T>(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync<T>(HttpMethod.Get, Url("projects/" + projectId + "/invitations"), null, cancellationToken);

        public Task CreateInvitationAsync(Guid projectId, object request, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Post, Url("projects/" + projectId + "/invitations"), request, cancellationToken);

        /// <summary>
        /// The long id is appended as decimal digits, and the DELETE carries no body.
        /// </summary>
        public Task DeleteInvitationAsync(Guid projectId, long invitationId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Delete, Url("projects/" + projectId + "/invitations/" + invitationId), null, cancellationToken);

        public Task<List<ProjectMetricItem>> GetMetricsAsync(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync<List<ProjectMetricItem>>(HttpMethod.Get, Url("projects/" + projectId + "/metrics"), null, cancellationToken);

        /// <summary>
        /// metricIds are joined with commas into one value. Each date uses the "s" pattern
        /// (yyyy-MM-ddTHH:mm:ss, no offset), so the local times are sent without a zone. resolution
        /// goes through Convert.ToString and is sent as its enum name. All of this text is then
        /// percent-escaped, turning commas into %2C and colons into %3A.
        /// </summary>
        public Task<List<ProjectMetricValueSet>> GetMetricValuesAsync(Guid projectId, IEnumerable<Guid> metricIds, DateTime fromLocal, DateTime toLocal, ProjectMetricTimeResolution resolution, CancellationToken cancellationToken = default) =>
            SendAsync<List<ProjectMetricValueSet>>(HttpMethod.Get, Url("projects/" + projectId + "/metrics/values", ("metricIds", metricIds), ("from", fromLocal.ToString("s")), ("to", toLocal.ToString("s")), ("resolution", resolution)), null, cancellationToken);

        /// <summary>
        /// Another body-less action sent as {}; its response is discarded.
        /// </summary>
        public Task RebuildAsync(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Post, Url("projects/" + projectId + "/rebuild"), new { }, cancellationToken);

        public Task<List<ProjectUserAccessItem>> GetUsersAsync(Guid projectId, CancellationToken cancellationToken = default) =>
            SendAsync<List<ProjectUserAccessItem>>(HttpMethod.Get, Url("projects/" + projectId + "/users"), null, cancellationToken);

        /// <summary>
        /// roles is an untyped JSON body. userId here is a Guid, unlike the string user ids in
        /// UsersClient.
        /// </summary>
        public Task UpdateUserRolesAsync(Guid projectId, Guid userId, object roles, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Put, Url("projects/" + projectId + "/users/" + userId + "/roles"), roles, cancellationToken);
    }

    /// <summary>
    /// Calls scoped to one zone by Guid, including the only binary download among these clients.
    /// </summary>
    public class ZonesClient : ClientBase
    {
        public ZonesClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// Returns an unbuffered stream. The FileResponse owns the HTTP response, and the caller
        /// must dispose it to release that response.
        /// </summary>
        public Task<FileResponse> GetZoneImageAsync(Guid zoneId, CancellationToken cancellationToken = default) =>
            GetFileAsync(Url("zones/" + zoneId + "/image"), cancellationToken);

        /// <summary>
        /// With string as the result type, the body text comes back unparsed, or null when it is
        /// empty.
        /// </summary>
        public Task<string> GetZoneDisplayInformationAsync(Guid zoneId, CancellationToken cancellationToken = default) =>
            SendAsync<string>(HttpMethod.Get, Url("zones/" + zoneId + "/displayinformation"), null, cancellationToken);

        public Task<ICollection<GetZoneResidentItem>> GetResidentsAsync(Guid zoneId, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<GetZoneResidentItem>>(HttpMethod.Get, Url("zones/" + zoneId + "/residents"), null, cancellationToken);

        /// <summary>
        /// Both the zone and the user are Guids in the path, and the DELETE carries no body.
        /// </summary>
        public Task DeleteResidentAsync(Guid zoneId, Guid userId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Delete, Url("zones/" + zoneId + "/residents/" + userId), null, cancellationToken);

        public Task<ICollection<CallOption>> GetCallOptionsAsync(Guid zoneId, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<CallOption>>(HttpMethod.Get, Url("zones/" + zoneId + "/calloptions"), null, cancellationToken);

        public Task<GetZoneDetailsResponse> GetZoneDetailsAsync(Guid zoneId, string include, CancellationToken cancellationToken = default) =>
            SendAsync<GetZoneDetailsResponse>(HttpMethod.Get, Url("zones/" + zoneId, ("include", include)), null, cancellationToken);

        /// <summary>
        /// Mirrors the ProjectsClient invitation calls but under zones/{id}, and the generic getter
        /// follows the same object, string or JSON rule.
        /// </summary>
        public Task<T> GetInvitationsAsync<T>(Guid zoneId, CancellationToken cancellationToken = default) =>
            SendAsync<T>(HttpMethod.Get, Url("zones/" + zoneId + "/invitations"), null, cancellationToken);

        public Task CreateInvitationAsync(Guid zoneId, object request, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Post, Url("zones/" + zoneId + "/invitations"), request, cancellationToken);

        public Task DeleteInvitationAsync(Guid zoneId, long invitationId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Delete, Url("zones/" + zoneId + "/invitations/" + invitationId), null, cancellationToken);
    }

    /// <summary>
    /// Calls scoped to one site; site ids are strings.
    /// </summary>
    public class SitesClient : ClientBase
    {
        public SitesClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<GetSiteDetailsResponse> GetDetailsAsync(string siteId, CancellationToken cancellationToken = default) =>
            SendAsync<GetSiteDetailsResponse>(HttpMethod.Get, Url("sites/" + siteId), null, cancellationToken);

        /// <summary>
        /// equipmentFilter is typed object. A collection other than a string is joined with commas
        /// into one filter value, anything else is converted with the invariant culture, and null
        /// drops the pair.
        /// </summary>
        public Task<GetDevicesResponse> GetDevicesAsync(string siteId, object equipmentFilter, string include, CancellationToken cancellationToken = default) =>
            SendAsync<GetDevicesResponse>(HttpMethod.Get, Url("sites/" + siteId + "/devices", ("filter", equipmentFilter), ("include", include)), null, cancellationToken);

        /// <summary>
        /// zoneFilter and types follow the same rule, so an array of types becomes a single
        /// comma-separated types value.
        /// </summary>
        public Task<GetSiteZonesResponse> GetZonesAsync(string siteId, object zoneFilter, object types, string include, CancellationToken cancellationToken = default) =>
            SendAsync<GetSiteZonesResponse>(HttpMethod.Get, Url("sites/" + siteId + "/zones", ("filter", zoneFilter), ("types", types), ("include", include)), null, cancellationToken);
    }

    /// <summary>
    /// Journal and event calls; some are addressed by site id and others by event Guid.
    /// </summary>
    public class EventsClient : ClientBase
    {
        public EventsClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<ICollection<JournalSiteConfigEntry>> GetSiteJournalConfigAsync(string siteId, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<JournalSiteConfigEntry>>(HttpMethod.Get, Url("sites/" + siteId + "/journalconfig"), null, cancellationToken);

        /// <summary>
        /// Posts the journal entry as JSON and returns no result.
        /// </summary>
        public Task CreateJournalEntryAsync(Guid eventId, CreateEventJournalEntryRequest request, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Post, Url("events/" + eventId + "/journal"), request, cancellationToken);

        /// <summary>
        /// With categories [A, B], pageNumber 2 and every other filter null, the query is
        /// ?categories=A%2CB&amp;pageNumber=2. Each null argument is omitted, and an empty
        /// categories list still sends "categories=" with no value.
        /// </summary>
        public Task<GetEventHistoryResponse> GetSiteHistoricEventsAsync(string siteId, IEnumerable<EventCategory> categories, int? pageNumber, int? pageSize, string performedBy, string zoneId, string search, CancellationToken cancellationToken = default) =>
            SendAsync<GetEventHistoryResponse>(HttpMethod.Get, Url("sites/" + siteId + "/events/history", ("categories", categories), ("pageNumber", pageNumber), ("pageSize", pageSize), ("performedBy", performedBy), ("zoneId", zoneId), ("search", search)), null, cancellationToken);

        /// <summary>
        /// Not scoped by any id; the only query value is the optional include.
        /// </summary>
        public Task<GetActiveAlarmsResponse> GetActiveEventsAsync(string include, CancellationToken cancellationToken = default) =>
            SendAsync<GetActiveAlarmsResponse>(HttpMethod.Get, Url("events/active", ("include", include)), null, cancellationToken);

        public Task<GetEventDetailsResponse> GetEventDetailsAsync(Guid eventId, string include, CancellationToken cancellationToken = default) =>
            SendAsync<GetEventDetailsResponse>(HttpMethod.Get, Url("events/" + eventId, ("include", include)), null, cancellationToken);

        public Task<GetEventRulesDescriptionResponse> GetEventRulesDescriptionAsync(Guid eventId, CancellationToken cancellationToken = default) =>
            SendAsync<GetEventRulesDescriptionResponse>(HttpMethod.Get, Url("events/" + eventId + "/rules"), null, cancellationToken);
    }

    /// <summary>
    /// Creates a call from a JSON request body and deletes it by Guid.
    /// </summary>
    public class CallsClient : ClientBase
    {
        public CallsClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<CreateCallResponse> CreateCallAsync(CreateCallRequest request, CancellationToken cancellationToken = default) =>
            SendAsync<CreateCallResponse>(HttpMethod.Post, Url("calls"), request, cancellationToken);

        public Task DeleteCallAsync(Guid callId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Delete, Url("calls/" + callId), null, cancellationToken);
    }

    public class SipCallsClient : ClientBase
    {
        public SipCallsClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// The same type serves as both the POST body and the deserialized result.
        /// </summary>
        public Task<CreateSipSessionRequest> CreateSipSessionAsync(CreateSipSessionRequest request, CancellationToken cancellationToken = default) =>
            SendAsync<CreateSipSessionRequest>(HttpMethod.Post, Url("sipcalls"), request, cancellationToken);
    }

    public class TrafficServersClient : ClientBase
    {
        public TrafficServersClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// allTenants is sent as true or false only when it has a value.
        /// </summary>
        public Task<GetTrafficServerListResponse> GetTrafficServerListAsync(bool? allTenants, CancellationToken cancellationToken = default) =>
            SendAsync<GetTrafficServerListResponse>(HttpMethod.Get, Url("trafficservers", ("allTenants", allTenants)), null, cancellationToken);
    }

    /// <summary>
    /// Its single query matches ProjectsClient.GetDevicesAsync, except that include has no default
    /// here.
    /// </summary>
    public class DevicesClient : ClientBase
    {
        public DevicesClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<GetDevicesResponse> GetDevicesAsync(Guid projectId, string include, CancellationToken cancellationToken = default) =>
            SendAsync<GetDevicesResponse>(HttpMethod.Get, Url("devices", ("projectid", projectId), ("include", include)), null, cancellationToken);
    }

    /// <summary>
    /// Calls for one client id covering configuration, push registrations and a SIP device
    /// registration.
    /// </summary>
    public class ClientsClient : ClientBase
    {
        public ClientsClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<ClientConfiguration> GetConfigurationAsync(string clientId, CancellationToken cancellationToken = default) =>
            SendAsync<ClientConfiguration>(HttpMethod.Get, Url("clients/" + clientId + "/configuration"), null, cancellationToken);

        public Task SetPushNotificationAsync(string clientId, object registrations, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Put, Url("clients/" + clientId + "/pushnotification"), registrations, cancellationToken);

        /// <summary>
        /// A POST with an empty {} body returns the registration, and DeleteSipDeviceAsync targets
        /// the same path.
        /// </summary>
        public Task<SipDeviceRegistration> RegisterSipDeviceAsync(string clientId, CancellationToken cancellationToken = default) =>
            SendAsync<SipDeviceRegistration>(HttpMethod.Post, Url("clients/" + clientId + "/sipdevice"), new { }, cancellationToken);

        public Task DeleteSipDeviceAsync(string clientId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Delete, Url("clients/" + clientId + "/sipdevice"), null, cancellationToken);
    }

    /// <summary>
    /// Calls scoped to one controller by string id.
    /// </summary>
    public class ControllersClient : ClientBase
    {
        public ControllersClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<GetControllerDetailsResponse> GetControllerDetailsAsync(string controllerId, CancellationToken cancellationToken = default) =>
            SendAsync<GetControllerDetailsResponse>(HttpMethod.Get, Url("controllers/" + controllerId), null, cancellationToken);

        public Task<GetControllerFirmwareResponse> GetFirmwareAsync(string controllerId, CancellationToken cancellationToken = default) =>
            SendAsync<GetControllerFirmwareResponse>(HttpMethod.Get, Url("controllers/" + controllerId + "/firmware"), null, cancellationToken);

        /// <summary>
        /// Starts an update with an empty JSON body. The path extends the one that GetFirmwareAsync
        /// reads.
        /// </summary>
        public Task StartFirmwareUpdateAsync(string controllerId, CancellationToken cancellationToken = default) =>
            SendAsync(HttpMethod.Post, Url("controllers/" + controllerId + "/firmware/update"), new { }, cancellationToken);
    }

    /// <summary>
    /// Both calls return the raw response text rather than a parsed type.
    /// </summary>
    public class ServerClient : ClientBase
    {
        public ServerClient(string baseUrl, IVeltelioHttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<string> GetRadioChannelsAsync(string search, CancellationToken cancellationToken = default) =>
            SendAsync<string>(HttpMethod.Get, Url("server/radiochannels", ("search", search)), null, cancellationToken);

        /// <summary>
        /// name forms the last path segment; an empty name leaves the path ending in a slash.
        /// </summary>
        public Task<string> GetDocumentationAsync(string name, CancellationToken cancellationToken = default) =>
            SendAsync<string>(HttpMethod.Get, Url("server/documentation/" + name), null, cancellationToken);
    }
}
