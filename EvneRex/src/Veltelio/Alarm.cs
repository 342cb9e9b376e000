using System;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    public delegate void AlarmEventHandler(object sender, AlarmEventArgs e);

    public class AlarmEventArgs : EventArgs
    {
        public AlarmEventArgs(Alarm alarm)
        {
            Alarm = alarm;
        }

        public Alarm Alarm { get; protected set; }
    }

    /// <summary>
    /// An alarm object; its first value is the alarm state code, null until one is received.
    /// </summary>
    public class Alarm : ControllerObject
    {
        public Alarm(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public AlarmStateCodes? Status => GetDouble(0) is double d ? (AlarmStateCodes?)(int)d : null;
    }

    /// <summary>
    /// The countdown of an alarm: its first value is the remaining interval, -1 when aborted.
    /// </summary>
    public class AlarmCountdown : ControllerObject
    {
        public AlarmCountdown(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public Alarm Alarm { get; set; }

        public int Interval => (int)(GetDouble(0) ?? 0);
    }

    public enum BatteryStatus
    {
        Unknown,
        Charging,
        Discharging,
        Full,
        NotCharging
    }
}
