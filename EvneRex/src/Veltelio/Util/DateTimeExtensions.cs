/*
 * Extension methods that move DateTime values between time scales: counts from fixed origins,
 * Norway local time versus UTC, clock command strings, sortable and epoch text, and ISO week
 * numbers. The Norway zone and both origins are looked up on first use and cached in static
 * fields. The two Norway conversions use DateTimeKind as a marker: Norway times are tagged Local
 * and UTC times Utc, and each conversion rejects input that already carries its target's tag.
 */
using System;
using System.Globalization;

namespace Veltelio.Util
{
    public static class DateTimeExtensions
    {
        private static TimeZoneInfo _norway;
        private static DateTime? _origin1980;
        private static DateTime? _origin1970;

        public static TimeZoneInfo Norway
        {
            get
            {
                // The Windows zone id is tried first, and any failure falls back to the IANA id
                // for Oslo. If that lookup also throws, the exception propagates and nothing is
                // cached.
                if (_norway == null)
                {
                    try
                    {
                        _norway = TimeZoneInfo.FindSystemTimeZoneById("Central European Standard Time");
                    }
                    catch
                    {
                        _norway = TimeZoneInfo.FindSystemTimeZoneById("Europe/Oslo");
                    }
                }
                return _norway;
            }
        }

        public static DateTime Origin1980
        {
            get
            {
                if (!_origin1980.HasValue)
                {
                    _origin1980 = DateTime.Parse("1980-01-01");
                }
                return _origin1980.Value;
            }
        }

        public static DateTime Origin1970
        {
            get
            {
                if (!_origin1970.HasValue)
                {
                    _origin1970 = DateTime.Parse("1970-01-01");
                }
                return _origin1970.Value;
            }
        }

        public static double ToSecondsFrom1980(this DateTime dt)
        {
            // Floor rounds toward earlier time, so 2.7 s after the origin gives 2 and 0.3 s before
            // it gives -1.
            return (Math.Floor((dt - Origin1980).TotalSeconds));
        }

        public static double ToMilliSecondsFrom1970(this DateTime dt)
        {
            return (Math.Floor((dt - Origin1970).TotalSeconds * 1000));
        }

        /// <summary>
        /// The clock line lists seconds, minutes, 24-hour hour, day, month and year, then a weekday
        /// digit with Sunday as 0. For 13:05:09 on a Monday it starts "clock 09 05 13" and ends in
        /// " 1". The second string is "dst 60" when the Norway zone observes daylight saving at dt,
        /// and "dst 0" otherwise.
        /// </summary>
        public static string[] ToVeltelioSetTimeCommands(this DateTime dt)
        {
            var retVal = "clock " + dt.ToString("ss mm HH dd MM yyyy ");
            switch (dt.DayOfWeek)
            {
                case DayOfWeek.Sunday: retVal += "0"; break;
                case DayOfWeek.Monday: retVal += "1"; break;
                case DayOfWeek.Tuesday: retVal += "2"; break;
                case DayOfWeek.Wednesday: retVal += "3"; break;
                case DayOfWeek.Thursday: retVal += "4"; break;
                case DayOfWeek.Friday: retVal += "5"; break;
                case DayOfWeek.Saturday: retVal += "6"; break;
            }
            var dstFlag = Norway.IsDaylightSavingTime(dt) ? 60 : 0;
            return new[] { retVal, "dst " + dstFlag };
        }
        public static DateTime StartOfDay(this DateTime theDate)
        {
            return theDate.Date;
        }

        public static DateTime StartOfYear(this DateTime dt)
        {
            return new DateTime(dt.Year,1,1);
        }
        /// <summary>
        /// Tick zero (DateTime.MinValue) is a Monday, so whole days modulo 7 give 0 for Monday
        /// through 6 for Sunday, unlike DayOfWeek, where Sunday is 0.
        /// </summary>
        public static int DayOfWeekMonToSun(this DateTime dt)
        {
            return (int) ((dt.Ticks / TimeSpan.TicksPerDay) % 7);
        }

        public static long ToJsonTime(this DateTime dt)
        {

            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Convert.ToInt64 rounds to nearest with ties to even, so 2.5 ms gives 2. The Kind of
            // dt is ignored.
            return Convert.ToInt64((dt - origin).TotalSeconds * 1000);

        }

        public static string ToSortableString(this DateTime dt)
        {
            // HH is the 24-hour clock, so 01:00 and 13:00 on the same day give different strings.
            return dt.ToString("yyyy-MM-dd-HH-mm-ss").Replace("-", "");
        }

        public static string ToESenseTimeStamp(this DateTime utcTimeStamp)
        {
            // Three decimals keep millisecond precision; the separator comes from VeltelioCulture.
            return (utcTimeStamp - new DateTime(1970, 1, 1)).TotalSeconds.ToString("0.000", Translation.VeltelioCulture);
        }

        public static DateTime ToUtcFromNorwayLocal(this DateTime norwayLocalDateTime)
        {
            switch (norwayLocalDateTime.Kind)
            {
                case DateTimeKind.Local:
                case DateTimeKind.Unspecified:
                    {
                        // ConvertTime throws when a Local-tagged value has a source zone other
                        // than the machine zone, so the tag is cleared first. A time skipped by
                        // the spring clock change still makes ConvertTime throw.
                        DateTime result = DateTime.SpecifyKind(norwayLocalDateTime, DateTimeKind.Unspecified);
                        return DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(result, Norway, TimeZoneInfo.Utc), DateTimeKind.Utc);
                    }

                case DateTimeKind.Utc:
                    throw new Exception("Attempt to cast UTC time to UTC");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static DateTime ToNorwayLocalTime(this DateTime utcDateTime)
        {
            switch (utcDateTime.Kind)
            {
                case DateTimeKind.Utc:
                case DateTimeKind.Unspecified:
                    {
                        // Unspecified input is read as UTC. The result is tagged Local to mark it
                        // as Norway time, even on machines in another zone, so
                        // ToUtcFromNorwayLocal accepts it back.
                        return DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(utcDateTime, TimeZoneInfo.Utc, Norway), DateTimeKind.Local);

                    }

                case DateTimeKind.Local:
                    throw new Exception("Attempt to cast Norway time to Norway");
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static int Iso8601WeekOfYear(this DateTime dateTime)
        {

            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(dateTime);
            // Monday to Wednesday move forward to the Thursday to Saturday of the same ISO week,
            // and that week's Thursday decides its year. A Monday in late December whose Thursday
            // falls in January therefore gets week 1.
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                dateTime = dateTime.AddDays(3);
            }

            // Return the week of our adjusted day
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dateTime, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }
    }
}
