/*
 * Wraps an alarm entry DTO with a flag saying whether it is an alert, and derives display values
 * from the entry; the implicit conversion lets it be passed wherever an AlarmEntryDto is expected.
 */
using System.Linq;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
	public struct HealthcareAlarmOrAlert
	{
		public AlarmEntryDto AlarmOrAlert;
        public bool IsAlert;

		public HealthcareAlarmOrAlert(AlarmEntryDto alarmOrAlert, bool isAlert)
		{
			AlarmOrAlert = alarmOrAlert;
			IsAlert = isAlert;
		}

		public static implicit operator AlarmEntryDto(HealthcareAlarmOrAlert a) => a.AlarmOrAlert;

		public bool IsSpecialPatientSignalAlarm => (AlarmOrAlert.StateCode == AlarmStateCodes.Present
			|| AlarmOrAlert.StateCode == AlarmStateCodes.Assistance
			|| AlarmOrAlert.StateCode == AlarmStateCodes.EmergencyCall);

		public bool IsHasResidents => AlarmOrAlert.ResidentsInfo != null && AlarmOrAlert.ResidentsInfo.Any();

		public bool IsHasUsers => AlarmOrAlert.Users != null && AlarmOrAlert.Users.Any();

		/// <summary>
		/// Falls back in order: the first user's name, then all resident names joined by commas,
		/// then the zone information; a first user with a null name also falls through.
		/// </summary>
		public string DefaultUserName(AlarmZones zones)
		{
			return AlarmOrAlert.Users?.FirstOrDefault()?.Name
				?? ResidentsInfoNames
				?? zones.Zone.Information;
		}

		public string ResidentsInfoNames =>
			AlarmOrAlert.ResidentsInfo == null || !AlarmOrAlert.ResidentsInfo.Any()
				? null
				: string.Join(", ", AlarmOrAlert.ResidentsInfo.Select(ri => ri.Name));
		
		/// <summary>
		/// The controller name is used when the device name is null, empty or whitespace only.
		/// </summary>
		public string DeviceOrControllerName =>
			string.IsNullOrWhiteSpace(AlarmOrAlert.DeviceName)
				? AlarmOrAlert.ControllerName
				: AlarmOrAlert.DeviceName;
	}
}
