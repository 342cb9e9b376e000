using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Veltelio.Entity;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Veltelio.UnityWebService.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public class AlarmEntryDto 
    {
        [JsonProperty("Id", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.Guid Id { get; set; }
        
        [JsonProperty("TypeCode", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        public AlarmTypeCodes TypeCode { get; set; }
        
        [JsonProperty("StateCode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public AlarmStateCodes? StateCode { get; set; }
        
        [JsonProperty("LastTimestampUtc", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.DateTime? LastTimestampUtc { get; set; }
        
        [JsonProperty("LastUpdateTimeUtc", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTime LastUpdateTimeUtc { get; set; }
        
        [JsonProperty("AcceptedTimeUtc", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.DateTime? AcceptedTimeUtc { get; set; }
        
        [JsonProperty("AcceptedByUserId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Guid? AcceptedByUserId { get; set; }
        
        [JsonProperty("AcceptedBy", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string AcceptedBy { get; set; }
        
        [JsonProperty("AcceptedByUserSiteRoles", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<SiteRole> AcceptedByUserSiteRoles { get; set; }
        
        [JsonProperty("ShowAcceptedBy", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ShowAcceptedBy { get; set; }
        
        [JsonProperty("Priority", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        public int Priority { get; set; }
        
        [JsonProperty("Severity", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        public AlarmSeverity Severity { get; set; }
        
        [JsonProperty("DisplayName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayName { get; set; }
        
        [JsonProperty("CanDeactivate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? CanDeactivate { get; set; }
        
        [JsonProperty("CanAcceptReject", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? CanAcceptReject { get; set; }
        
        [JsonProperty("ShowPopup", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ShowPopup { get; set; }
        
        [JsonProperty("EscalationLevel", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        public int EscalationLevel { get; set; }
        
        [JsonProperty("ResidentsInfo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<AlarmEntryUserDto> ResidentsInfo { get; set; }
        
        [JsonProperty("ZoneInfo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<ZoneInfoDto> ZoneInfo { get; set; }
        
        [JsonProperty("CallOptions", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<CallOption> CallOptions { get; set; }
        
        [JsonProperty("IsTriggerZoneDifferentFromEventZone", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        public bool IsTriggerZoneDifferentFromEventZone { get; set; }
        
        [JsonProperty("DeviceName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceName { get; set; }
        
        [JsonProperty("DeviceId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? DeviceId { get; set; }
        
        [JsonProperty("ZoneId", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.Guid ZoneId { get; set; }
        
        [JsonProperty("Users", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<AlarmEntryUserDto> Users { get; set; }
        
        [JsonProperty("AlarmTypeIconUnicode", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? AlarmTypeIconUnicode { get; set; }
        
        [JsonProperty("Assignments", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public AlarmEntryAssignmentDto Assignments { get; set; }
        
        [JsonProperty("TriggerPosition", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public AlarmTriggerPositionDto TriggerPosition { get; set; }
        
        [JsonProperty("ControllerName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ControllerName { get; set; }
        
        [JsonProperty("ControllerId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? ControllerId { get; set; }
        
        [JsonProperty("TriggerDeviceName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string TriggerDeviceName { get; set; }
        
        [JsonProperty("TriggerDeviceId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public Guid? TriggerDeviceId { get; set; }
        
        [JsonProperty("CreatedTimeUtc", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTime CreatedTimeUtc { get; set; }
        
        public AlarmEntryDto()
        {
        }

        public string ToJson() {
            return JsonConvert.SerializeObject(this);
        }

        public static AlarmEntryDto FromJson(string data) {
            return JsonConvert.DeserializeObject<AlarmEntryDto>(data);
        }

        public static AlarmEntryDto FromUserEventLogEntry(UserEventLogEntry model, string type)
        {
            return new AlarmEntryDto {
                DeviceName = type,
                StateCode = model.StateCode,
                AcceptedBy = model.AcceptedByUsername,
                AcceptedByUserId = model.AcceptedByUserId,
                AcceptedByUserSiteRoles = model.AcceptedByUserSiteRoles,
                DisplayName = model.DisplayInfo.Title,
                AlarmTypeIconUnicode = model.DisplayInfo.IconUnicode,
                Severity = model.Severity,
                CreatedTimeUtc = model.CreatedTimeUtc,
                LastTimestampUtc = model.TimestampUtc
            };
        }

    }
}
