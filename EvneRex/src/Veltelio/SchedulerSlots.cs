/*
 * Light and thermostat schedules and their slots, each a typed layer over UniversalScheduler and
 * UniversalSchedulerSlot. When a controller update comes in, Set keeps a typed slot array one
 * shorter than the values, reusing slots by position, and then hands the update to the base class.
 * SetObjectRepository must run before SetSlotAsync, which sends slot changes through the
 * repository it stored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    /// <summary>
    /// A slot of a light schedule; the slot word is read as in UniversalSchedulerSlot, its modus as a RoomLightModusType.
    /// </summary>
    public class LightSchedulerSlot : UniversalSchedulerSlot
    {
        public LightSchedulerSlot(LightScheduler scheduler, int index) : base(scheduler, index)
        {
        }

        /// <summary>
        /// A slot whose RawModusType holds no int reads as Unknown; any int is cast as it stands.
        /// </summary>
        public RoomLightModusType RoomLightModusType => RawModusType is int raw ? (RoomLightModusType)raw : RoomLightModusType.Unknown;
    }

    /// <summary>
    /// A slot of a thermostat schedule; its modus is a ThermostatModusType.
    /// </summary>
    public class ThermostatSchedulerSlot : UniversalSchedulerSlot
    {
        public ThermostatSchedulerSlot(ThermostatScheduler scheduler, int index) : base(scheduler, index)
        {
        }

        public ThermostatModusType ThermostatModusType => RawModusType is int raw ? (ThermostatModusType)raw : ThermostatModusType.Unknown;
    }

    public class LightScheduler : UniversalScheduler
    {
        IObjects _objects;

        public LightScheduler(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        /// <summary>
        /// This hides the base Slots, so code that reaches this object as a UniversalScheduler sees
        /// the base array, not this one.
        /// </summary>
        public new LightSchedulerSlot[] Slots { get; protected set; } = new LightSchedulerSlot[0];

        /// <summary>
        /// Example: with 2 slots and 5 values the array becomes 4 long, slots 1 and 2 are kept, and
        /// new slots get indexes 3 and 4. With an equal count the array is left alone, so slot
        /// objects persist across updates.
        /// </summary>
        public override void Set(string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState, object[] values)
        {
            // The same rule as in UniversalScheduler: Values[0] is not a slot, slots are kept by position.
            if (Slots.Length != values.Length - 1)
                Slots = values.Skip(1).Select((v, i) => i < Slots.Length ? Slots[i] : new LightSchedulerSlot(this, i + 1)).ToArray();
            base.Set(name, type, enabled, state, dataState, values);
        }

        public override void SetObjectRepository(IObjects objects)
        {
            // Kept for SetSlotAsync; until this is called the field is null.
            _objects = objects;
            base.SetObjectRepository(objects);
        }

        public async Task SetSlotAsync(LightSchedulerSlot slot, RoomLightModusType type, WeekDays weekDays, TimeSpan timeOfDay, bool isOccupied)
        {
            // The slot itself is not changed here; it changes only when the repository's answer
            // comes back through Set.
            await _objects.SetLightSchedulerSlotAsync(slot, type, weekDays, timeOfDay, isOccupied).ConfigureAwait(false);
        }
    }

    public class ThermostatScheduler : UniversalScheduler
    {
        IObjects _objects;

        public ThermostatScheduler(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        /// <summary>
        /// Hides the base Slots, as in LightScheduler.
        /// </summary>
        public new ThermostatSchedulerSlot[] Slots { get; protected set; } = new ThermostatSchedulerSlot[0];

        public override void Set(string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState, object[] values)
        {
            // The same rule as in UniversalScheduler: Values[0] is not a slot, slots are kept by position.
            if (Slots.Length != values.Length - 1)
                Slots = values.Skip(1).Select((v, i) => i < Slots.Length ? Slots[i] : new ThermostatSchedulerSlot(this, i + 1)).ToArray();
            base.Set(name, type, enabled, state, dataState, values);
        }

        public override void SetObjectRepository(IObjects objects)
        {
            // Kept for SetSlotAsync, which needs this call first.
            _objects = objects;
            base.SetObjectRepository(objects);
        }

        public async Task SetSlotAsync(ThermostatSchedulerSlot slot, ThermostatModusType type, WeekDays weekDays, TimeSpan timeOfDay, bool isOccupied)
        {
            await _objects.SetThermostatSchedulerSlotAsync(slot, type, weekDays, timeOfDay, isOccupied).ConfigureAwait(false);
        }
    }
}
