/*
 * Formats DateTime values, nullable or not, as fixed-pattern date and time strings in
 * Translation.VeltelioCulture, and compares two values by whole second or whole hour.
 */
using Veltelio.Util;
using System;


namespace Veltelio.Util
{
    public static class MilitaryDateTimeExtensions
    {
        public static string ToMilitaryDateTime(this DateTime? dt, bool seconds = false)
        {
            // A null value gives an empty string here, while the nullable ToMilitaryDate returns
            // null.
            if (dt == null)
                return "";

            return ToMilitaryDateTime(dt.Value, seconds);
        }
        public static string ToIso8601(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-ddTHH:mm:ss", Translation.VeltelioCulture);
        }

        public static string ToIso8601Utc(this DateTime dt)
        {
            // Z is appended without converting, so the input must already hold UTC.
            return dt.ToIso8601() + "Z";
        }

        public static bool SameSecond(this DateTime dt, DateTime other)
        {
            // At 10,000,000 ticks per second, the truncated quotients make 12:00:00.999 and
            // 12:00:01.000 differ although they are 1 ms apart. Kind is ignored.
            return dt.Ticks / 10_000_000 == other.Ticks / 10_000_000;
        }

        public static bool SameHour(this DateTime dt, DateTime other)
        {
            // There are 36,000,000,000 ticks in an hour, so both values must share the same clock
            // hour of the same day.
            return dt.Ticks / 36_000_000_000 == other.Ticks / 36_000_000_000;
        }

        public static string ToMilitaryDateTime(this DateTime dt, bool seconds = false)
        {

            return dt.ToString(seconds ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm", Translation.VeltelioCulture);
        }

        public static string ToMilitaryDateTimeFileName(this DateTime dt, bool seconds = false)
        {

            return dt.ToString(seconds ? "yyyy-MM-dd_HH-mm-ss" : "yyyy-MM-dd_HH-mm", Translation.VeltelioCulture);
        }

        public static string ToMilitaryTime(this DateTime? dt, bool seconds = false)
        {
            if (dt == null)
                return "";
            return ToMilitaryTime(dt.Value, seconds);
        }


        public static string ToMilitaryTime(this DateTime dt, bool seconds = false)
        {

            return dt.ToString(seconds ? "HH:mm:ss" : "HH:mm", Translation.VeltelioCulture);
        }

        public static string ToMilitaryDate(this DateTime? dt)
        {
            return dt?.ToMilitaryDate();
        }
        public static string ToMilitaryDate(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd", Translation.VeltelioCulture);
        }
    }
}
