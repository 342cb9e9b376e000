// Stand-in for Java.Util (Mono.Android): Locale and TimeUnit as the app names them.
using System.Globalization;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly CultureInfo _culture;
        public Locale(string language) { _culture = CultureInfo.GetCultureInfo(language); }
        public Locale(string language, string country) { _culture = CultureInfo.GetCultureInfo(language + "-" + country); }
        Locale(CultureInfo culture) { _culture = culture; }
        public static Locale Default => new Locale(CultureInfo.CurrentCulture);
        public static Locale English => new Locale("en");
        public string Language => _culture.TwoLetterISOLanguageName;
        public string Country => _culture.Name.Contains('-') ? _culture.Name.Substring(_culture.Name.IndexOf('-') + 1) : "";
        public string DisplayLanguage => _culture.EnglishName;
        public override string ToString() => _culture.Name.Replace('-', '_');
    }
}

namespace Java.Util.Concurrent
{
    public sealed class TimeUnit : Java.Lang.Object
    {
        readonly long _millis;
        TimeUnit(long millis) { _millis = millis; }
        public static readonly TimeUnit Milliseconds = new TimeUnit(1), Seconds = new TimeUnit(1000), Minutes = new TimeUnit(60000),
            Hours = new TimeUnit(3600000), Days = new TimeUnit(86400000);
        /// <summary>
        /// These conversions multiply first, so a large duration can overflow, unlike Java's
        /// TimeUnit, which clamps an overflowing result to Long.MAX_VALUE or Long.MIN_VALUE.
        /// </summary>
        public long ToMillis(long duration) => duration * _millis;
        public long ToSeconds(long duration) => duration * _millis / 1000;
        public long ToMinutes(long duration) => duration * _millis / 60000;
        public long ToHours(long duration) => duration * _millis / 3600000;
    }
}
