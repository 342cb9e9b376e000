/*
 * Stores one sign-in as a Realm object: the credentials taken from a token, plus the project's
 * JSON serializations, so that Utils can rebuild the token and project from storage. Every member
 * is marked Preserve so the linker keeps it for Realm's reflection-based mapping.
 */
using Realms;

namespace EvneRex
{
    [Preserve(AllMembers = true)]
    public class Login : RealmObject
    {
        /// <summary>
        /// LoginManager.Add writes the token's Guid here as a string and writes in update mode, so
        /// adding the same token again replaces this row instead of failing.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string Id { get; set; }

        [Preserve]
        public string Secret { get; set; }

        [Preserve]
        public string Hostname { get; set; }

        [Preserve]
        public string Username { get; set; }

        [Preserve]
        public string Location { get; set; }

        [Preserve]
        public string ClientType { get; set; }

        [Preserve]
        public string Serialization { get; set; }

        [Preserve]
        public string ZonesSerialization { get; set; }

        [Preserve]
        public string FunctionsSerialization { get; set; }

        [Preserve]
        public string DevicesSerialization { get; set; }

        [Preserve]
        public string YrWeatherUrl { get; set; }

        [Preserve]
        public string CustomTilesSerialization { get; set; }
    }
}
