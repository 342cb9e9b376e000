/*
 * Reads, writes and clears the persisted Login rows in the app's Realm. Add copies a token, and a
 * project's serialized data when one is given, into a Login row. GetFirst returns whichever Login
 * the query yields first, or null if there is none. DeleteAll removes every Login and also drops
 * the stored schema version preference. Realm instances are tied to the thread that opened them,
 * so a LoginManager should stay on the thread that constructed it.
 */
using System.Linq;
using Realms;
using Veltelio;

namespace EvneRex
{
    public class LoginManager
    {
        private Realm _realm;
        ProfilePreferences _profilePreferences;

        public LoginManager()
        {
            _realm = RealmManager.GetRealm();
            _profilePreferences = new ProfilePreferences();
        }

        public Login GetFirst()
        {
            return _realm.All<Login>().FirstOrDefault();
        }

        /// <summary>
        /// With a null project, every serialization field is stored as an empty string. Passing
        /// true to Add updates an existing row with the same Id.
        /// </summary>
        public void Add(Token token, Project project)
        {
            _realm.Write(() =>
            {
                _realm.Add(new Login()
                {
                    Id = token.Id.ToString(),
                    Hostname = token.Hostname,
                    Username = token.Username,
                    Secret = token.Secret,
                    Location = token.Site,
                    ClientType = token.ClientType,
                    Serialization = project?.Serialization ?? "",
                    ZonesSerialization = project?.ZonesSerialization ?? "",
                    FunctionsSerialization = project?.FunctionsSerialization ?? "",
                    DevicesSerialization = project?.DevicesSerialization ?? "",
                    YrWeatherUrl = project?.YrWeatherUrl ?? "",
                    CustomTilesSerialization = project?.CustomTilesSerialization ?? ""
                }, true);
            });
        }

        public void DeleteAll()
        {
            _realm.Write(() =>
            {
                var login_items = _realm.All<Login>();
                _realm.RemoveRange(login_items);
            });

            // Clearing the schema version together with the logins means no version entry is left
            // describing data that no longer exists.
            _profilePreferences.RemoveString(_profilePreferences.SchemaVersion);
        }
    }
}
