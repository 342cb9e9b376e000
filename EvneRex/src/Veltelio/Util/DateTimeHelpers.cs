/*
 * Picks the later of two optional timestamps and builds a UTC DateTime from Unix milliseconds.
 */
using System;

namespace Veltelio.Util
{
    public static class DateTimeHelpers
    {
        public static DateTime? Max(DateTime? date1, DateTime? date2)
        {
            if (date1 != null && date2 != null)
            {
                // The result is null only when both inputs are null.
                return date1 >= date2 ? date1 : date2;
            }
            else if (date1 != null)
                return date1;
            else
                return date2;
        }

        public static DateTime FromUnixTimeMilliseconds(long jsonTimeMs)
        {
            var startOfEpoch =
                new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Each millisecond adds 10,000 ticks to the epoch's ticks, so negative input gives
            // times before the epoch.
            return new DateTime(jsonTimeMs * TimeSpan.TicksPerMillisecond + startOfEpoch.Ticks, DateTimeKind.Utc);
        }
    }
}
