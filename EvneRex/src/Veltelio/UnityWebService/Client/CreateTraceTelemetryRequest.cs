using System.Collections.Generic;

namespace Veltelio.UnityWebService.Client
{
    #pragma warning disable 108 // Hide inherited member.
    #pragma warning disable 114 // Member hides inherited member; missing new keyword.
    #pragma warning disable 105 // Using directive appeared after first type declaration.
    #pragma warning disable 472 // Operator '??' always results in a non-null value.
    #pragma warning disable 1591 // Missing XML comment of public type.
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public class CreateTraceTelemetryRequest {

        [Newtonsoft.Json.JsonPropertyAttribute("Title", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.Required()]
        [System.ComponentModel.DataAnnotations.StringLength(128, MinimumLength = 1)]
        public string Title { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Details", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [System.ComponentModel.DataAnnotations.StringLength(1500)]
        public string Details { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Severity", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public TraceSeverity Severity { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("Properties", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.IDictionary<string, string> Properties { get; set; }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static CreateTraceTelemetryRequest FromJson(string data) {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<CreateTraceTelemetryRequest>(data);
        }
    }
}
