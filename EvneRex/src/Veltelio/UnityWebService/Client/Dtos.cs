/*
 * Plain property bags for the JSON bodies the web service sends and takes (Json.NET is in use, as
 * the JToken settings show); they hold no logic. WebClient reshapes several of them: it keys a
 * residence list by zone id, copies a SIP registration into a SipDevice, stores a licence end time
 * on the project's controller and sends a ProjectModelDto back after editing. A few types extend
 * others so one reply shape serves more than one call. Some defaults, such as zone visibility,
 * control permission and the SIP server config, stand when the JSON leaves a field out.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

// The request and response shapes of the web service that the clients use (only the members called).
namespace Veltelio.UnityWebService.Client
{
    // The same shape as the one Token reads.
    public class ProjectGui : Token.ApiGui
    {
    }

    /// <summary>
    /// Adds only a display name to the controller shape of Token.ApiController, so a controller can
    /// be listed without a model or firmware.
    /// </summary>
    public class UserProjectController : Token.ApiController
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The fuller controller shape: Model is null when the service sends none, and FirmwareVersion
    /// is kept as the text that was sent, not parsed.
    /// </summary>
    public class ProjectController : UserProjectController
    {
        public ControllerModel? Model { get; set; }
        public string FirmwareVersion { get; set; }
    }

    /// <summary>
    /// A zone of the project tree: ParentZoneId links a zone to the one above it.
    /// WebClient.AddReservedZones also builds these, with an id derived from the name and the
    /// smallest sort order.
    /// </summary>
    public class ProjectZone
    {
        public Guid ZoneId { get; set; }
        public Guid? ParentZoneId { get; set; }
        public string Name { get; set; }
        public ZoneType Type { get; set; }
        public ZoneSubType? SubType { get; set; }
        public string DisplayImage { get; set; }
        /// <summary>
        /// Null when no order is given; the reserved zones put int.MinValue here, which is below
        /// any other int the service can send.
        /// </summary>
        public int? DisplaySortOrder { get; set; }
        /// <summary>
        /// Both flags start as true, so a zone whose JSON has no such field stays shown and
        /// controllable; only an explicit false turns them off.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        public bool HasControlPermission { get; set; } = true;
        public string Information { get; set; }
    }

    /// <summary>A function of the project: one controller object (or action) of a zone.</summary>
    public class ProjectFunction
    {
        /// <summary>
        /// ShortId is an int, unlike the Guid ids of zones and devices; ShortIds and the lists in
        /// Links hold short ids of the same int kind.
        /// </summary>
        public int ShortId { get; set; }
        /// <summary>
        /// Nullable here, while DeviceEntry.ZoneId is a plain Guid that always has a value.
        /// </summary>
        public Guid? ZoneId { get; set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        /// <summary>
        /// Type is free text and SubType a nullable number, not enums, so a type the app does not
        /// know still reads without a conversion error.
        /// </summary>
        public string Type { get; set; }
        public int? SubType { get; set; }
        public List<int> ShortIds { get; set; }

        /// <summary>The object's parts by property name: the short ids of its actions and objects.</summary>
        public Dictionary<string, List<int>> Links { get; set; }

        /// <summary>The object's other properties by name (e.g. a type, a unit, a limit).</summary>
        public Dictionary<string, Newtonsoft.Json.Linq.JToken> Settings { get; set; }
    }

    public class ProjectDevice
    {
        public Guid DeviceId { get; set; }
        public string Name { get; set; }
        public Guid? ZoneId { get; set; }
    }

    public class CameraStream
    {
        public string Url { get; set; }
        public string ImageUrl { get; set; }
    }

    /// <summary>
    /// A device of the device list: ZoneId always has a value, while BatteryPercent and
    /// LastContactTimeUtc are null when they are not sent.
    /// </summary>
    public class DeviceEntry
    {
        public Guid DeviceId { get; set; }
        public string Name { get; set; }
        public string Serial { get; set; }
        public DeviceTech Tech { get; set; }
        public DeviceType Type { get; set; }
        public Guid ZoneId { get; set; }
        public int? BatteryPercent { get; set; }
        public DateTime? LastContactTimeUtc { get; set; }
        /// <summary>
        /// Each stream has a video Url and a still ImageUrl; the list is null when the JSON leaves
        /// it out.
        /// </summary>
        public List<CameraStream> CameraStreams { get; set; }
    }

    /// <summary>
    /// One element placed on a custom tile: GridPos is its cell in the tile's grid and HAlignment
    /// and VAlignment are numeric codes. ShortIds is an array here, where ProjectFunction uses a
    /// List.
    /// </summary>
    public class TileElementDto
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string Option { get; set; }
        public string Image { get; set; }
        public int GridPos { get; set; }
        public int HAlignment { get; set; }
        public int VAlignment { get; set; }
        public int[] ShortIds { get; set; }
    }

    /// <summary>
    /// A custom tile: a named image holding its elements; ZoneId is optional.
    /// </summary>
    public class CustomTileDto
    {
        public Guid TileId { get; set; }
        public Guid? ZoneId { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public List<TileElementDto> Elements { get; set; }
    }

    /// <summary>
    /// WebClient.UpdateProjectPreferencesAsync sends both flags in one body, so a caller changing
    /// one must pass the current value of the other.
    /// </summary>
    public class ProjectPreferences
    {
        public bool LoggingEnabled { get; set; }
        public bool AdaptiveHeatingEnabled { get; set; }
    }

    public class ProjectPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// Five free-text address fields with no checks here. BillingAddressDto derives from this with
    /// the same fields, and WebClient.UpdateBillingAddressAsync fills all five from its arguments.
    /// </summary>
    public class ProjectAddressDto
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string PostalCode { get; set; }
        public string PostalArea { get; set; }
        public string Country { get; set; }
    }

    public class UserProjectsResponse
    {
        public List<UserProjectsProject> Projects { get; set; }
    }

    public class BillingAddressDto : ProjectAddressDto { }

    /// <summary>
    /// The signed-in user's profile; BillingAddress reuses the address shape.
    /// </summary>
    public class GetUserDetailsResponse
    {
        public Guid UserId { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string EmailAddress { get; set; }
        public string LanguageCode { get; set; }
        public string PhoneNumber { get; set; }
        public BillingAddressDto BillingAddress { get; set; }
    }

    public class GetUserSiteInfoResponse
    {
        public Guid SiteId { get; set; }
        public string Name { get; set; }
        public List<UserSiteZone> Zones { get; set; }
    }

    /// <summary>
    /// Availability with an optional UTC window: FromUtc and ToUtc may each be null.
    /// </summary>
    public class AvailabilitySettings
    {
        public Availability Availability { get; set; }
        public DateTime? FromUtc { get; set; }
        public DateTime? ToUtc { get; set; }
    }

    public class GetUserAvailabilityResponse
    {
        public Guid UserId { get; set; }
        public AvailabilitySettings Settings { get; set; }
    }

    public class RelativeRule
    {
        public bool Enabled { get; set; }
        public List<EventNotificationChannel> Channels { get; set; }
    }

    public class GetRelativeNotificationRuleResponse
    {
        public RelativeRule Rule { get; set; }
    }

    /// <summary>
    /// One relative of a resident; Availability nests the whole availability reply, user id
    /// included, next to the relative's notification rule.
    /// </summary>
    public class ResidentRelativeEntry
    {
        public Guid UserId { get; set; }
        public string Name { get; set; }
        public GetUserAvailabilityResponse Availability { get; set; }
        public RelativeRule NotificationRule { get; set; }
    }

    /// <summary>
    /// A way a call can be placed. Its fields map onto CreateCallRequest under other names: Number
    /// to PhoneNumber, Type to CallType, and one of Categories to CallCategory.
    /// </summary>
    public class CallOption
    {
        public List<CallCategory> Categories { get; set; }
        public SipTransport Transport { get; set; }
        public CallConnectType Type { get; set; }
        public string Number { get; set; }
        public Guid? TargetId { get; set; }
        public string Name { get; set; }
        public bool TargetCanSendAudio { get; set; }
        public bool TargetCanSendVideo { get; set; }
    }

    /// <summary>
    /// VideoOutMode is a value type, so it is sent whether or not EnableVideoOut is set.
    /// </summary>
    public class CreateCallRequest
    {
        public CallCategory CallCategory { get; set; }
        public SipTransport Transport { get; set; }
        public CallConnectType CallType { get; set; }
        public ImageMode VideoOutMode { get; set; }
        public string PhoneNumber { get; set; }
        public Guid? TargetId { get; set; }
        public bool EnableAudioOut { get; set; }
        public bool EnableVideoOut { get; set; }
    }

    public class CreateCallResponse
    {
        public Guid CallId { get; set; }
    }

    /// <summary>
    /// The two ends of the session are SIP device identifiers given as strings, not Guids.
    /// </summary>
    public class CreateSipSessionRequest
    {
        public CallCategory CallCategory { get; set; }
        public string FromSipDeviceIdentifier { get; set; }
        public string ToSipDeviceIdentifier { get; set; }
        public bool EnableAudioOut { get; set; }
        public bool EnableVideoOut { get; set; }
    }

    /// <summary>
    /// A journal category with the options it offers; CreateEventJournalEntryRequest names one
    /// category and one option, with free text.
    /// </summary>
    public class JournalSiteConfigEntry
    {
        public JournalCategory Category { get; set; }
        public List<JournalOption> Options { get; set; }
    }

    public class CreateEventJournalEntryRequest
    {
        public JournalCategory Category { get; set; }
        public JournalOption Option { get; set; }
        public string Text { get; set; }
    }

    public class HistoricEventItemDetailsDto
    {
        public List<AlarmEntryUserDto> ResidenceUsers { get; set; }
        public List<AlarmEntryUserDto> DeviceAssociatedUsers { get; set; }
        /// <summary>
        /// StateCode is null when none was sent; TimestampUtc always has a value.
        /// </summary>
        public AlarmStateCodes? StateCode { get; set; }
        public DateTime TimestampUtc { get; set; }
        public string PerformedBy { get; set; }
    }

    public class ControllerDisplayInfo
    {
        public Guid? ControllerId { get; set; }
        public string Name { get; set; }
    }

    public class DeviceDisplayInfo
    {
        public Guid? DeviceId { get; set; }
        public string Name { get; set; }
    }

    public class GetEventHistoryResponse
    {
        public List<HistoricEventItemDto> Events { get; set; }
        /// <summary>
        /// TotalCount is sent as its own field and is not computed from Events.
        /// </summary>
        public int TotalCount { get; set; }
    }

    public class GetActiveAlarmsResponse
    {
        public List<AlarmEntryDto> Alarms { get; set; }
    }

    public class GetEventDetailsResponse
    {
        public AlarmEntryDto Event { get; set; }
    }

    public class GetEventRulesDescriptionResponse
    {
        public string Description { get; set; }
    }

    public class AlarmEntryUserDto
    {
        public Guid? UserId { get; set; }
        public string Name { get; set; }
    }

    public class AlarmEntryAssignmentDto
    {
        public List<AlarmEntryUserDto> Users { get; set; }
    }

    public class AlarmTriggerPositionDto
    {
        public string Name { get; set; }
    }

    public class ZoneInfoDto
    {
        public Guid ZoneId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This Type is the ZoneType of the outer namespace, not the client namespace's ZoneType
        /// that ProjectZone uses. The two are separate enum types, so moving a value between them
        /// needs a cast or a mapping.
        /// </summary>
        public Veltelio.ZoneType Type { get; set; }
        public string Information { get; set; }
    }

    public class GetSiteDetailsResponse
    {
        public Guid SiteId { get; set; }
        public string Name { get; set; }
    }

    public class GetSiteZonesResponse
    {
        public List<ProjectZone> Zones { get; set; }
    }

    public class GetTrafficServerListResponse
    {
        public List<string> TrafficServers { get; set; }
    }

    public class GetZoneResidentItem
    {
        public Guid UserId { get; set; }
        public string Name { get; set; }
        public UserResidenceRole ResidenceRole { get; set; }
    }

    public class ProjectUserAccessItem
    {
        public Guid UserId { get; set; }
        public string Name { get; set; }
        public Guid? ZoneId { get; set; }
        /// <summary>
        /// ZoneId and ProjectRole are nullable, and EndTimeUtc may be null.
        /// </summary>
        public ProjectRole? ProjectRole { get; set; }
        public DateTime? EndTimeUtc { get; set; }
        public List<ProjectPermission> Permissions { get; set; }
    }

    public class GetProjectInvitationItem
    {
        /// <summary>
        /// Invitation ids are long, the type that WebClient.DeleteUserInvitationAsync and
        /// DeleteUserInvitationZonesAsync take. Project invitations carry a ProjectRole and
        /// residence ones a UserResidenceRole.
        /// </summary>
        public long InvitationId { get; set; }
        public string EMail { get; set; }
        public ProjectRole Role { get; set; }
    }

    public class GetResidenceInvitationItem
    {
        public long InvitationId { get; set; }
        public string EMail { get; set; }
        public UserResidenceRole Role { get; set; }
    }

    /// <summary>
    /// The project request names the address EMail and the residence one ToEMail, so the two bodies
    /// differ in their JSON field name.
    /// </summary>
    public class CreateProjectInvitationRequest
    {
        public string EMail { get; set; }
        public ProjectRole Role { get; set; }
    }

    public class CreateResidenceInvitationRequest
    {
        public string ToEMail { get; set; }
        public UserResidenceRole Role { get; set; }
    }

    public class UpdateUserProjectRoleItem
    {
        public Guid? ZoneId { get; set; }
        public ProjectRole Role { get; set; }
        public DateTime? EndTimeUtc { get; set; }
    }

    /// <summary>
    /// WebClient.UpdateUserProjectRolesAsync sends this whole list for one user.
    /// </summary>
    public class UpdateUserProjectRolesRequest
    {
        public List<UpdateUserProjectRoleItem> Roles { get; set; }
    }

    public class ProjectMetricItem
    {
        public Guid MetricId { get; set; }
        public string Name { get; set; }
        public ProjectMetricType Type { get; set; }
        public ProjectMetricUnit Unit { get; set; }
        public Guid? ZoneId { get; set; }
        public ProjectMetricEnergyGroup Group { get; set; }
    }

    public class ProjectMetricBucketValue
    {
        /// <summary>
        /// TimestampLocal is local time, not UTC; AverageValue is nullable.
        /// </summary>
        public DateTime TimestampLocal { get; set; }
        public double? AverageValue { get; set; }
    }

    public class ProjectMetricValueSet
    {
        /// <summary>
        /// Matched to a ProjectMetricItem by MetricId.
        /// </summary>
        public Guid MetricId { get; set; }
        public List<ProjectMetricBucketValue> Values { get; set; }
    }

    public class GetZoneDetailsResponse
    {
        public Guid ZoneId { get; set; }
        public string Name { get; set; }
        public string DisplayImage { get; set; }
    }

    public class GetProjectEventParametersResponse
    {
        public Dictionary<string, string> Parameters { get; set; }
    }

    public class GetControllerFirmwareResponse
    {
        public string InstalledVersion { get; set; }
        public string AvailableVersion { get; set; }
        public FirmwareUpdateAdvice UpdateAdvice { get; set; }
        public FirmwareUpdateState UpdateState { get; set; }
        /// <summary>
        /// UploadProgress is a plain int next to the update state and advice.
        /// </summary>
        public int UploadProgress { get; set; }
    }

    public class GetControllerDetailsResponse
    {
        public Guid ControllerId { get; set; }
        public string Name { get; set; }
        public string FirmwareVersion { get; set; }
        public string LocalIp { get; set; }
        public string PublicIp { get; set; }
    }

    /// <summary>An id in the project setup; IsNew marks one the client made, for the service to add.</summary>
    public class VeltelioGuid
    {
        public Guid Id { get; set; }
        public bool IsNew { get; set; }
    }

    public class MediaChannelDto
    {
        public Guid MediaChannelId { get; set; }
        public string Name { get; set; }
        public string StreamUrl { get; set; }
        public string Image { get; set; }
        public int ChannelNo { get; set; }
    }

    public class MediaFunctionDto
    {
        public VeltelioGuid MediaFunctionId { get; set; }
        public string Command { get; set; }
    }

    /// <summary>
    /// A media device of the project setup: its id and its functions' ids use the Id/IsNew type so
    /// that new ones can be flagged, while ZoneId is a plain Guid.
    /// </summary>
    public class MediaDeviceDto
    {
        public VeltelioGuid MediaDeviceId { get; set; }
        public string Name { get; set; }
        public MediaType MediaType { get; set; }
        public Guid ZoneId { get; set; }
        public List<MediaFunctionDto> Functions { get; set; }
        public List<MediaChannelDto> Channels { get; set; }
    }

    /// <summary>
    /// The editable setup of a project: WebClient reads it with GetProjectSetupAsync and writes it
    /// back with UpdateProjectSetupAsync.
    /// </summary>
    public class ProjectModelDto
    {
        public List<MediaDeviceDto> MediaDevices { get; set; }
    }

    /// <summary>
    /// Describes the client device and app when a token is asked for; every field is a string.
    /// </summary>
    public class TokenRequest
    {
        public string ClientStoreApplicationId { get; set; }
        public string DeviceName { get; set; }
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public string OsVersion { get; set; }
        public string Platform { get; set; }
        public string ClientType { get; set; }
        public string ClientVersion { get; set; }
    }

    public class TokenResponse
    {
        public Guid TokenId { get; set; }
        /// <summary>
        /// TokenSecret is a credential, paired with TokenId.
        /// </summary>
        public string TokenSecret { get; set; }
    }

    /// <summary>
    /// WebClient.GetResidenciesAsync turns a list of these into a dictionary keyed by ZoneId, so
    /// each zone id may appear only once.
    /// </summary>
    public class UserResidence
    {
        public Guid ZoneId { get; set; }
        public Guid ProjectId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// WebClient.GetProjectLicenseExpireTimeAsync copies LicenseExpireTimeLocal onto the project's
    /// controller; it is local time and may be null.
    /// </summary>
    public class ProjectLicense
    {
        public DateTime? LicenseExpireTimeLocal { get; set; }
        public bool Paid { get; set; }
    }

    public class SipServerConfig
    {
        public bool Enabled { get; set; }
    }

    public class ClientTelemetryConfig
    {
        public string ComponentName { get; set; }
        public string InstrumentationKey { get; set; }
    }

    public class ClientConfiguration
    {
        /// <summary>
        /// Starts as a new instance, so it is not null when the JSON leaves it out; TelemetryConfig
        /// has no such default.
        /// </summary>
        public SipServerConfig SipServerConfig { get; set; } = new SipServerConfig();
        public ClientTelemetryConfig TelemetryConfig { get; set; }
    }

    /// <summary>
    /// WebClient.RegisterForSipAsync copies these five fields, in this order, into a SipDevice;
    /// SipServerPort is text, not a number.
    /// </summary>
    public class SipDeviceRegistration
    {
        public string SipDeviceId { get; set; }
        public string SipDevicePassword { get; set; }
        public string SipServerHost { get; set; }
        public string SipServerPort { get; set; }
        public SipTransport Transport { get; set; }
    }
}
