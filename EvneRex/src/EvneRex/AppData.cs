using Veltelio;

namespace EvneRex
{
    /// <summary>
    /// App-wide state of the selected project: the controller client the fragments share, and the
    /// per-project flags kept in the profile preferences under the project's prefix.
    /// </summary>
    public class AppData
    {
        public static AppData Global { get; } = new AppData();

        public MultiplexingControllerClientManager Client { get; set; }

        public string GetProjectPrefix()
        {
            return ProjectData.Global.Project?.Id.ToString();
        }

        public bool IsShowUpdatedScreen
        {
            get { return new ProfilePreferences().IsShowUpdatedScreen(GetProjectPrefix()); }
            set { new ProfilePreferences().SaveIsShowUpdatedScreen(value, GetProjectPrefix()); }
        }

        public bool IsAwaitingRehash
        {
            get { return new ProfilePreferences().IsAwaitingRehash(GetProjectPrefix()); }
            set { new ProfilePreferences().SaveIsAwaitingRehash(value, GetProjectPrefix()); }
        }
    }
}
