// Stand-in for Android.Net (Mono.Android): Uri over System.Uri, and a Wi-Fi manager that reports
// no Wi-Fi address (this host has no Wi-Fi).
using System;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);
        public abstract string Scheme { get; }
        public abstract string Path { get; }
        public abstract string Host { get; }
        public abstract string LastPathSegment { get; }
        public abstract string GetQueryParameter(string key);

        sealed class StringUri : Uri
        {
            readonly string _text;
            readonly System.Uri _uri;
            public StringUri(string text) { _text = text; System.Uri.TryCreate(text, UriKind.Absolute, out _uri); }
            public override string Scheme => _uri?.Scheme;
            public override string Path => _uri == null ? _text : System.Uri.UnescapeDataString(_uri.AbsolutePath);
            public override string Host => _uri?.Host;
            public override string LastPathSegment => Path?.TrimEnd('/').Split('/')[^1];
            public override string GetQueryParameter(string key)
            {
                if (_uri == null) return null;
                foreach (var part in _uri.Query.TrimStart('?').Split('&'))
                {
                    var kv = part.Split('=', 2);
                    if (System.Uri.UnescapeDataString(kv[0]) == key) return kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1]) : "";
                }
                return null;
            }
            public override string ToString() => _text;
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiInfo : Java.Lang.Object
    {
        public int IpAddress => 0;
        public string SSID => "<unknown ssid>";
        public string MacAddress => "02:00:00:00:00:00";
    }

    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo { get; } = new WifiInfo();
        /// <summary>
        /// This is always false, where the real manager reports the device's Wi-Fi state.
        /// </summary>
        public bool IsWifiEnabled => false;
    }
}
