// Stand-in for the platform members of Xamarin.Essentials that the app calls (the served package
// throws for them off Android): the display's orientation and the device idiom answer from the
// Android host's configuration, the network access from this machine's interfaces; the clipboard
// keeps the text set on it.
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public struct DisplayInfo
    {
        public DisplayOrientation Orientation { get; internal set; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo
        {
            Orientation = Application.Context.Resources.Configuration.Orientation switch
            {
                Orientation.Landscape => DisplayOrientation.Landscape,
                Orientation.Portrait => DisplayOrientation.Portrait,
                _ => DisplayOrientation.Unknown
            }
        };
    }

    public enum DeviceIdiom
    {
        Unknown,
        Phone,
        Tablet
    }

    public static class DeviceInfo
    {
        /// <summary>A screen at least 600 dp wide on its short side is a tablet.</summary>
        public static DeviceIdiom Idiom =>
            Application.Context.Resources.Configuration.SmallestScreenWidthDp >= 600 ? DeviceIdiom.Tablet : DeviceIdiom.Phone;
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>Internet when an interface besides loopback is up, Local when only loopback is.</summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up).ToList();
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    return NetworkAccess.Internet;
                return up.Any() ? NetworkAccess.Local : NetworkAccess.None;
            }
        }
    }

    /// <summary>The clipboard's text, kept here: the Android host has no clipboard.</summary>
    public static class Clipboard
    {
        private static string _text;

        public static Task SetTextAsync(string text)
        {
            _text = text;
            return Task.CompletedTask;
        }
    }
}
