using System;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// The house modus: its value is the HouseModusType number (1 in, 2 night, 4 out, 8 away, 16 vacation).
    /// The ControllerAction properties name the modes the house offers.
    /// </summary>
    public class HouseModus : ControllerObject
    {
        public HouseModus(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction InAction { get; set; }
        public ControllerAction OutAction { get; set; }
        public ControllerAction NightAction { get; set; }
        public ControllerAction AwayAction { get; set; }
        public ControllerAction VacationAction { get; set; }

        public HouseModusType ImmediateStatus => GetDouble(0) is double d ? (HouseModusType)(int)d : HouseModusType.Unknown;

        public Task InAsync() => RunAsync(InAction);
        public Task OutAsync() => RunAsync(OutAction);
        public Task NightAsync() => RunAsync(NightAction);
        public Task AwayAsync() => RunAsync(AwayAction);
        public Task VacationAsync() => RunAsync(VacationAction);
    }

    /// <summary>
    /// What a house mode does to the lights of a zone: its value is a LightModusSettingStatus number.
    /// </summary>
    public class HouseModusLightSetting : ControllerObject
    {
        public HouseModusLightSetting(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ModusSettingType ModusSettingType { get; set; }
        public SetControllerAction SetAction { get; set; }

        public LightModusSettingStatus ImmediateStatus => GetDouble(0) is double d && Enum.IsDefined(typeof(LightModusSettingStatus), (int)d) ? (LightModusSettingStatus)(int)d : LightModusSettingStatus.Unknown;

        public Task SetAsync(LightModusSettingStatus status) => RunAsync(SetAction, (int)status);
    }

    /// <summary>
    /// What a house mode does to the heating of a zone: its value is a HeatModusSettingStatus number.
    /// </summary>
    public class HouseModusHeatSetting : ControllerObject
    {
        public HouseModusHeatSetting(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ModusSettingType ModusSettingType { get; set; }
        public SetControllerAction SetAction { get; set; }

        public HeatModusSettingStatus ImmediateStatus => GetDouble(0) is double d && Enum.IsDefined(typeof(HeatModusSettingStatus), (int)d) ? (HeatModusSettingStatus)(int)d : HeatModusSettingStatus.Unknown;

        public Task SetAsync(HeatModusSettingStatus status) => RunAsync(SetAction, (int)status);
    }
}
