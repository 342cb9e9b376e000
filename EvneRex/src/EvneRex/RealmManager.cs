using Realms;

namespace EvneRex
{
    /// <summary>
    /// Opens Realm instances that all share a single configuration, which pins the schema version
    /// at 5.
    /// </summary>
    public class RealmManager
    {
        private static RealmConfiguration config = new RealmConfiguration
        {
            SchemaVersion = 5
        };

        public static Realm GetRealm()
        {
            return Realm.GetInstance(config);
        }
    }
}
