// Stand-in for Android.Provider (Mono.Android): the device settings the app reads, and MediaStore's
// image loading (the picked image's file read into a bitmap).
using Android.Content;

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? "0000000000000000" : null;
        }

        public static class System
        {
            public const string ScreenBrightness = "screen_brightness";
            public static bool CanWrite(Context context) => false;
            public static string GetString(ContentResolver resolver, string name) => null;
        }

        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
        public const string ActionSettings = "android.settings.SETTINGS";
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Graphics.Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    using var stream = cr.OpenInputStream(url);
                    return Android.Graphics.BitmapFactory.DecodeStream(stream);
                }
            }
        }
    }
}
