/*
 * Holds plain data types: a custom tile with its element setups, a calendar entry read from a
 * GoogleTimer, and the connection details of a SIP device. GoogleTimerSlot stores no text of its
 * own. Each of its properties reads the timer's Values at Index again, splits that value on spaces
 * and picks one field, so it always shows the timer's latest values.
 */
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
        /// <summary>The name of the tile's background image in the project's files.</summary>
        public string Image { get; set; }
        public List<TileElementSetup> Elements { get; set; } = new List<TileElementSetup>();
    }

    /// <summary>
    /// One element of a CustomTile: its kind, its place in the tile's grid, its alignment and the
    /// short ids it works.
    /// </summary>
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
    /// A calendar entry of a GoogleTimer, read from the timer's value at Index.
    /// </summary>
    public class GoogleTimerSlot
    {
        /// <summary>
        /// Only the timer and the index are kept; nothing is read until a property is asked for.
        /// </summary>
        public GoogleTimerSlot(GoogleTimer timer, int index)
        {
            Timer = timer;
            Index = index;
        }

        public GoogleTimer Timer { get; protected set; }
        public int Index { get; protected set; }

        /// <summary>
        /// The '~' characters that stand for spaces become spaces again; any quotes around the
        /// field are left in place.
        /// </summary>
        public string Description => Field(0)?.Replace('~', ' ');
        public string LongStartDate => Field(1);
        public string ShortStartDate => Field(2);
        public string ShortStartTime => Field(3);
        public string ShortEndTime => Field(4);
        public string StartDayOfWeek => Field(5);

        /// <summary>
        /// Returns null when Values is null, when Index is past the end, when the value is not a
        /// string, or when there are too few fields. For example, with the value "a b c", Field(1)
        /// gives "b" and Field(5) gives null.
        /// </summary>
        string Field(int field)
        {
            var fields = (Timer.Values != null && Index < Timer.Values.Length ? Timer.Values[Index] as string : null)?.Split(' ');
            return fields != null && field < fields.Length ? fields[field] : null;
        }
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
