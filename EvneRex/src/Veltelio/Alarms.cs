using System;
using System.Collections.Generic;
using System.Drawing;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>The colours an alarm or alert is drawn with.</summary>
    public class AlarmColors
    {
        public static readonly Color LightGrey = Color.FromArgb(0xD3, 0xD3, 0xD3);
        public static readonly Color DarkGrey = Color.FromArgb(0x5A, 0x5A, 0x5A);
        public static readonly Color Green = Color.FromArgb(0x2E, 0xA0, 0x43);
        public static readonly Color Yellow = Color.FromArgb(0xF5, 0xC2, 0x00);
        public static readonly Color Blue = Color.FromArgb(0x1E, 0x6F, 0xD9);
        public static readonly Color Red = Color.FromArgb(0xD9, 0x30, 0x25);
        public static readonly Color White = Color.White;

        public Color BorderColor { get; set; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
    }

    /// <summary>The icon-font glyphs of an alarm: its kind and its state.</summary>
    public class AlarmIcons
    {
        public char Icon { get; set; }
        public char StateIcon { get; set; }
    }

    /// <summary>The zones of an alarm: where it happened and the zones above it.</summary>
    public class AlarmZones
    {
        public ZoneInfoDto Zone { get; set; }
        public ZoneInfoDto SubZone { get; set; }
        public ZoneInfoDto ParentZone { get; set; }
        public ZoneInfoDto GrandParentZone { get; set; }
        public bool IsComingFromSubZoneOfResidence { get; set; }
    }

    public enum AlarmType
    {
        Unknown,
        PatientSignalAlarmState,
        PatientSignalAlarmPresent,
        PatientSignalAlarmNormal,
        PatientSignalAlarmEmergency,
        PatientSignalAlarmAssistance
    }
}

namespace Veltelio.Entity
{
    /// <summary>The title and icon an event log entry is shown with.</summary>
    public class EventDisplayInfo
    {
        public string Title { get; set; }
        public int? IconUnicode { get; set; }
    }

    /// <summary>An entry of a user's event log.</summary>
    public class UserEventLogEntry
    {
        public AlarmStateCodes? StateCode { get; set; }
        public string AcceptedByUsername { get; set; }
        public Guid? AcceptedByUserId { get; set; }
        public List<SiteRole> AcceptedByUserSiteRoles { get; set; }
        public EventDisplayInfo DisplayInfo { get; set; }
        public AlarmSeverity Severity { get; set; }
        public DateTime CreatedTimeUtc { get; set; }
        public DateTime? TimestampUtc { get; set; }
    }
}
