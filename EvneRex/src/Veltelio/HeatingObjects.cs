using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// A room thermostat: values [0] measured temperature, [1] target temperature, [2] adjustment.
    /// A KNX thermostat reports its set temperature through the Knx object.
    /// </summary>
    public class Thermostat : ControllerObject
    {
        public Thermostat(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public double Temperature => GetDouble(0) ?? double.NaN;
        public double TargetTemperature => GetDouble(1) ?? double.NaN;
        public double AdjustmentTemperature => GetDouble(2) ?? 0;
        public double SetRxTemperature => Knx?.Value ?? double.NaN;
        public bool IsKnxType => Knx != null;
        public ControllerValue Knx { get; set; }
        public ControllerValue LastHourHeating { get; set; }
        public double MinTemperature { get; set; }
        public double MaxTemperature { get; set; }
    }

    /// <summary>
    /// The heating modus of a zone: its value is the ThermostatModusType number (1 comfort, 2 saving, 4 frost protection).
    /// </summary>
    public class ThermostatModus : ControllerObject
    {
        public ThermostatModus(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction ComfortAction { get; set; }
        public ControllerAction SavingAction { get; set; }
        public ControllerAction FrostProtectionAction { get; set; }

        /// <summary>A saving function's modus: used only where the zone has no thermostat modus.</summary>
        public bool IsSavingFunction { get; set; }

        public ThermostatModusType ImmediateStatus => GetDouble(0) is double d ? (ThermostatModusType)(int)d : ThermostatModusType.Unknown;

        /// <summary>The names of the modes this zone offers, as ThermostatModusType prints them.</summary>
        public List<string> GetActionsList()
        {
            var result = new List<string>();
            if (ComfortAction != null)
                result.Add(ThermostatModusType.Comfort.ToString());
            if (SavingAction != null)
                result.Add(ThermostatModusType.Saving.ToString());
            if (FrostProtectionAction != null)
                result.Add(ThermostatModusType.FrostProtection.ToString());
            return result;
        }

        public Task ComfortAsync() => RunAsync(ComfortAction);
        public Task SavingAsync() => RunAsync(SavingAction);
        public Task FrostProtectionAsync() => RunAsync(FrostProtectionAction);
    }

    /// <summary>
    /// The temperatures of the heating modes: values [0] comfort, [1] saving, [2] frost protection.
    /// </summary>
    public class ThermostatModusSettings : ControllerObject
    {
        public ThermostatModusSettings(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public SetControllerAction SetComfortTemperatureAction { get; set; }
        public SetControllerAction SetSavingTemperatureAction { get; set; }
        public SetControllerAction SetFrostProtectionTemperatureAction { get; set; }

        public double? ComfortTemperature => GetDouble(0);
        public double? SavingTemperature => GetDouble(1);
        public double? FrostProtectionTemperature => GetDouble(2);

        public Task SetComfortTemperatureAsync(double value) => RunAsync(SetComfortTemperatureAction, value);
        public Task SetSavingTemperatureAsync(double value) => RunAsync(SetSavingTemperatureAction, value);
        public Task SetFrostProtectionTemperatureAsync(double value) => RunAsync(SetFrostProtectionTemperatureAction, value);
    }

    /// <summary>
    /// The floor sensor limits of a zone: the actual, minimum and maximum values are objects of their own.
    /// </summary>
    public class MinMaxSensor : ControllerObject
    {
        public MinMaxSensor(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerValue ActualValue { get; set; }
        public ControllerValue MinValue { get; set; }
        public ControllerValue MaxValue { get; set; }
        public SetControllerAction SetMinValueAction { get; set; }
        public int LowestMinValue { get; set; }

        public double ActualValueStatus => ActualValue?.Value ?? double.NaN;
        public double MinValueStatus => MinValue?.Value ?? double.NaN;
        public double MaxValueStatus => MaxValue?.Value ?? double.NaN;

        /// <summary>Whether the limits are in force (the object's first value), null until received.</summary>
        public bool? IsEnabled => GetDouble(0) is double d ? d != 0 : (bool?)null;

        public Task SetMinValueAsync(double value) => RunAsync(SetMinValueAction, value);
    }

    /// <summary>
    /// A heating warning of a zone: its value is a ZoneWarningType number, 0 when all is well.
    /// </summary>
    public class ZoneWarning : ControllerObject
    {
        public ZoneWarning(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public string ZoneName { get; set; }

        public int Value => (int)(GetDouble(0) ?? 0);
    }

    public class SavingFunction : ControllerObject
    {
        public SavingFunction(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    /// <summary>
    /// The relay of a zone's heater; its state is on or off.
    /// </summary>
    public class HeatRelay : ControllerObject
    {
        public enum ValueEnum
        {
            Off = 0,
            On = 1
        }

        public HeatRelay(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    /// <summary>
    /// The heating of one zone, gathered from the zone's objects.
    /// </summary>
    public class HeatingHouseGroup
    {
        public Guid ZoneId { get; set; }
        public string Name { get; set; }
        public int Position { get; set; }
        public Thermostat Thermostat { get; set; }
        public ThermostatModus ThermostatModus { get; set; }
        public ThermostatScheduler ThermostatScheduler { get; set; }
        public ThermostatModusSettings ThermostatModusSettings { get; set; }
        public MinMaxSensor MinMaxSensor { get; set; }
        public ZoneWarning ZoneWarning { get; set; }
        public List<ZoneWarning> ZoneWarnings { get; set; } = new List<ZoneWarning>();
        public SavingFunction SavingFunction { get; set; }
        public HeatRelay HeatRelay { get; set; }
        public List<string> Actions { get; set; }
    }

    /// <summary>
    /// The heating modus of a whole house or area: its value is a HouseThermostatModusType number.
    /// </summary>
    public class HouseThermostatModus : ControllerObject
    {
        public HouseThermostatModus(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction ComfortAction { get; set; }
        public ControllerAction SavingAction { get; set; }
        public ControllerAction FrostProtectionAction { get; set; }

        public HouseThermostatModusType ImmediateStatus => GetDouble(0) is double d ? (HouseThermostatModusType)(int)d : HouseThermostatModusType.Unknown;

        public Task SetComfortAsync() => RunAsync(ComfortAction);
        public Task SetSavingAsync() => RunAsync(SavingAction);
        public Task SetFrostProtectionAsync() => RunAsync(FrostProtectionAction);
    }
}
