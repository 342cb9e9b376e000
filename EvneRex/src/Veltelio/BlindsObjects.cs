using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    public enum BlindsModusType
    {
        Unknown = -1,
        Open = 0,
        Close = 1
    }

    public enum BlindsType
    {
        Simple,
        Motorized
    }

    public enum ActionState
    {
        Deactivate = 0,
        Activate = 1
    }

    /// <summary>
    /// The blinds of a zone, worked all at once; its value is its BlindsModusType number.
    /// </summary>
    public class Blinds : ControllerObject
    {
        public Blinds(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public BlindsType BlindsType { get; set; }
        public ControllerAction UpAction { get; set; }
        public ControllerAction DownAction { get; set; }
        public ControllerAction StopAction { get; set; }
        public ControllerAction OpenAction { get; set; }
        public ControllerAction CloseAction { get; set; }

        public BlindsModusType Status => GetDouble(0) is double d ? BlindsModus.GetBlindsModusTypeFromRawValue(d) : BlindsModusType.Unknown;

        /// <summary>
        /// The blinds of this type below the zone: a child zone's own blinds group where there is
        /// one and houseMode asks for groups, else its single blinds and those further down.
        /// </summary>
        public static List<Blinds> FindChildBlinds(Zone zone, Guid zoneId, bool houseMode, int level, BlindsType blindsType)
        {
            var result = new List<Blinds>();
            foreach (var child in zone.Children)
            {
                var group = child.ControllerObjects.OfType<Blinds>().FirstOrDefault(b => !(b is IndividualBlinds) && b.BlindsType == blindsType);
                if (houseMode && group != null)
                {
                    result.Add(group);
                    continue;
                }
                result.AddRange(child.ControllerObjects.OfType<IndividualBlinds>().Where(b => b.BlindsType == blindsType));
                result.AddRange(FindChildBlinds(child, zoneId, houseMode, level + 1, blindsType));
            }
            return result;
        }

        public Task UpAsync() => RunAsync(UpAction);
        public Task DownAsync() => RunAsync(DownAction);
        public Task StopAsync() => RunAsync(StopAction);
        public Task OpenAsync() => RunAsync(OpenAction);
        public Task CloseAsync() => RunAsync(CloseAction);
    }

    /// <summary>One blind of a zone.</summary>
    public class IndividualBlinds : Blinds
    {
        public IndividualBlinds(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }
    }

    /// <summary>
    /// The light sensor that closes blinds: its value is the light measured (lux); the limit and
    /// the switch that puts it in force are objects of their own.
    /// </summary>
    public class BlindsLightSensor : ControllerObject
    {
        public BlindsLightSensor(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerValue LightLimit { get; set; }
        public ControllerValue EnableSensor { get; set; }
        public SetControllerAction SetLightLimitAction { get; set; }
        /// <summary>Takes the ActionState number.</summary>
        public ControllerAction EnableSensorAction { get; set; }

        public int? Value => GetDouble(0) is double d ? (int)d : (int?)null;

        public int? LightLimitValue => LightLimit == null || double.IsNaN(LightLimit.Value) ? (int?)null : (int)LightLimit.Value;

        public LightSensorState EnableSensorStatus => EnableSensor == null || double.IsNaN(EnableSensor.Value)
            ? LightSensorState.Unknown
            : EnableSensor.Value != 0 ? LightSensorState.On : LightSensorState.Off;

        public Task EnableSensorActionAsync(ActionState state) => RunAsync(EnableSensorAction, (int)state);

        public Task ChangeLightLimitTo(int limit) => RunAsync(SetLightLimitAction, limit);
    }
}
