/*
 * Declares integer-backed enumerations for the controller code. They hold no state or behaviour,
 * so their numeric values are the only rules to keep. Every member has an explicit number, so
 * changing a member's number changes what any stored or exchanged integer maps to. Three of them
 * are marked Flags and may be combined bitwise. The others hold single values, even where their
 * numbers look bit-like.
 */
using System;

namespace Veltelio
{
    public enum EventResponibility
    {
        Default = 0,
        DeviceAttachedUser = 1,
        ZoneResident = 2
    }

    /// <summary>
    /// Custom sits at 10000, far above the 0–9 block. Obsolete1 and Obsolete2 still hold 8 and 9,
    /// so an integer 8 or 9 still converts to a named member.
    /// </summary>
    public enum GuiType
    {
        GenericHomeAutomation = 0,
        SmartlyHomeAutomation = 1,
        WelfareCalendar = 2,
        WelfareInfoPanel = 3,
        WelfareRoomPanel = 4,
        WelfareHcWcPanel = 5,
        WelfareSingleRoomCamera = 6,
        WelfareMultiRoomCamera = 7,
        Obsolete1 = 8,
        Obsolete2 = 9,
        Custom = 10000
    }

    /// <summary>
    /// Numbers are not contiguous (3 and 26 are skipped); keep existing values unchanged when
    /// adding members.
    /// </summary>
    public enum GuidType
    {
        Invalid = 0,
        Anything = 1,
        User = 2,
        Project = 4,
        Partner = 5,
        Controller = 6,
        Interface = 7,
        Device = 8,
        VeltelioProxy = 9,
        ProjectInfo = 10,
        LoginLog = 11,
        GUI = 12,
        SecretString = 13,
        Alarm = 14,
        HashFileAssignment = 15,
        FirmwareStatistic = 16,
        MeterPoint = 17,
        AlarmPoint = 18,
        ProjectEvent = 19,
        AlarmDefinition = 20,
        AlarmAssignment = 21,
        Email = 22,
        SMS = 23,
        Site = 24,
        ProjectProperty = 25,
        Zone = 27,
        ProjectRequest = 28,
        DeviceProperty = 29,
        HealthCareAlarm = 30,
        Rule = 31,
        RuleAssignment = 32,
        Token = 33,
        DeviceHistory = 34
    }

    /// <summary>
    /// Unknown is 4, not 0, so an unset field of this type reads as Comfort rather than Unknown.
    /// </summary>
    public enum HeatModusSettingStatus
    {
        Comfort = 0,
        Saving = 1,
        FrostProtection = 2,
        NoChange = 3,
        Unknown = 4
    }

    public enum HeatingPumpCoolHeatType
    {
        Unknown = 0,
        Cool = 1,
        Heat = 2
    }

    public enum HeatingPumpFanType
    {
        Unknown = 0,
        Auto = 1,
        Low = 2,
        High = 3
    }

    public enum HeatingPumpSceneType
    {
        Unknown = 0,
        Comfort = 1,
        Saving = 2,
        SaveSetting = 3,
        Off = 4
    }

    /// <summary>
    /// The numbering differs from HeatingPumpSceneType, where Comfort is 1 and Saving is 2.
    /// Converting through int therefore shifts the meaning: Comfort (0) becomes
    /// HeatingPumpSceneType.Unknown.
    /// </summary>
    public enum HeatingPumpSettingsSceneType
    {
        Comfort = 0,
        Saving = 1
    }

    /// <summary>
    /// Dummy (5) equals Comfort | FrostProtection, so HasFlag(Comfort) is true for Dummy.
    /// </summary>
    [Flags]
    public enum HouseThermostatModusType
    {
        Unknown = 0,
        Comfort = 1,
        Saving = 2,
        FrostProtection = 4,
        Dummy = 5
    }

    /// <summary>
    /// PressLinkButton is 0, so a default or unassigned result reads as PressLinkButton rather than
    /// as a failure.
    /// </summary>
    public enum HueParseResult
    {
        PressLinkButton = 0,
        SuccessUserId = 1,
        SomethingWrong = 2,
        SuccessScenes = 3,
        SuccessGroups = 4
    }

    public enum ModusSettingType
    {
        Home = 0,
        Night = 1,
        Away = 2,
        Vacation = 3
    }

    /// <summary>
    /// The three connected states take the consecutive values 3–5. A range test against
    /// ConnectedLocal would cover all of them but exclude Connecting (2).
    /// </summary>
    public enum MultiplexingClientConnectionState
    {
        None = 0,
        NotConnected = 1,
        Connecting = 2,
        ConnectedLocal = 3,
        ConnectedRemote = 4,
        ConnectedRemoteNoAhc = 5
    }

    /// <summary>
    /// Contagion (8) is declared before Cleaning (4); the values are bit-like but the enum has no
    /// Flags attribute.
    /// </summary>
    public enum PanelState
    {
        Unknown = 0,
        Visit = 1,
        DoNotDisturb = 2,
        Contagion = 8,
        Cleaning = 4
    }

    public enum PowerSource
    {
        Battery = 0,
        Ac = 1,
        Usb = 2,
        Wireless = 3,
        Other = 4
    }

    public enum TelemetryType
    {
        Request = 0,
        Event = 1,
        Trace = 2,
        Dependency = 3
    }

    /// <summary>
    /// The values match HouseThermostatModusType apart from its Dummy member. Converting through
    /// int keeps 0, 1, 2 and 4 intact, while 5 becomes Comfort | FrostProtection here. An unnamed
    /// combination such as 3 prints as "Comfort, Saving".
    /// </summary>
    [Flags]
    public enum ThermostatModusType
    {
        Unknown = 0,
        Comfort = 1,
        Saving = 2,
        FrostProtection = 4
    }

    /// <summary>
    /// Values rise with severity, so numeric comparisons order them: Warning (2) is above
    /// Information (1) and below Error (3).
    /// </summary>
    public enum TraceSeverityLevel
    {
        Verbose = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Critical = 4
    }

    /// <summary>
    /// The only member is 2, so default(UserSiteZoneType), which is 0, matches no named member.
    /// </summary>
    public enum UserSiteZoneType
    {
        AlarmCentralPrimaryZone = 2
    }

    /// <summary>
    /// The codes jump from 15 to 20, 34 to 40 and end at 50; no member is defined for 0, so
    /// default(WeatherForecastSymbol) is not a named symbol.
    /// </summary>
    public enum WeatherForecastSymbol
    {
        Sun = 1,
        LightCloud = 2,
        PartlyCloud = 3,
        Cloud = 4,
        LightRainSun = 5,
        LightRainThunderSun = 6,
        SleetSun = 7,
        SnowSun = 8,
        LightRain = 9,
        Rain = 10,
        RainThunder = 11,
        Sleet = 12,
        Snow = 13,
        SnowThunder = 14,
        Fog = 15,
        SleetSunThunder = 20,
        SnowSunThunder = 21,
        LightRainThunder = 22,
        SleetThunder = 23,
        DrizzleThunderSun = 24,
        RainThunderSun = 25,
        LightSleetThunderSun = 26,
        HeavySleetThunderSun = 27,
        LightSnowThunderSun = 28,
        HeavySnowThunderSun = 29,
        DrizzleThunder = 30,
        LightSleetThunder = 31,
        HeavySleetThunder = 32,
        LightSnowThunder = 33,
        HeavySnowThunder = 34,
        DrizzleSun = 40,
        RainSun = 41,
        LightSleetSun = 42,
        HeavySleetSun = 43,
        LightSnowSun = 44,
        HeavysnowSun = 45,
        Drizzle = 46,
        LightSleet = 47,
        HeavySleet = 48,
        LightSnow = 49,
        HeavySnow = 50
    }

    /// <summary>
    /// Sunday is bit 0 (value 1), so a whole week is 127.
    /// </summary>
    [Flags]
    public enum WeekDays
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    /// <summary>
    /// Values fall into three numeric bands: room kinds from 0 to 11, dwellings from 1001 to 1003,
    /// and areas and buildings from 2001 to 2004. New members should go into the matching band.
    /// </summary>
    public enum ZoneSubType
    {
        Undefined = 0,
        Kitchen = 1,
        Bathroom = 2,
        Livingroom = 3,
        Bedroom = 4,
        Hall = 5,
        Basement = 6,
        Corridor = 7,
        Office = 8,
        Attic = 9,
        Storage = 10,
        Bedpost = 11,
        House = 1001,
        Apartment = 1002,
        Room = 1003,
        GeographicArea = 2001,
        BuildingArea = 2002,
        Building = 2003,
        BuildingZone = 2004
    }

    /// <summary>
    /// SubZone is 0, so an unset ZoneType reads as SubZone, not Root.
    /// </summary>
    public enum ZoneType
    {
        SubZone = 0,
        Residence = 1,
        Area = 2,
        Root = 3
    }
}
