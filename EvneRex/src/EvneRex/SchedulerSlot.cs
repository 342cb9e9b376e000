/*
 * Gives one read interface over three kinds of scheduler slot, choosing which wrapped slot to read
 * from the ManagementType fixed at construction. Each getter switches on that type: Lights reads
 * LightSlot, Blinds reads BlindSlot and Thermostat reads ThermostatSlot. Any other type falls to
 * the default branch and returns null or 0. The getters dereference the chosen slot without a null
 * check, so the caller must supply the slot that matches the type.
 */
using System;
using Veltelio;
using EvneRex.Views;

namespace EvneRex
{
    public class SchedulerSlot
    {
        ManagementType managementType;

        LightSchedulerSlot LightSlot { get; set; }
        ThermostatSchedulerSlot ThermostatSlot { get; set; }
        /// <summary>
        /// For ManagementType.Blinds, this UniversalSchedulerSlot is the slot every getter reads.
        /// </summary>
        UniversalSchedulerSlot BlindSlot { get; set; }

        /// <summary>
        /// Every slot argument defaults to null. Only the one matching managementType is ever read.
        /// </summary>
        public SchedulerSlot(
            ManagementType managementType,
            LightSchedulerSlot LightSlot = null,
            ThermostatSchedulerSlot ThermostatSlot = null,
            UniversalSchedulerSlot BlindSlot = null)
        {
            this.managementType = managementType;

            this.LightSlot = LightSlot;
            this.ThermostatSlot = ThermostatSlot;
            this.BlindSlot = BlindSlot;
        }

        /// <summary>
        /// Returns null from the default branch, for any management type other than the three
        /// handled.
        /// </summary>
        public TimeSpan? GetTimeOfDay()
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    return LightSlot.TimeOfDay;
                case ManagementType.Blinds:
                    return BlindSlot.TimeOfDay;
                case ManagementType.Thermostat:
                    return ThermostatSlot.TimeOfDay;
                default:
                    return null;
            }
        }

        public WeekDays? GetWeekDays()
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    return LightSlot.WeekDays;
                case ManagementType.Blinds:
                    return BlindSlot.WeekDays;
                case ManagementType.Thermostat:
                    return ThermostatSlot.WeekDays;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Light and thermostat modus enums are cast to int so callers handle all kinds alike. For
        /// blinds, a null RawModusType becomes 0, the same value an unhandled type returns, so 0
        /// alone cannot tell those cases apart.
        /// </summary>
        public int GetModusType()
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    return (int)LightSlot.RoomLightModusType;
                case ManagementType.Blinds:
                    return BlindSlot.RawModusType ?? 0;
                case ManagementType.Thermostat:
                    return (int)ThermostatSlot.ThermostatModusType;
                default:
                    return 0;
            }
        }

        public int GetIndex()
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    return LightSlot.Index;
                case ManagementType.Blinds:
                    return BlindSlot.Index;
                case ManagementType.Thermostat:
                    return ThermostatSlot.Index;
                default:
                    return 0;
            }
        }
    }
}
