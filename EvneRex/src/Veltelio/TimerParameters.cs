/*
 * Describes a weekly time window (days plus a start and an exclusive end time) with the zones and
 * device sets it covers; the constructor rounds an end on an hour's last second up.
 */
using System;
using System.Collections.Generic;
namespace Veltelio
{
	public struct TimerParameters
	{
		public TimerParameters(WeekDays days, TimeSpan fromInclusive, TimeSpan toNotInclusive,
			IEnumerable<Guid> zones, List<Guid>[] deviceSets)
		{
			Days = days;
			FromInclusive = fromInclusive;
			ToNotInclusive = toNotInclusive;
			Zones = zones;
			DeviceSets = deviceSets;

			// Only minutes and seconds are tested, so any hour qualifies: 17:59:59 becomes
			// 18:00:00, and 23:59:59 becomes 24:00:00, a one-day TimeSpan.
			if (toNotInclusive.Minutes == 59 && toNotInclusive.Seconds == 59)
			{
				ToNotInclusive = ToNotInclusive.Add(TimeSpan.FromSeconds(1));
			}
		}
		public WeekDays Days { get; set; }
		public TimeSpan FromInclusive { get; set; }
		/// <summary>
		/// Assigning this later skips the constructor's rounding.
		/// </summary>
		public TimeSpan ToNotInclusive { get; set; }
		public IEnumerable<Guid> Zones { get; set; }
		public List<Guid>[] DeviceSets { get; set; }
	}
}
