using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Veltelio.UnityWebService.Client;
using Veltelio.Util;

namespace Veltelio
{
    /// <summary>
    /// Keeps the controller objects by id and turns subscriptions and commands into controller lines:
    /// <code>
    /// d_obj &lt;id&gt;                         subscribe; the controller answers with the SSN line of the object
    /// x_act &lt;actionId&gt; [arg ...]        run an action; numbers invariant, text in double quotes
    /// x_state &lt;actionId&gt; &lt;state&gt;        run an action with a state
    /// e_obj &lt;id&gt; &lt;0|1&gt;                 disable / enable an object
    /// w_slot &lt;schedulerId&gt; &lt;index&gt; &lt;word&gt; write a scheduler slot: the word in hex,
    ///                                weekdays &lt;&lt; 20 | minutes after midnight &lt;&lt; 8 | modus &lt;&lt; 4 | occupied
    /// sonos_discovery &lt;0|1&gt;, sonos_show
    /// </code>
    /// A command changes the object on the controller, which then sends its RSN line.
    /// </summary>
    public class ControllerObjectsRepository : IObjects
    {
        readonly Func<string, Task> _write;
        readonly bool _readOnly;

        public ControllerObjectsRepository(Func<string, Task> write, bool readOnly)
        {
            _write = write;
            _readOnly = readOnly;
        }

        public Dictionary<int, HashSet<ControllerObject>> Data { get; } = new Dictionary<int, HashSet<ControllerObject>>();

        public event AlarmEventHandler AlarmTriggered;
        public event AlarmEventHandler AlarmCancelled;
        public event AlarmEventHandler AlarmCountdownAborted;
        public event AlarmEventHandler AlarmCountdown;

        public void RegisterObject(ControllerObject obj)
        {
            bool added;
            lock (Data)
            {
                if (!Data.TryGetValue((int)obj.Id, out var set))
                    Data[(int)obj.Id] = set = new HashSet<ControllerObject>();
                added = set.Add(obj);
            }
            obj.SetObjectRepository(this);
            if (added && obj is Alarm alarm)
                alarm.Update += (sender, e) => OnAlarmUpdate(alarm);
            else if (added && obj is AlarmCountdown countdown)
                countdown.Update += (sender, e) => OnAlarmCountdownUpdate(countdown);
        }

        readonly Dictionary<Alarm, AlarmStateCodes?> _alarmStatuses = new Dictionary<Alarm, AlarmStateCodes?>();

        /// <summary>
        /// A change of an alarm's status to a positive one raises AlarmTriggered, a change to
        /// Inactive from a known status AlarmCancelled; repeated states raise nothing.
        /// </summary>
        void OnAlarmUpdate(Alarm alarm)
        {
            AlarmStateCodes? oldStatus;
            var newStatus = alarm.Status;
            lock (_alarmStatuses)
            {
                _alarmStatuses.TryGetValue(alarm, out oldStatus);
                _alarmStatuses[alarm] = newStatus;
            }
            if (oldStatus == newStatus)
                return;
            if ((int?)newStatus > 0)
                AlarmTriggered?.Invoke(this, new AlarmEventArgs(alarm));
            else if (newStatus == AlarmStateCodes.Inactive && oldStatus != null)
                AlarmCancelled?.Invoke(this, new AlarmEventArgs(alarm));
        }

        /// <summary>A positive interval is a tick of the countdown, -1 an aborted one.</summary>
        void OnAlarmCountdownUpdate(AlarmCountdown countdown)
        {
            if (0 < countdown.Interval)
                AlarmCountdown?.Invoke(this, new AlarmEventArgs(countdown.Alarm));
            else if (countdown.Interval == -1)
                AlarmCountdownAborted?.Invoke(this, new AlarmEventArgs(countdown.Alarm));
        }

        public async Task RegisterAndSubscribeToObjectAsync(ControllerObject obj, bool isUseStatus = false)
        {
            RegisterObject(obj);
            obj.DataState |= ControllerObjectDataState.Requested;
            await _write("d_obj " + ((int)obj.Id).ToInvariantString()).ConfigureAwait(false);
        }

        public async Task RegisterAndSubscribeToObjectsAsync(IEnumerable<ControllerObject> objects)
        {
            foreach (var obj in objects)
                await RegisterAndSubscribeToObjectAsync(obj).ConfigureAwait(false);
        }

        public void UnsubscribeAll()
        {
            lock (Data)
                Data.Clear();
        }

        /// <summary>
        /// After a (re)connect every registered object is asked for again.
        /// </summary>
        public void OnConnectionStateChanged(ControllerClient.ControllerClientConnectionState to)
        {
            if (to != ControllerClient.ControllerClientConnectionState.Connected)
                return;
            List<int> ids;
            lock (Data)
                ids = Data.Keys.ToList();
            foreach (var id in ids)
                _write("d_obj " + id.ToInvariantString());
        }

        public async Task InvokeAsync(ControllerAction function, params object[] arguments)
        {
            var line = "x_act " + function.Id.ToInvariantString();
            foreach (var argument in arguments ?? new object[0])
                line += " " + FormatArgument(argument);
            await SendCommandAsync(line).ConfigureAwait(false);
        }

        public async Task InvokeStateAsync(ControllerAction function, int state)
        {
            await SendCommandAsync("x_state " + function.Id.ToInvariantString() + " " + state.ToInvariantString()).ConfigureAwait(false);
        }

        public async Task SetEnableAsync(ControllerObject obj, bool value)
        {
            await SendCommandAsync("e_obj " + ((int)obj.Id).ToInvariantString() + (value ? " 1" : " 0")).ConfigureAwait(false);
        }

        public async Task SetThermostatSchedulerSlotAsync(ThermostatSchedulerSlot slot, ThermostatModusType type, WeekDays weekDays, TimeSpan timeAfterMidnight, bool isOccupied)
        {
            await SetUniversalSchedulerSlotAsync(slot, (int)type, weekDays, timeAfterMidnight, isOccupied).ConfigureAwait(false);
        }

        public async Task SetLightSchedulerSlotAsync(LightSchedulerSlot slot, RoomLightModusType type, WeekDays weekDays, TimeSpan timeAfterMidnight, bool isOccupied)
        {
            await SetUniversalSchedulerSlotAsync(slot, (int)type, weekDays, timeAfterMidnight, isOccupied).ConfigureAwait(false);
        }

        public async Task SetUniversalSchedulerSlotAsync(UniversalSchedulerSlot slot, IModusType type, WeekDays weekDays, TimeSpan timeAfterMidnight, bool isOccupied)
        {
            await SetUniversalSchedulerSlotAsync(slot, type.GetRawValue(), weekDays, timeAfterMidnight, isOccupied).ConfigureAwait(false);
        }

        async Task SetUniversalSchedulerSlotAsync(UniversalSchedulerSlot slot, int modus, WeekDays weekDays, TimeSpan timeAfterMidnight, bool isOccupied)
        {
            var word = ((int)weekDays << 20) | (((int)timeAfterMidnight.TotalMinutes & 0xFFF) << 8) | ((modus & 0xF) << 4) | (isOccupied ? 1 : 0);
            await SendCommandAsync("w_slot " + ((int)slot.Scheduler.Id).ToInvariantString() + " " + slot.Index.ToInvariantString() + " " + word.ToString("X", CultureInfo.InvariantCulture)).ConfigureAwait(false);
        }

        public async Task SetEnableSonosDiscoveryAsync(bool value)
        {
            await SendCommandAsync("sonos_discovery " + (value ? "1" : "0")).ConfigureAwait(false);
        }

        public async Task ShowSonosModulesAsync()
        {
            await SendCommandAsync("sonos_show").ConfigureAwait(false);
        }

        /// <summary>
        /// A read-only client sends no commands.
        /// </summary>
        async Task SendCommandAsync(string line)
        {
            if (_readOnly)
                return;
            await _write(line).ConfigureAwait(false);
        }

        static string FormatArgument(object argument)
        {
            switch (argument)
            {
                case string s:
                    return "\"" + s + "\"";
                case bool b:
                    return b ? "1" : "0";
                case Enum e:
                    return Convert.ToInt32(e).ToInvariantString();
                default:
                    return Convert.ToString(argument, CultureInfo.InvariantCulture);
            }
        }
    }
}
