using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Veltelio
{
    /// <summary>
    /// Hue scene.
    /// </summary>
    public class HueScene
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public String SceneId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [JsonProperty("name")] 
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the lights.
        /// </summary>
        /// <value>The lights.</value>
        [JsonProperty("lights")] 
        public List<String> Lights { get; set; }

        /// <summary>
        /// Gets or sets the name of the zone.
        /// </summary>
        /// <value>The name of the zone.</value>
        public String ZoneName { get; set; }
    }
}
