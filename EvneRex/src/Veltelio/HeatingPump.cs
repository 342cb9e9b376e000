/*
 * Models a heat pump as a controller object whose first value is its scene, with the fan, the
 * cool/heat switch and the thermostat as child objects that each read their own values and run
 * their own actions. Every command goes through RunAsync with an action and its arguments, and the
 * preset setters send the preset index before the value. The pump's SetObjectRepository hands its
 * repository on to each child that is present, so setting it on the pump alone also covers them.
 */
using System;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// A heat pump: its value is the HeatingPumpSceneType number (1 comfort, 2 saving, 4 off). Fan,
    /// cool/heat and thermostat are objects of their own; the Hp*ScMemory objects hold the settings
    /// of the comfort (value 0) and saving (value 1) presets.
    /// </summary>
    public class HeatingPump : ControllerObject
    {
        public HeatingPump(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction ComfortAction { get; set; }
        public ControllerAction SavingAction { get; set; }
        public ControllerAction OffAction { get; set; }
        /// <summary>Each takes the preset index and the value.</summary>
        public ControllerAction SetHpTempScAction { get; set; }
        public ControllerAction SetHpFanScAction { get; set; }
        public ControllerAction SetHpCoolHeatScAction { get; set; }

        public HeatingPumpFan HeatingPumpFan { get; set; }
        public HeatingPumpCoolHeat HeatingPumpCoolHeat { get; set; }
        public HeatingPumpThermostat HeatingPumpThermostat { get; set; }
        public ControllerObject HpTempScMemory { get; set; }
        public ControllerObject HpFanScMemory { get; set; }
        public ControllerObject HpCoolHeatScMemory { get; set; }
        public ThermostatScheduler ThermostatScheduler { get; set; }

        /// <summary>
        /// The number is cast as it stands, with no check against the defined scenes; only a
        /// missing first value gives Unknown.
        /// </summary>
        public HeatingPumpSceneType ImmediateStatus => GetDouble(0) is double d ? (HeatingPumpSceneType)(int)d : HeatingPumpSceneType.Unknown;

        /// <summary>
        /// Children that are null are skipped by the null-conditional calls, so a pump without a
        /// fan or thermostat still takes its repository.
        /// </summary>
        public override void SetObjectRepository(IObjects objects)
        {
            base.SetObjectRepository(objects);
            HeatingPumpFan?.SetObjectRepository(objects);
            HeatingPumpCoolHeat?.SetObjectRepository(objects);
            HeatingPumpThermostat?.SetObjectRepository(objects);
        }

        public Task ComfortAsync() => RunAsync(ComfortAction);
        public Task SavingAsync() => RunAsync(SavingAction);
        public Task OffAsync() => RunAsync(OffAction);

        /// <summary>
        /// The scene is sent as its integer, the preset index, then the value: saving (index 1) and
        /// 21.5 send the arguments 1 and 21.5.
        /// </summary>
        public Task SetHpTempScActionAsync(HeatingPumpSettingsSceneType scene, double value) => RunAsync(SetHpTempScAction, (int)scene, value);
        /// <summary>
        /// The fan value is a HeatingPumpFanType number, so saving with high sends the arguments 1
        /// and 3.
        /// </summary>
        public Task SetHpFanScActionAsync(HeatingPumpSettingsSceneType scene, int value) => RunAsync(SetHpFanScAction, (int)scene, value);
        public Task SetHpCoolHeatScActionAsync(HeatingPumpSettingsSceneType scene, int value) => RunAsync(SetHpCoolHeatScAction, (int)scene, value);

        /// <summary>The index of a preset in the Hp*ScMemory values.</summary>
        public static int GetRawValueFromHeatingPumpSettingsSceneType(HeatingPumpSettingsSceneType type) => (int)type;
        /// <summary>
        /// These are plain casts, the reverse of the FromRawValue readers for defined values.
        /// </summary>
        public static int GetRawValueFromHeatingPumpFanType(HeatingPumpFanType type) => (int)type;
        public static int GetRawValueFromHeatingPumpCoolHeatType(HeatingPumpCoolHeatType type) => (int)type;
    }

    /// <summary>The fan of a heat pump: its value is the HeatingPumpFanType number (1 auto, 2 low, 3 high).</summary>
    public class HeatingPumpFan : ControllerObject
    {
        public HeatingPumpFan(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction AutoAction { get; set; }
        public ControllerAction LowAction { get; set; }
        public ControllerAction HighAction { get; set; }

        /// <summary>
        /// A missing value is read as 0 and the double is truncated, so 2.9 reads as low (2); a
        /// number outside HeatingPumpFanType, such as 7, reads as Unknown.
        /// </summary>
        public HeatingPumpFanType ImmediateStatus => GetHeatingPumpFanTypeFromRawValue((int)(GetDouble(0) ?? 0));

        public Task AutoAsync() => RunAsync(AutoAction);
        public Task LowAsync() => RunAsync(LowAction);
        public Task HighAsync() => RunAsync(HighAction);

        public static HeatingPumpFanType GetHeatingPumpFanTypeFromRawValue(int value) =>
            Enum.IsDefined(typeof(HeatingPumpFanType), value) ? (HeatingPumpFanType)value : HeatingPumpFanType.Unknown;
    }

    /// <summary>Cooling or heating of a heat pump: its value is the HeatingPumpCoolHeatType number (1 cool, 2 heat).</summary>
    public class HeatingPumpCoolHeat : ControllerObject
    {
        public HeatingPumpCoolHeat(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction CoolAction { get; set; }
        public ControllerAction HeatAction { get; set; }

        /// <summary>
        /// As with the fan, a missing value is read as 0 and any number outside
        /// HeatingPumpCoolHeatType becomes Unknown.
        /// </summary>
        public HeatingPumpCoolHeatType ImmediateStatus => GetHeatingPumpCoolHeatTypeFromRawValue((int)(GetDouble(0) ?? 0));

        public Task CoolAsync() => RunAsync(CoolAction);
        public Task HeatAsync() => RunAsync(HeatAction);

        public static HeatingPumpCoolHeatType GetHeatingPumpCoolHeatTypeFromRawValue(int value) =>
            Enum.IsDefined(typeof(HeatingPumpCoolHeatType), value) ? (HeatingPumpCoolHeatType)value : HeatingPumpCoolHeatType.Unknown;
    }

    /// <summary>The thermostat of a heat pump: values [0] temperature set, [1] lowest and [2] highest it takes.</summary>
    public class HeatingPumpThermostat : ControllerObject
    {
        public HeatingPumpThermostat(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public SetControllerAction SetAction { get; set; }

        /// <summary>
        /// A missing value is NaN, and every comparison with NaN is false, so check it with
        /// double.IsNaN before comparing.
        /// </summary>
        public double Temperature => GetDouble(0) ?? double.NaN;
        public double MinTemperature => GetDouble(1) ?? double.NaN;
        public double MaxTemperature => GetDouble(2) ?? double.NaN;

        /// <summary>
        /// The value goes to the action as given; it is not held to MinTemperature or
        /// MaxTemperature here.
        /// </summary>
        public Task SetAsync(double value) => RunAsync(SetAction, value);
    }
}
