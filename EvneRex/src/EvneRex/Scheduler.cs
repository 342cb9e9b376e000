/*
 * Wraps up to three typed schedulers (lights, blinds, thermostat) and forwards every call to the
 * one that matches the current management type. Each public method switches on managementType,
 * reads or changes that scheduler's Slots, Enabled flag or Update event, and ignores the other
 * two. The slot methods take a rule, pick a slot by occupancy and Index, parse a time from the
 * rule's first non-blank Days entry, and start SetSlotAsync without awaiting it. GetSlots wraps
 * the occupied slots in SchedulerSlot objects through the ConvertFrom overloads. Callers should
 * check IsSchedulerNull or IsSchedulerOrSlotsNull first, because most methods dereference the
 * chosen scheduler and its Slots without a guard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veltelio;
using EvneRex.Views;

namespace EvneRex
{
    /// <summary>
    /// Wraps the light, blind and thermostat schedulers behind one set of calls, picking the one
    /// given by managementType.
    /// </summary>
    public class Scheduler
    {
        /// <summary>
        /// Public and writable, so changing it sends every later call to a different scheduler; a
        /// handler added by SubscribeTo stays on the old scheduler, and UnsubscribeFrom would then
        /// act on the new one.
        /// </summary>
        public ManagementType managementType;

        /// <summary>
        /// Each of these may be null; only the one matching managementType is ever read, so the
        /// other two can stay null.
        /// </summary>
        public ThermostatScheduler thermostatScheduler;
        public LightScheduler lightScheduler;
        public UBlindsScheduler blindScheduler;

        /// <summary>
        /// Only the matching scheduler needs to be supplied, e.g. new
        /// Scheduler(ManagementType.Blinds, blindScheduler: b) leaves the light and thermostat
        /// fields null.
        /// </summary>
        public Scheduler(ManagementType managementType, ThermostatScheduler thermostatScheduler = null, LightScheduler lightScheduler = null, UBlindsScheduler blindScheduler = null)
        {
            this.managementType = managementType;
            this.thermostatScheduler = thermostatScheduler;
            this.lightScheduler = lightScheduler;
            this.blindScheduler = blindScheduler;
        }

        /// <summary>
        /// Unknown management types count as having no scheduler.
        /// </summary>
        public bool IsSchedulerNull()
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    return lightScheduler == null;
                case ManagementType.Blinds:
                    return blindScheduler == null;
                case ManagementType.Thermostat:
                    return thermostatScheduler == null;
                default:
                    // A type with no case here has no scheduler to use, so it reports true.
                    return true;
            }
        }

        /// <summary>
        /// Stricter than IsSchedulerNull: the null-conditional turns both a missing scheduler and a
        /// missing Slots list into true, and GetSlots and the three slot-writing methods read Slots
        /// without their own check.
        /// </summary>
        public bool IsSchedulerOrSlotsNull()
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    return lightScheduler?.Slots == null;
                case ManagementType.Blinds:
                    return blindScheduler?.Slots == null;
                case ManagementType.Thermostat:
                    return thermostatScheduler?.Slots == null;
                default:
                    return true;
            }
        }
        /// <summary>
        /// The registration task is started but not awaited, so failures are not seen by the
        /// caller.
        /// </summary>
        public void RegisterTo(MultiplexingControllerClientManager client)
        {
            // A null client makes the ?. skip the call, and a type with no case registers nothing;
            // neither case raises an error.
            switch (managementType)
            {
                case ManagementType.Lights:
                    // ConfigureAwait(false) on a task that is never awaited has no effect; the
                    // registration runs on its own.
                    client?.RegisterAndSubscribeToObjectAsync(lightScheduler, false).ConfigureAwait(false);
                    break;
                case ManagementType.Blinds:
                    client?.RegisterAndSubscribeToObjectAsync(blindScheduler, false).ConfigureAwait(false);
                    break;
                case ManagementType.Thermostat:
                    client?.RegisterAndSubscribeToObjectAsync(thermostatScheduler, false).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Throws NullReferenceException if the scheduler for the current type is null; check
        /// IsSchedulerNull first.
        /// </summary>
        public void SubscribeTo(UpdateEventHandler update)
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    lightScheduler.Update += update;
                    break;
                case ManagementType.Blinds:
                    blindScheduler.Update += update;
                    break;
                case ManagementType.Thermostat:
                    thermostatScheduler.Update += update;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the handler from the scheduler selected now, so it only undoes SubscribeTo while
        /// managementType still has the value it had then; it throws on a null scheduler just like
        /// SubscribeTo.
        /// </summary>
        public void UnsubscribeFrom(UpdateEventHandler update)
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    lightScheduler.Update -= update;
                    break;
                case ManagementType.Blinds:
                    blindScheduler.Update -= update;
                    break;
                case ManagementType.Thermostat:
                    thermostatScheduler.Update -= update;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the scheduler's Enabled value as it is now, with no null guard; types with no case
        /// report false.
        /// </summary>
        public bool IsEnabled()
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    return lightScheduler.Enabled;
                case ManagementType.Blinds:
                    return blindScheduler.Enabled;
                case ManagementType.Thermostat:
                    return thermostatScheduler.Enabled;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Starts the change without waiting for it, so IsEnabled may still return the old value
        /// right after this call.
        /// </summary>
        public void EnableAsync()
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    lightScheduler.EnableAsync().ConfigureAwait(false);
                    break;
                case ManagementType.Blinds:
                    blindScheduler.EnableAsync().ConfigureAwait(false);
                    break;
                case ManagementType.Thermostat:
                    thermostatScheduler.EnableAsync().ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Mirrors EnableAsync: the change is started without being awaited, and a type with no
        /// case does nothing.
        /// </summary>
        public void DisableAsync()
        {
            switch (managementType)
            {
                case ManagementType.Lights:
                    lightScheduler.DisableAsync().ConfigureAwait(false);
                    break;
                case ManagementType.Blinds:
                    blindScheduler.DisableAsync().ConfigureAwait(false);
                    break;
                case ManagementType.Thermostat:
                    thermostatScheduler.DisableAsync().ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Deleting reuses SetSlotAsync with its last argument set to false, keeping the rule's
        /// type, days and time.
        /// </summary>
        public void DeleteSlotFromServer(Rule deleteRule)
        {
            // The first non-blank entry of Days is read as "HH:mm", e.g. "07:30" becomes 7 h 30
            // min. A rule with no such entry frees its slot with the time 00:00.
            string[] timeSlot = deleteRule.Days
                .Where(d => !string.IsNullOrWhiteSpace(d))
                .FirstOrDefault()
                ?.Split(':') ?? new[] { "0", "0" };

            // The time has already been parsed before this switch, so a malformed entry throws
            // even for a type that sends nothing.
            switch (managementType)
            {
                case ManagementType.Lights:
                    // Only an occupied slot whose Index matches the rule is affected; if none
                    // matches, null is passed on.
                    var deleteLightSchedulerSlot = lightScheduler.Slots
                        .Where(s => s.IsOccupied == true && s.Index == deleteRule.Index)
                        .FirstOrDefault();

                    // The last argument false marks the slot to be cleared; the modus type,
                    // weekdays and time still come from the rule being deleted.
                    lightScheduler.SetSlotAsync(
                      deleteLightSchedulerSlot,
                      (RoomLightModusType)deleteRule.Type,
                      HeatHelper.GetWeekDays(deleteRule.Days),
                      new TimeSpan(Int32.Parse(timeSlot[0]), Int32.Parse(timeSlot[1]), 0),
                      false).ConfigureAwait(false);
                    break;

                case ManagementType.Blinds:
                    var deleteBlindsSchedulerSlot = blindScheduler.Slots
                        .Where(s => s.IsOccupied == true && s.Index == deleteRule.Index)
                        .FirstOrDefault();

                    // Blinds wrap the rule's Type in a BlindsModus object, while lights and
                    // thermostat cast Type straight to their own modus enum.
                    blindScheduler.SetSlotAsync(
                        deleteBlindsSchedulerSlot,
                        new BlindsModus((BlindsModusType) deleteRule.Type),
                        HeatHelper.GetWeekDays(deleteRule.Days),
                        new TimeSpan(Int32.Parse(timeSlot[0]), Int32.Parse(timeSlot[1]), 0),
                      false).ConfigureAwait(false);
                    break;

                case ManagementType.Thermostat:
                    // Same lookup as for lights: the first occupied slot with the rule's Index, or
                    // null when none matches.
                    var deleteThermostatSchedulerSlot = thermostatScheduler.Slots
                        .Where(s => s.IsOccupied == true && s.Index == deleteRule.Index)
                        .FirstOrDefault();

                    thermostatScheduler.SetSlotAsync(
                      deleteThermostatSchedulerSlot,
                      (ThermostatModusType) deleteRule.Type,
                      HeatHelper.GetWeekDays(deleteRule.Days),
                      new TimeSpan(Int32.Parse(timeSlot[0]), Int32.Parse(timeSlot[1]), 0),
                      false).ConfigureAwait(false);
                    break;

                default:
                    break;
            }
        }

        public void ChangeSlotInServer(Rule changeRule)
        {
            // Same "HH:mm" rule as for deleting, but a rule with no time is ignored.
            string timeSlot = changeRule.Days
                .Where(d => !string.IsNullOrWhiteSpace(d))
                .FirstOrDefault();
            // FirstOrDefault returns null only when no Days entry is non-blank, so in practice
            // this check only catches null.
            if (string.IsNullOrEmpty(timeSlot))
            {
                return;
            }

            // For example "18:05" splits into "18" and "05" and becomes TimeSpan 18:05:00. An
            // entry without ':' has no second part, so reading index 1 throws
            // IndexOutOfRangeException, and a non-numeric part makes Int32.Parse throw
            // FormatException, both before anything is sent.
            string[] stringTimeSlot = timeSlot.Split(':');

            switch (managementType)
            {
                case ManagementType.Lights:
                    // A change overwrites the occupied slot that has the same Index as the rule;
                    // if none matches, null is passed, as when deleting.
                    var changeLightSchedulerSlot = lightScheduler.Slots
                        .Where(s => s.IsOccupied == true && s.Index == changeRule.Index)
                        .FirstOrDefault();

                    // The last argument true keeps the slot in use with the rule's new type, days
                    // and time.
                    lightScheduler.SetSlotAsync(
                      changeLightSchedulerSlot,
                      (RoomLightModusType)changeRule.Type,
                      HeatHelper.GetWeekDays(changeRule.Days),
                      new TimeSpan(Int32.Parse(stringTimeSlot[0]), Int32.Parse(stringTimeSlot[1]), 0),
                      true).ConfigureAwait(false);
                    break;

                case ManagementType.Blinds:
                    var changeBlindsSchedulerSlot = blindScheduler.Slots
                        .Where(s => s.IsOccupied == true && s.Index == changeRule.Index)
                        .FirstOrDefault();

                    // Same write as for lights, with the rule's Type wrapped in a BlindsModus.
                    blindScheduler.SetSlotAsync(
                        changeBlindsSchedulerSlot,
                        new BlindsModus((BlindsModusType) changeRule.Type),
                        HeatHelper.GetWeekDays(changeRule.Days),
                        new TimeSpan(Int32.Parse(stringTimeSlot[0]), Int32.Parse(stringTimeSlot[1]), 0),
                        true).ConfigureAwait(false);
                    break;

                case ManagementType.Thermostat:
                    var changeThermostatSchedulerSlot = thermostatScheduler.Slots
                        .Where(s => s.IsOccupied == true && s.Index == changeRule.Index)
                        .FirstOrDefault();

                    // Thermostat rules cast Type to ThermostatModusType; otherwise the call
                    // matches the other two.
                    thermostatScheduler.SetSlotAsync(
                      changeThermostatSchedulerSlot,
                      (ThermostatModusType) changeRule.Type,
                      HeatHelper.GetWeekDays(changeRule.Days),
                      new TimeSpan(Int32.Parse(stringTimeSlot[0]), Int32.Parse(stringTimeSlot[1]), 0),
                      true).ConfigureAwait(false);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true when nothing was sent, because the rule has no time or no free slot is
        /// left; returns false otherwise.
        /// </summary>
        public bool AddSlotToServer(Rule addRule)
        {
            string timeSlot = addRule.Days
                .Where(d => !string.IsNullOrWhiteSpace(d))
                .FirstOrDefault();

            if (string.IsNullOrEmpty(timeSlot))
            {
                // True here means nothing was sent, the same result as when no slot is free.
                return true;
            }

            string[] stringTimeSlot = timeSlot.Split(':');

            switch (managementType)
            {
                case ManagementType.Lights:
                    // Takes the first free slot, so new rules fill slots in list order.
                    var lightSchedulerSlot = lightScheduler.Slots
                        .Where(s => s.IsOccupied == false)
                        .FirstOrDefault();
                    // All light slots are occupied, so the rule cannot be stored and true is
                    // returned.
                    if (lightSchedulerSlot == null)
                    {
                        return true;
                    }
                    lightScheduler.SetSlotAsync(
                      lightSchedulerSlot,
                      (RoomLightModusType)addRule.Type,
                      HeatHelper.GetWeekDays(addRule.Days),
                      new TimeSpan(Int32.Parse(stringTimeSlot[0]), Int32.Parse(stringTimeSlot[1]), 0),
                      true).ConfigureAwait(false);
                    break;

                case ManagementType.Blinds:
                    // Blinds use the same rule: the first slot in list order that is not occupied.
                    var blindsSchedulerSlot = blindScheduler.Slots
                        .Where(s => s.IsOccupied == false)
                        .FirstOrDefault();
                    if (blindsSchedulerSlot == null)
                    {
                        return true;
                    }
                    blindScheduler.SetSlotAsync(
                        blindsSchedulerSlot,
                        new BlindsModus((BlindsModusType)addRule.Type),
                        HeatHelper.GetWeekDays(addRule.Days),
                        new TimeSpan(Int32.Parse(stringTimeSlot[0]), Int32.Parse(stringTimeSlot[1]), 0),
                        true).ConfigureAwait(false);
                    break;

                case ManagementType.Thermostat:
                    // Thermostat slots are chosen the same way; when none is free, true is
                    // returned below.
                    var thermostatSchedulerSlot = thermostatScheduler.Slots
                        .Where(s => s.IsOccupied == false)
                        .FirstOrDefault();

                    if (thermostatSchedulerSlot == null)
                    {
                        return true;
                    }
                    thermostatScheduler.SetSlotAsync(
                      thermostatSchedulerSlot,
                      (ThermostatModusType)addRule.Type,
                      HeatHelper.GetWeekDays(addRule.Days),
                      new TimeSpan(Int32.Parse(stringTimeSlot[0]), Int32.Parse(stringTimeSlot[1]), 0),
                      true).ConfigureAwait(false);
                    break;

                default:
                    break;
            }

            // This only means a write was started; since SetSlotAsync is not awaited, false says
            // nothing about whether the server accepted it.
            return false;
        }

        /// <summary>
        /// Returns only occupied slots, sorted by time of day, so the order follows the day rather
        /// than the slot index.
        /// </summary>
        public List<SchedulerSlot> GetSlots()
        {
            // Throws if the chosen scheduler or its Slots is null. OrderBy is a stable sort, so
            // two slots with the same TimeOfDay keep their order from the Slots list.
            switch (managementType)
            {
                case ManagementType.Lights:
                    return ConvertFrom(lightScheduler.Slots
                        .Where(s => s.IsOccupied == true)
                        .OrderBy(s => s.TimeOfDay)
                        .ToList());
                case ManagementType.Blinds:
                    return ConvertFrom(blindScheduler.Slots
                        .Where(s => s.IsOccupied == true)
                        .OrderBy(s => s.TimeOfDay)
                        .ToList());
                case ManagementType.Thermostat:
                    return ConvertFrom(thermostatScheduler.Slots
                        .Where(s => s.IsOccupied == true)
                        .OrderBy(s => s.TimeOfDay)
                        .ToList());
                default:
                    // A type with no case gets an empty list rather than null, so callers can
                    // enumerate the result without checking.
                    return new List<SchedulerSlot>();
            }
        }

        /// <summary>
        /// Which ConvertFrom overload runs is decided at compile time by the element type of the
        /// list passed in; each one tags every slot with the current managementType and passes it
        /// under its own named argument.
        /// </summary>
        List<SchedulerSlot> ConvertFrom(List<LightSchedulerSlot> lightSlots)
        {
            List<SchedulerSlot> slots = new List<SchedulerSlot>();
            // The returned list is new on every call, but each SchedulerSlot wraps the scheduler's
            // own slot object.
            lightSlots.ForEach(s => slots.Add(new SchedulerSlot(managementType, LightSlot: s)));
            return slots;
        }

        List<SchedulerSlot> ConvertFrom(List<ThermostatSchedulerSlot> thermostatSlots)
        {
            List<SchedulerSlot> slots = new List<SchedulerSlot>();
            // Thermostat slots go into the ThermostatSlot argument, so the wrapper knows which of
            // its slot references is filled.
            thermostatSlots.ForEach(s => slots.Add(new SchedulerSlot(managementType, ThermostatSlot: s)));
            return slots;
        }

        List<SchedulerSlot> ConvertFrom(List<UniversalSchedulerSlot> blindSlots)
        {
            List<SchedulerSlot> slots = new List<SchedulerSlot>();
            // Blind slots go into the BlindSlot argument; list order is kept, so the time-of-day
            // sort from GetSlots survives the conversion.
            blindSlots.ForEach(s => slots.Add(new SchedulerSlot(managementType, BlindSlot: s)));
            return slots;
        }
    }
}
