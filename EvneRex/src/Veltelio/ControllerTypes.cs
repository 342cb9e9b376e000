using System;

namespace Veltelio
{
    public delegate void EventReceivedEventHandler(object sender, EventReceivedEventArgs e);
    public delegate void AlarmReceivedEventHandler(object sender, AlarmReceivedEventArgs e);

    public class ControllerClientException : Exception
    {
        public ControllerClientException(string message) : base(message)
        {
        }
    }

    public enum DiscoveredDeviceType
    {
        Sonos,
        HueGateway
    }

    /// <summary>
    /// How long ProjectData.NewProfileAsync waits, in seconds, before a new profile is taken up.
    /// </summary>
    public static class RefreshIntent
    {
        public const int All = 5;
    }

    /// <summary>
    /// Event kinds the traffic server names in its lines.
    /// </summary>
    public enum EventModel
    {
        NudgeEventChangedNotification
    }

    /// <summary>
    /// Kinds of debug messages, as bits of the console's log switch.
    /// </summary>
    [Flags]
    public enum DebugOptions
    {
        None = 0,
        Active = 1,
        Api = 2,
        App = 4,
        Cmd = 8,
        Live = 16,
        Sip = 32,
        Socket = 64
    }
}
