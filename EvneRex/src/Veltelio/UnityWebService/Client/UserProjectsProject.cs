namespace Veltelio.UnityWebService.Client
{
    #pragma warning disable 108 // Hide inherited member.
    #pragma warning disable 114 // Member hides inherited member; missing new keyword.
    #pragma warning disable 105 // Using directive appeared after first type declaration.
    #pragma warning disable 472 // Operator '??' always results in a non-null value.
    #pragma warning disable 1591 // Missing XML comment of public type.
    
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Veltelio.Entity;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public class UserProjectsProject 
    {  
        [JsonProperty("ProjectId", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.Guid ProjectId { get; set; }
        
        [JsonProperty("Name", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }
        
        [JsonProperty("LastModifiedTimeUtc", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTime LastModifiedTimeUtc { get; set; }
        
        [JsonProperty("Guis", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<ProjectGui> Guis { get; set; }
        
        [JsonProperty("Controllers", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<UserProjectController> Controllers { get; set; }
        
        [JsonProperty("ZoneId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Guid? ZoneId { get; set; }
        
        [JsonProperty("SiteId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Guid? SiteId { get; set; }
        
        [JsonProperty("CompatibilityLevel", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? CompatibilityLevel { get; set; }
        
        [JsonProperty("Permissions", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<UserProjectPermission> Permissions { get; set; }
        
        [JsonProperty("Tags", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.List<ProjectTag> Tags { get; set; }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static UserProjectsProject FromJson(string data) {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<UserProjectsProject>(data);
        }
    }
}
