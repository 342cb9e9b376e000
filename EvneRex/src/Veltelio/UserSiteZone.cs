using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Veltelio
{
    /// <summary>
    /// The zone type 
    /// </summary>
    public class UserSiteZone
    {
        /// <summary>
        /// Gets or sets name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the zone type.
        /// </summary>
        public UserSiteZoneType Type { get; set; }

        /// <summary>
        /// Gets or sets the parent zone if set.
        /// </summary>
        [JsonIgnore]
        public UserSiteZone Parent { get; set; }
    }
}
