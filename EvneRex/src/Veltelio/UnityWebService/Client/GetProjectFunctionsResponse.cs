using System.Collections.Generic;

namespace Veltelio.UnityWebService.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.24.0 (Newtonsoft.Json v11.0.0.0)")]
    public class GetProjectFunctionsResponse {
        
        [Newtonsoft.Json.JsonPropertyAttribute("Functions", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public List<ProjectFunction> Functions { get; set; }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static GetProjectFunctionsResponse FromJson(string data) {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<GetProjectFunctionsResponse>(data);
        }
    }
}
