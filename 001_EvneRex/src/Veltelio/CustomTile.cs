using System;
using System.Collections.Generic;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// A tile the installer designed: a grid of elements, each working controller objects and actions by their short ids.
    /// </summary>
    public class CustomTile
    {
        public Guid TileId { get; set; }
        public string Name { get; set; }
        public List<TileElementSetup> Elements { get; set; } = new List<TileElementSetup>();
    }

    public class TileElementSetup
    {
        public enum ElementType
        {
            StaticText,
            MacroAction,
            Relay,
            MemoryText,
            MemoryGroup,
            MemorySlider,
            MemoryString,
            MemoryStringTable
        }

        public ElementType Type { get; set; }
        public string Name { get; set; }
        public string Option { get; set; }
        public string Image { get; set; }
        public int GridPos { get; set; }
        public int HAlignment { get; set; }
        public int VAlignment { get; set; }
        public int[] ShortIds { get; set; }
    }

    /// <summary>
    /// A calendar entry of a GoogleTimer.
    /// </summary>
    public class GoogleTimerSlot
    {
        public GoogleTimerSlot(GoogleTimer timer, int index)
        {
            Timer = timer;
            Index = index;
        }

        public GoogleTimer Timer { get; protected set; }
        public int Index { get; protected set; }
    }

    public class SipDevice
    {
        public SipDevice(string deviceName, string deviceSecret, string sipServerHost, string sipServerPort, SipTransport transport)
        {
            DeviceName = deviceName;
            DeviceSecret = deviceSecret;
            SipServerHost = sipServerHost;
            SipServerPort = sipServerPort;
            Transport = transport;
        }

        public string DeviceName { get; set; }
        public string DeviceSecret { get; set; }
        public string SipServerHost { get; set; }
        public string SipServerPort { get; set; }
        public SipTransport Transport { get; set; }
    }
}
