/*
 * Enumerations for house modes, zone warnings, light memory and modus settings, light sensors,
 * on/off switches, room light modes and temperature sensor placement, whose explicit integer
 * values fix each member's code.
 */
using System;

namespace Veltelio {
    /// <summary>
    /// Values are distinct powers of two, so several house modes can be OR-ed into one value;
    /// Unknown is zero, the empty combination.
    /// </summary>
    [Flags]
    public enum HouseModusType
    {
        Unknown = 0x00000000,
        In = 0x00000001,
        Night = 0x00000002,
        Out = 0x00000004,
        Away = 0x00000008,
        Vacation = 0x00000010
    }

    public enum ZoneWarningType {
        Unknown = -1,
        Ok = 0,

        Saftymode = 1,

        MinLitimitation = 2,

        MaxLitimitation = 3,

        WindowDoorOpen = 4,

        Preheating = 5

    }

    [Flags]
    public enum LightMemStatus
    {
        Unknown = -1,
        On = 1,
        Off = 0
    }

    public enum LightModusSettingStatus
    {
        Off = 0,
        On = 1,
        Normal = 2,
        Dimmed = 3,
        Night = 4,
        Away = 5,
        Scheduler = 6,
        NoChange = 7,
        Unknown = 8
    }

    public enum LightSensorState
    {
        Unknown = -1,
        Off = 0,
        On = 1
    }

    [Flags]
    public enum OnOffSwitchStatus
    {
        Unknown = 0,
        On = 1,
        Off = 2
    }

    public enum OnOffSwitchType
    {
        LightBulb = 0,
        HouseLighting = 1
    }

    /// <summary>
    /// Values 0 to 5 line up with LightModusSettingStatus, Off/AllOff through Away, so an integer
    /// cast between the two keeps matching names for those codes; 6 differs.
    /// </summary>
    [Flags]
    public enum RoomLightModusType
    {
        Unknown = -1,
        AllOff = 0,
        AllOn = 1,
        Normal = 2,
        Dimmed = 3,
        Night = 4,
        Away = 5,
        CustomScene = 6
    }

    public enum TemperatureSensorType
    {
        Unknown = 0,
        Inside = 1,
        Outside = 2
    }

}
