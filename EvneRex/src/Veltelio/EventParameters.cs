/*
 * Holds the settings of one alarm event: an optional device, its zone, whether it is on, the alarm
 * type, an activation delay and its timer schedules, all set through the constructor and settable
 * later.
 */
using System;
using System.Collections.Generic;
using Veltelio.UnityWebService.Client;
namespace Veltelio
{
	public class EventParameters
	{
		public EventParameters(Guid? deviceId, Guid zoneId, bool enabled,
			AlarmTypeCodes alarmType, TimeSpan activationDelay, IEnumerable<TimerParameters> timerParameters)
		{
			DeviceId = deviceId;
			ZoneId = zoneId;
			Enabled = enabled;
			AlarmType = alarmType;
			ActivationDelay = activationDelay;
			// The sequence reference is stored as given; it is neither copied nor enumerated here.
			TimerParameters = timerParameters;
		}

		public Guid? DeviceId { get; set; }
		public Guid ZoneId { get; set; }
		public bool Enabled { get; set; }
		public AlarmTypeCodes AlarmType { get; set; }
		public TimeSpan ActivationDelay { get; set; }
		public IEnumerable<TimerParameters> TimerParameters { get; set; }
	}
}
