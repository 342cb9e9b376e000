/*
 * Turns alarm and alert data into display values: colors by severity or by alarm kind, glyph codes
 * by type and state, zone type labels, and a zone path picked from an ordered zone list. The
 * overloads that take AlarmEntryDto or HistoricEventItemDto only unpack fields and forward them to
 * the general methods. GetZoneHierarchy and GetZones use the same index selection over the zone
 * list. GetZones keeps the picked zones in an AlarmZones object, which GetHierarchy then joins
 * into a text path. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
	public static class AlarmDisplayUtils
	{
        /// <summary>
        /// Border and background always get the same color for a given severity, and the text is
        /// white in every case, so only the fill varies; for example Medium gives a yellow fill
        /// with white text.
        /// </summary>
        public static AlarmColors GetColors(AlarmSeverity severity)
        {
            var colors = new AlarmColors();

            switch (severity)
            {
                case AlarmSeverity.Informative:
                    colors.BorderColor = AlarmColors.LightGrey;
                    colors.BackgroundColor = AlarmColors.LightGrey;
                    break;
                case AlarmSeverity.Success:
                    colors.BorderColor = AlarmColors.Green;
                    colors.BackgroundColor = AlarmColors.Green;
                    break;
                case AlarmSeverity.Low:
                    colors.BorderColor = AlarmColors.DarkGrey;
                    colors.BackgroundColor = AlarmColors.DarkGrey;
                    break;
                case AlarmSeverity.Medium:
                    colors.BorderColor = AlarmColors.Yellow;
                    colors.BackgroundColor = AlarmColors.Yellow;
                    break;
                case AlarmSeverity.High:
                    colors.BorderColor = AlarmColors.Blue;
                    colors.BackgroundColor = AlarmColors.Blue;
                    break;
                case AlarmSeverity.Critical:
                    colors.BorderColor = AlarmColors.Red;
                    colors.BackgroundColor = AlarmColors.Red;
                    break;
                // Any other severity value is shown the same as Critical, in red.
                default: //fallback in case we forgot condition
                    colors.BorderColor = AlarmColors.Red;
                    colors.BackgroundColor = AlarmColors.Red;
                    break;
            }

            colors.TextColor = AlarmColors.White;

            return colors;
        }

		public static AlarmColors GetColors(AlarmEntryDto alarm) => GetColors(alarm.Severity);

		/// <summary>
		/// Yellow is used only for alerts whose type is not OfflineAlert, so alarms and offline
		/// alerts both come out red. Because of the short-circuit &amp;&amp;, the type code is read
		/// only when IsAlert is true.
		/// </summary>
		public static System.Drawing.Color GetColor(HealthcareAlarmOrAlert healthcareAlarmOrAlert)
        {
            if (healthcareAlarmOrAlert.IsAlert &&
                healthcareAlarmOrAlert.AlarmOrAlert.TypeCode != AlarmTypeCodes.OfflineAlert)
            {
                return AlarmColors.Yellow;
            }

            return AlarmColors.Red;
        }

		/// <summary>
		/// First picks a glyph code from the alarm type, then a state glyph from assignment and
		/// acceptance, and finally lets the call state override either one.
		/// </summary>
		public static AlarmIcons GetIcons(AlarmTypeCodes type, DateTime? acceptedTimeUtc, AlarmStateCodes? status, AlarmEntryAssignmentDto assignments)
		{
			var alarmIcons = new AlarmIcons();

			switch (type)
			{
				case AlarmTypeCodes.FixedSocialCareAlarm:
					alarmIcons.Icon = '\uE818';
					break;
				case AlarmTypeCodes.FixedAssaultAlarm:
					alarmIcons.Icon = '\uE81A';
					break;
				case AlarmTypeCodes.MobileAssaultAlarm:
					alarmIcons.Icon = '\uE802';
					break;
				case AlarmTypeCodes.WanderingAlarm:
					alarmIcons.Icon = '\uE80B';
					break;
				case AlarmTypeCodes.OutOfBedAlarm:
					alarmIcons.Icon = '\uE814';
					break;
				case AlarmTypeCodes.FireAlarm:
					alarmIcons.Icon = '\uE807';
					break;
				case AlarmTypeCodes.SoundLevelAlarm:
					alarmIcons.Icon = '\uE812';
					break;
				case AlarmTypeCodes.EpilepsyAlarm:
					alarmIcons.Icon = '\uE80D';
					break;
				case AlarmTypeCodes.LowFoodIntakeAlarm:
					alarmIcons.Icon = '\uE816';
					break;
				case AlarmTypeCodes.PronePositionAlarm:
					alarmIcons.Icon = '\uE813';
					break;
				case AlarmTypeCodes.IncontinenceAlarm:
					alarmIcons.Icon = '\uE834';
					break;
				case AlarmTypeCodes.NotBackInBedAlarm:
					alarmIcons.Icon = '\uE80F';
					break;
				case AlarmTypeCodes.StoveGuardAlarm:
					alarmIcons.Icon = '\uE823';
					break;
				case AlarmTypeCodes.WaterLeakageAlarm:
					alarmIcons.Icon = '\uE817';
					break;
				case AlarmTypeCodes.LowTemperatureAlarm:
					alarmIcons.Icon = '\uE82C';
					break;
				case AlarmTypeCodes.HighTemperatureAlarm:
					alarmIcons.Icon = '\uE810';
					break;
				case AlarmTypeCodes.Obsolete5:
					alarmIcons.Icon = '\uE809';
					break;
				case AlarmTypeCodes.MobileSocialCareAlarm:
					alarmIcons.Icon = '\uE82E';
					break;
				case AlarmTypeCodes.GpsTrackingAlarm:
					alarmIcons.Icon = '\uE80C';
					break;
				case AlarmTypeCodes.NotClosedAlarm:
					alarmIcons.Icon = '\uF2DC';
					break;
				case AlarmTypeCodes.NotOutOfBedAlarm:
					alarmIcons.Icon = '\uE824';
					break;

				case AlarmTypeCodes.InactivityAlarm:
					alarmIcons.Icon = '\uE822';
					break;
				
				case AlarmTypeCodes.MedicineNotTakenAlarm:
					alarmIcons.Icon = '\uE83D';
					break;
				case AlarmTypeCodes.MedicinesNotTakenAlarm:
					alarmIcons.Icon = '\uE835';
					break;
				case AlarmTypeCodes.MedicineSoonEmptyAlarm:
					alarmIcons.Icon = '\uE83E';
					break;
				case AlarmTypeCodes.MedicineEmptyAlarm:
					alarmIcons.Icon = '\uE833';
					break;
				
				case AlarmTypeCodes.UprightInBedAlarm:
					alarmIcons.Icon = '\uE83B';
					break;
				
				case AlarmTypeCodes.ActivityAlarm:
					alarmIcons.Icon = '\uE832';
					break;
				case AlarmTypeCodes.PersonEntersRoomAlarm:
					alarmIcons.Icon = '\uE838';
					break;
				
				case AlarmTypeCodes.OutOfChairAlarm:
					alarmIcons.Icon = '\uE837';
					break;
				
				case AlarmTypeCodes.TooLongGoneAlarm:
					alarmIcons.Icon = '\uE83A';
					break;
				
				case AlarmTypeCodes.AbsenceAlarm:
					alarmIcons.Icon = '\uE831';
					break;
				
				case AlarmTypeCodes.RespirationRateAlarm:
					alarmIcons.Icon = '\uE84A';
					break;
				
				case AlarmTypeCodes.OxygenSaturationAlarm:
					alarmIcons.Icon = '\uE84D';
					break;
				
				case AlarmTypeCodes.OutOfRoomAlarm:
					alarmIcons.Icon = '\uE839';
					break;
				
				case AlarmTypeCodes.OfflineAlert:
					alarmIcons.Icon = '\uE801';
					break;
				
				case AlarmTypeCodes.BatteryLowAlert:
					alarmIcons.Icon = '\uE836';
					break;
				
				case AlarmTypeCodes.CriticallyLowBatteryAlert:
					alarmIcons.Icon = '\uE81B';
					break;
				
				case AlarmTypeCodes.BatteryFailureAlert:
					alarmIcons.Icon = '\uE81C';
					break;
				
				case AlarmTypeCodes.JammedAlert:
					alarmIcons.Icon = '\uE825';
					break;
				
				case AlarmTypeCodes.PowerFailureAlert:
					alarmIcons.Icon = '\uE81D';
					break;
				
				case AlarmTypeCodes.TamperAlert:
					alarmIcons.Icon = '\uE800';
					break;
				
				case AlarmTypeCodes.LoggedOutAlert:
					alarmIcons.Icon = '\uA09A';
					break;
				
				case AlarmTypeCodes.LowEnergyAlert:
					alarmIcons.Icon = '\uE829';
					break;
				
				case AlarmTypeCodes.HighEnergyAlert:
					alarmIcons.Icon = '\uE82A';
					break;
				
				case AlarmTypeCodes.LowSignalAlert:
					alarmIcons.Icon = '\uE81F';
					break;
				
				case AlarmTypeCodes.MaintenanceNeededAlert:
					alarmIcons.Icon = '\uA01A';
					break;
				
				case AlarmTypeCodes.LoadErrorAlert:
					alarmIcons.Icon = '\uE811';
					break;
				
				case AlarmTypeCodes.PowerOverloadAlert:
					alarmIcons.Icon = '\uE82B';
					break;
				
				case AlarmTypeCodes.OutdatedSoftwareAlert:
					alarmIcons.Icon = '\uE846';
					break;

				case AlarmTypeCodes.PowerOffAlert:
					alarmIcons.Icon = '\uE88B';
					break;

				// These two alert types share one glyph.
				case AlarmTypeCodes.MalfunctionAlert:
				case AlarmTypeCodes.ConfigurationAlert: 
					alarmIcons.Icon = '\uE819';
					break;
				
				// Any unlisted type gets the same glyph that StateIcon starts with below.
				default: //fallback in case we forgot condition
					alarmIcons.Icon = '\uE808';
					break;
			}

			// Later checks overwrite earlier ones, so an accepted time wins over assignments, and
			// assignments win over this default. An alarm that is both assigned and accepted shows
			// the accepted glyph.
			alarmIcons.StateIcon = '\uE808';
			
			if (assignments != null)
				alarmIcons.StateIcon = '\uE82D';

			if (acceptedTimeUtc.HasValue)
				alarmIcons.StateIcon = '\uE80A';

			// The call state can replace the type glyph, and Present also replaces StateIcon,
			// overriding even the accepted glyph. Any other state value leaves both as they were.
			// AlarmCall uses the same glyph as the Obsolete5 type.
			if (status.HasValue)
			{
				switch (status)
				{
					case AlarmStateCodes.AlarmCall:
						alarmIcons.Icon = '\uE809';
						break;
					case AlarmStateCodes.Present:
						alarmIcons.Icon = '\uE804';
						alarmIcons.StateIcon = '\uE82F';
						break;
					case AlarmStateCodes.Assistance:
						alarmIcons.Icon = '\uE803';
						break;
					case AlarmStateCodes.EmergencyCall:
						alarmIcons.Icon = '\uE806';
						break;
				}
			}

			return alarmIcons;
		}

		public static AlarmIcons GetIcons(AlarmEntryDto alarm) => GetIcons(alarm.TypeCode, alarm.AcceptedTimeUtc, alarm.StateCode, alarm.Assignments);

		/// <summary>
		/// Historic events pass no acceptance, state or assignments, so StateIcon stays at its
		/// default and only the type glyph varies.
		/// </summary>
		public static AlarmIcons GetHistoricIcons(HistoricEventItemDto historicEvent) => GetIcons(historicEvent.EventType, null, null, null);

		/// <summary>
		/// Returns a fixed label for each zone type; null or an unlisted type gets the fallback
		/// label.
		/// </summary>
		public static string GetZoneTypeName(ZoneType? zoneTypeId)
		{
			if (zoneTypeId != null)
			{
				switch (zoneTypeId)
				{
					case ZoneType.SubZone:
						return "Undersone";
					case ZoneType.Residence:
						return "Boenhet";
					case ZoneType.Area:
						return "Område";
					case ZoneType.Root:
						return "Rotsone";
				}
			}
			return "Ukjent posisjon";
		}

		/// <summary>
		/// Needs at least one zone entry, because index 0 is always read. Index 0 is the zone
		/// itself, and later entries are taken as its parents. When the trigger and event zone are
		/// the same and the list starts with a SubZone inside a Residence, the Residence becomes
		/// the zone, the SubZone is kept apart, and the parent moves one step along. A SubZone in
		/// the parent slot is skipped if another entry follows it.
		/// </summary>
		public static string GetZoneHierarchy(HealthcareAlarmOrAlert alarmOrAlert)
		{
			var zoneInfo = alarmOrAlert.AlarmOrAlert.ZoneInfo;

			int? subZoneIndex = null;
			var zoneIndex = 0;
			var parentZoneIndex = zoneInfo.Count >= 2 ? 1 : (int?) null;
			if (!alarmOrAlert.AlarmOrAlert.IsTriggerZoneDifferentFromEventZone && zoneInfo.Count >= 2)
			{
				if (zoneInfo[0].Type == ZoneType.SubZone && zoneInfo[1].Type == ZoneType.Residence)
				{
					zoneIndex = 1;
					parentZoneIndex = zoneInfo.Count >= 3 ? 2 : (int?) null;
					subZoneIndex = 0;
				}

				if (parentZoneIndex.HasValue && zoneInfo[parentZoneIndex.Value].Type == ZoneType.SubZone
					&& zoneInfo.Count > parentZoneIndex.Value + 1)
				{
					parentZoneIndex = parentZoneIndex.Value + 1;
				}
			}

			var subZone = subZoneIndex.HasValue ? zoneInfo[subZoneIndex.Value] : null;
			var parentZone = parentZoneIndex.HasValue ? zoneInfo[parentZoneIndex.Value] : null;
			var grandParentZone = parentZoneIndex.HasValue && zoneInfo.Count > parentZoneIndex.Value + 1
				? zoneInfo[parentZoneIndex.Value + 1]
				: null;
			var zone = zoneInfo[zoneIndex];

			string zoneHierarchy = null;
			// Parts are joined in the order sub, parent, grandparent, zone, and nulls are skipped.
			// For [SubZone A, Residence B, Area C, Root D] with the same trigger and event zone,
			// the zone is B, sub is A, parent is C and grandparent is D, giving "A > C > D > B". A
			// list of just [X] gives "X".
			foreach (var part in new[] { subZone, parentZone, grandParentZone, zone })
			{
				if (part == null)
					continue;

				if (zoneHierarchy == null)
					zoneHierarchy = part.Name;
				else
					zoneHierarchy = zoneHierarchy + " > " + part.Name;
			}
			return zoneHierarchy;
		}

        /// <summary>
        /// Runs the same index selection as GetZoneHierarchy but returns the zones themselves, plus
        /// a flag telling whether the SubZone-in-Residence shift happened. It requires a non-empty
        /// list. When the trigger zone differs, entries 0, 1 and 2 become Zone, ParentZone and
        /// GrandParentZone, as far as they exist.
        /// </summary>
        public static AlarmZones GetZones(
            IList<ZoneInfoDto> zoneInfo,
            bool isTriggerZoneDifferentFromEventZone)
        {
            var zones = new AlarmZones();

            int? subZoneIndex = null;
            var zoneIndex = 0;
            var parentZoneIndex = zoneInfo.Count >= 2 ? 1 : (int?) null;
            if (!isTriggerZoneDifferentFromEventZone && zoneInfo.Count >= 2)
            {
                if (zoneInfo[0].Type == ZoneType.SubZone && zoneInfo[1].Type == ZoneType.Residence)
                {
                    zones.IsComingFromSubZoneOfResidence = true;
                    zoneIndex = 1;
                    parentZoneIndex = zoneInfo.Count >= 3 ? 2 : (int?) null;
                    subZoneIndex = 0;
                }

                if (parentZoneIndex.HasValue) 
                    if (zoneInfo[parentZoneIndex.Value].Type == ZoneType.SubZone &&
                        zoneInfo.Count > parentZoneIndex.Value + 1)
                    {
                        // Moves the parent one step up, past a SubZone; parentZoneIndex always has
                        // a value here, so this is a plain increment.
                        var i = parentZoneIndex;
                        parentZoneIndex = i.HasValue ? (i.GetValueOrDefault() + 1) : (int?) null;
                    }
            }

            zones.Zone = zoneInfo[zoneIndex];
            zones.SubZone = subZoneIndex.HasValue ? zoneInfo[subZoneIndex.Value] : null;
            zones.ParentZone = parentZoneIndex.HasValue ? zoneInfo[parentZoneIndex.Value] : null;
            // The grandparent is the entry right after the final parent index, or null when the
            // list ends there.
            zones.GrandParentZone = parentZoneIndex.HasValue && zoneInfo.Count > parentZoneIndex.Value + 1
                ? zoneInfo[parentZoneIndex.Value + 1]
                : null;
			
			return zones;
        }

		public static AlarmZones GetZones(AlarmEntryDto alarm) => GetZones(alarm.ZoneInfo, alarm.IsTriggerZoneDifferentFromEventZone);

		/// <summary>
		/// Builds "GrandParent &gt; Parent" from only the two upper zones, in that order, which is
		/// the reverse of how GetZoneHierarchy places them; Zone and SubZone are left out. Returns
		/// just the parent name if there is no grandparent, and null if neither is set.
		/// </summary>
		public static string GetHierarchy(AlarmZones zones)
        {
            string hierarchy = zones.GrandParentZone?.Name;

            if (zones.ParentZone != null)
            {
                if (hierarchy == null)
                    hierarchy = zones.ParentZone.Name;
                else
                    hierarchy = hierarchy + " > " + zones.ParentZone.Name;
            }

            return hierarchy;
        }
    }
}
