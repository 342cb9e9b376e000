// Stand-in for Android.OS.Build (Mono.Android): facts about the device; here the host's OS version.
namespace Android.OS
{
    public static partial class Build
    {
        public static partial class VERSION
        {
            /// <summary>The user-visible OS version (here the host's).</summary>
            public static string Release => System.Environment.OSVersion.Version.ToString();
        }
    }
}
