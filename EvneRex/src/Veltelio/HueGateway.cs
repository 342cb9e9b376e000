using System;
namespace Veltelio
{
    /// <summary>
    /// Hue gateway.
    /// </summary>
    public class HueGateway
    {
        /// <summary>
        /// Gets or sets the ip.
        /// </summary>
        /// <value>The ip.</value>
        public String IP { get; set; }

        /// <summary>
        /// Gets or sets the uuid.
        /// </summary>
        /// <value>The uuid.</value>
        public String Uuid { get; set; }
    }
}
