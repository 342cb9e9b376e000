/*
 * Enumerations shared across the app for charts, tiles, rooms, themes, user roles and request
 * states. Several rely on explicit or aliased numeric values, so those values matter when stored
 * or compared.
 */
namespace EvneRex
{
    public enum BinaryType
    {
        Status,
        Control,
        Consumption
    }

    public enum BubbleTypes
    {
        Orange,
        Green,
        Black,
        Empty
    }

    /// <summary>
    /// Unknown is last, so a default ChartMetricsGroup is OutsideTemperatureAndMainMeter, not
    /// Unknown.
    /// </summary>
    public enum ChartMetricsGroup
    {
        OutsideTemperatureAndMainMeter,
        RoomTemperatureAndHeatPower,
        HeatPowerOnly,
        EnergyDistribution,
        LiveConsumption,
        HeatPowerOnlyAVG,
        HeatPowerOnlyGRP,
        EnergyDistributionGRP,
        Unknown
    }

    public enum ChartPeriodType
    {
        Unknown,
        Last24HoursWith10MinStep,
        Last24HoursWith1HourStep,
        LastWeekWith1DayStep,
        LastMonthWith1DayStep,
        LastYearWith1MonthStep,
        Custom,
        /// <summary>
        /// NotApplicable comes after Custom, so the members are not ordered by period length.
        /// </summary>
        NotApplicable,
        /// <summary>
        /// These four are aliases. For example, Daily and Last24HoursWith1HourStep are both 2, so
        /// they compare equal, and ToString on that value may return either name.
        /// </summary>
        Daily = Last24HoursWith1HourStep,
        Weekly = LastWeekWith1DayStep,
        Monthly = LastMonthWith1DayStep,
        Yearly = LastYearWith1MonthStep
    }

    /// <summary>
    /// Monday is 0 and Sunday is 6, unlike System.DayOfWeek, where Sunday is 0. Casting between
    /// them shifts days: DayOfWeek.Monday (1) becomes Tue.
    /// </summary>
    public enum DayType
    {
        Mon = 0,
        Tue = 1,
        Wed = 2,
        Thu = 3,
        Fri = 4,
        Sat = 5,
        Sun = 6,
    }

    public enum MediaDeviceType
    {
        Sonos
    }

    public enum RequestStatus
    {
        /// <summary>
        /// Pending is 0, so a new RequestStatus starts as Pending rather than Unknown.
        /// </summary>
        Pending,
        Success,
        Failed,
        Unknown
    }

    public enum RoomModeType
    {
        Comfort,
        Adaptive,
        Saving,
        FrostProtection
    }

    public enum RoundCornerType
    {
        Top,
        Bottom,
        Left,
        All,
        None
    }

    public enum ThemeColor
    {
        Dark,
        LightBlue,
        LightGreen,
        LightOrange,
        LightPink
    }

    public enum TileType
    {
        Lighting,
        Heating,
        HouseModus,
        Status,
        Events,
        Camera,
        Weather,
        Blinds,
        CustomTiles,
        HeatingHouse,
        HeatingPump,
        Scenarios,
        LightingSrc,
        Macro,
        Tuner,
        Control,
        AppleTV,
        GoogleCalendar,
        Charts,
        UserDefinedMacro,
        CarCharger,
        MotorizedBlinds
    }

    public enum TimelineType
    {
        Orange,
        Green,
        Work
    }

    /// <summary>
    /// Values are explicit and not in declaration order. Residence roles use 1–5 and the others use
    /// 10–50 in steps of ten. No member has 0, so default(UserRole) is unnamed.
    /// </summary>
    public enum UserRole
    {
        Pending = 50,
        Owner = 10,
        Admin = 20,
        User = 30,
        Configurator = 40,
        ResidenceResident = 1,
        ResidenceOwner = 2,
        ResidenceAdmin = 3,
        ResidenceGuest = 4,
        ResidenceTenant = 5
    }
}
