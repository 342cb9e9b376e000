using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Veltelio
{
    /// <summary>
    /// Hue group.
    /// </summary>
    public class HueGroup
    {
        /// <summary>
        /// Scenes starts as an empty list so callers can add to it; it has no JsonProperty, so it
        /// is filled separately.
        /// </summary>
        public HueGroup()
        {
            Scenes = new List<HueScene>();
        }
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public String GroupId { get; set; }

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
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        [JsonProperty("type")]
        public String Type { get; set; }

        /// <summary>
        /// Gets or sets the scenes.
        /// </summary>
        /// <value>The scenes.</value>
        public List<HueScene> Scenes { get; set; }
    }
}
