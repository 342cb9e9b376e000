using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Veltelio.UnityWebService.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")] 
    public class GetProjectDetailsResponse {
        
        [JsonProperty("ProjectId", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.Guid ProjectId { get; set; }
        
        [JsonProperty("Name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }
        
        [JsonProperty("Guis", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<ProjectGui> Guis { get; set; }
        
        [JsonProperty("Controllers", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<ProjectController> Controllers { get; set; }
        
        [JsonProperty("Devices", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<ProjectDevice> Devices { get; set; }
        
        [JsonProperty("LastModifiedTimeUtc", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTime LastModifiedTimeUtc { get; set; }
        
        [JsonProperty("ZoneId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Guid? ZoneId { get; set; }
        
        [JsonProperty("YrWeatherUrl", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string YrWeatherUrl { get; set; }
        
        [JsonProperty("Address", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ProjectAddressDto Address { get; set; }
        
        [JsonProperty("Zones", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<ProjectZone> Zones { get; set; }
        
        [JsonProperty("CustomTiles", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public List<CustomTileDto> CustomTiles { get; set; }
        
        [JsonProperty("RebuildAdvice", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ProjectRebuildAdvice? RebuildAdvice { get; set; }
        
        [JsonProperty("Preferences", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ProjectPreferences Preferences { get; set; }
        
        [JsonProperty("Position", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ProjectPosition Position { get; set; }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static GetProjectDetailsResponse FromJson(string data) {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<GetProjectDetailsResponse>(data);
        }

    }
}
