using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Veltelio.UnityWebService.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")] 
    public class HistoricEventItemDto {

        [JsonProperty("EventId", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [Required(AllowEmptyStrings = true)]
        public System.Guid EventId { get; set; }

        [JsonProperty("EventType", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        public AlarmTypeCodes EventType { get; set; }

        [JsonProperty("SiteId", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [Required(AllowEmptyStrings = true)]
        public System.Guid SiteId { get; set; }

        [JsonProperty("CreatedTimeUtc", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [Required(AllowEmptyStrings = true)]
        public System.DateTime CreatedTimeUtc { get; set; }

        [JsonProperty("ControllerInfo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ControllerDisplayInfo ControllerInfo { get; set; }

        [JsonProperty("DeviceInfo", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public DeviceDisplayInfo DeviceInfo { get; set; }

        [JsonProperty("LastEntry", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public HistoricEventItemDetailsDto LastEntry { get; set; }

        public bool IsHasResidents {
            get {
                return LastEntry?.ResidenceUsers != null && LastEntry.ResidenceUsers.Any();
            }
        }

        public bool IsHasUsers {
            get {
                return LastEntry?.DeviceAssociatedUsers != null && LastEntry.DeviceAssociatedUsers.Any();
            }
        }

        public string DefaultUserName(AlarmZones zones) {
            return LastEntry?.DeviceAssociatedUsers?.FirstOrDefault()?.Name ?? (ResidentsInfoNames ?? zones.Zone.Information);
        }
        
        public string ResidentsInfoNames {
            get {
                if (!IsHasResidents)
                {
                    return null;
                }
                return string.Join(", ", LastEntry.ResidenceUsers.Select(ri=>ri.Name));
            }
        }
    }
}
