// Stand-in for Android.Content.PM (Mono.Android): the package manager answers for the one app that
// runs here, and the manifest enums the app names.
using System;

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10,
        UserLandscape = 11, UserPortrait = 12, FullUser = 13, Locked = 14,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64,
        Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048,
        LayoutDirection = 8192, FontScale = 1073741824, Density = 4096,
    }

    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128, Signatures = 64 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; } = "1.0";
        public int VersionCode { get; set; } = 1;
        public long LongVersionCode => VersionCode;
        public long FirstInstallTime { get; set; }
        public long LastUpdateTime { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Any package name gives an info here, unlike Android, which throws NameNotFoundException
        /// for a package that is not installed.
        /// </summary>
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { PackageName = packageName };
        public virtual PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { PackageName = packageName };
        public virtual bool HasSystemFeature(string name) => false;
        // Only this app is installed here.
        public virtual Intent GetLaunchIntentForPackage(string packageName) => null;
    }
}
