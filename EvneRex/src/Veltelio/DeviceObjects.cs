using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Veltelio
{
    public enum BinaryInputType
    {
        Input,
        Unit,
        Watt,
        OutputStatus
    }

    public enum CarChargerType
    {
        Unknown = 0,
        Startup = 1,
        NotReady = 2,
        Ready = 3,
        Charging = 4,
        Error = 5,
        Interrupted = 6
    }

    /// <summary>A memory a tile sets through its SetAction (e.g. with a slider).</summary>
    public class ControllerObjectAction : ControllerObject
    {
        public ControllerObjectAction(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public SetControllerAction SetAction { get; set; }
    }

    /// <summary>A macro the user starts from a tile.</summary>
    public class MacroControllerObjectAction : ControllerObject
    {
        public MacroControllerObjectAction(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        [Newtonsoft.Json.JsonConstructor] // the favourite macro tile keeps its macros in the preferences
        public MacroControllerObjectAction(long id, string name, string friendlyName, string imageName, string properties) : base(id, name, friendlyName)
        {
            ImageName = imageName;
            Properties = properties;
        }

        public ControllerAction Action { get; set; }
        public string ImageName { get; set; }
        public string Properties { get; set; }

        public Task InvokeAsync() => RunAsync(Action);
    }

    /// <summary>
    /// A status input or output: its first value is on (non-zero) or off, or a measured number for
    /// the Unit and Watt kinds. A delayed output has a Delay object with the timer and the countdown.
    /// </summary>
    public class BinaryInput : ControllerObject
    {
        public BinaryInput(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public BinaryInputType BinaryInputType { get; set; }
        public string SubType { get; set; }
        public bool IsNotShow { get; set; }
        /// <summary>"Delayed" for an output with a delay.</summary>
        public string Properties { get; set; }
        public string FunctionUnit { get; set; }
        public ControllerObject Delay { get; set; }
        public ControllerObject Timestamp { get; set; }
        public ControllerAction ActionOn { get; set; }
        public ControllerAction ActionOff { get; set; }

        public bool Value => (GetDouble(0) ?? 0) != 0;

        public double? UnitImmediateValue => GetDouble(0);

        /// <summary>The delay's timer in seconds (its first value).</summary>
        public double GetTimerValue() => Number(Delay, 0) ?? 0;

        /// <summary>The seconds left of a running delay (its second value), -1 when none runs.</summary>
        public double GetCountdownValue() => Number(Delay, 1) is double d && d >= 0 ? d : -1;

        public Task ActionOnAsync() => RunAsync(ActionOn);
        public Task ActionOffAsync() => RunAsync(ActionOff);

        static double? Number(ControllerObject obj, int index) =>
            obj?.Values != null && index < obj.Values.Length && obj.Values[index] is IConvertible c && !(c is string) ? c.ToDouble(null) : (double?)null;
    }

    /// <summary>The power meter of a zone: its value is the present power in watts.</summary>
    public class MeterReader : ControllerObject
    {
        public MeterReader(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerValue PowerCost { get; set; }
        public ControllerValue Tariff24h { get; set; }

        public double? Value => GetDouble(0);
    }

    /// <summary>A car charger: its value is its CarChargerType state; power and switch are objects of their own.</summary>
    public class CarCharger : ControllerObject
    {
        public CarCharger(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerValue ChargePower { get; set; }
        public ControllerValue ChargeOn { get; set; }
        public ControllerAction ChargeOnAction { get; set; }
        public ControllerAction ChargeOffAction { get; set; }

        public CarChargerType ChargeStateStatus => GetDouble(0) is double d && Enum.IsDefined(typeof(CarChargerType), (int)d) ? (CarChargerType)(int)d : CarChargerType.Unknown;

        public double ChargePowerValue => ChargePower == null || double.IsNaN(ChargePower.Value) ? 0 : ChargePower.Value;

        public Task ChargeOnAsync() => RunAsync(ChargeOnAction);
        public Task ChargeOffAsync() => RunAsync(ChargeOffAction);
    }

    /// <summary>The Sonos of a zone; AUX switches it to its line input.</summary>
    public class SonosAux : ControllerObject
    {
        public SonosAux(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction AuxAction { get; set; }

        public Task AuxAsync() => RunAsync(AuxAction);
    }

    /// <summary>
    /// A radio tuner: the channel playing (an index of TunerChannels) and the volume are objects of
    /// their own; a change of the channel raises the tuner's Update.
    /// </summary>
    public class Tuner : ControllerObject
    {
        ControllerValue _currentChannel;

        public Tuner(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerValue CurrentChannel
        {
            get { return _currentChannel; }
            set
            {
                _currentChannel = value;
                if (value != null)
                    value.Update += (sender, e) => OnUpdate();
            }
        }

        public ControllerValue TunerVolume { get; set; }
        public List<ControllerAction> TunerChannels { get; set; } = new List<ControllerAction>();
        public ControllerAction StartAction { get; set; }
        public ControllerAction StopAction { get; set; }
        public ControllerAction VolIncAction { get; set; }
        public ControllerAction VolDecAction { get; set; }
        public SetControllerAction SetTunerVolumeAction { get; set; }

        public double CurrentTunerChannel => CurrentChannel == null || double.IsNaN(CurrentChannel.Value) ? -1 : CurrentChannel.Value;
        public double CurrentTunerVolume => TunerVolume == null || double.IsNaN(TunerVolume.Value) ? 0 : TunerVolume.Value;

        public override void SetObjectRepository(IObjects objects)
        {
            base.SetObjectRepository(objects);
            foreach (var channel in TunerChannels)
                channel.Client = objects;
        }

        public Task TunerChannelAsync(int index) => index >= 0 && index < TunerChannels.Count ? RunAsync(TunerChannels[index]) : Task.CompletedTask;
        public Task StartActionAsync() => RunAsync(StartAction);
        public Task StopActionAsync() => RunAsync(StopAction);
        public Task VolIncAsync() => RunAsync(VolIncAction);
        public Task VolDecAsync() => RunAsync(VolDecAction);
        public Task SetTunerVolumeActionAsync(int volume) => RunAsync(SetTunerVolumeAction, volume);
    }

    /// <summary>An Apple TV worked through the controller's infrared or network commands.</summary>
    public class AppleTV : ControllerObject
    {
        public AppleTV(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction AppleTVStartAction { get; set; }
        public ControllerAction AppleTVStopAction { get; set; }
        public ControllerAction AppleTVMenuAction { get; set; }
        public ControllerAction AppleTVPlayAction { get; set; }
        public ControllerAction AppleTVMenuUpAction { get; set; }
        public ControllerAction AppleTVMenuDownAction { get; set; }
        public ControllerAction AppleTVMenuLeftAction { get; set; }
        public ControllerAction AppleTVMenuRightAction { get; set; }
        public ControllerAction AppleTVMenuOKAction { get; set; }
        public ControllerAction TVVolIncAction { get; set; }
        public ControllerAction TVVolDecAction { get; set; }

        public Task AppleTVStartAsync() => RunAsync(AppleTVStartAction);
        public Task AppleTVStopAsync() => RunAsync(AppleTVStopAction);
        public Task AppleTVMenuAsync() => RunAsync(AppleTVMenuAction);
        public Task AppleTVPlayAsync() => RunAsync(AppleTVPlayAction);
        public Task AppleTVMenuUpAsync() => RunAsync(AppleTVMenuUpAction);
        public Task AppleTVMenuDownAsync() => RunAsync(AppleTVMenuDownAction);
        public Task AppleTVMenuLeftAsync() => RunAsync(AppleTVMenuLeftAction);
        public Task AppleTVMenuRightAsync() => RunAsync(AppleTVMenuRightAction);
        public Task AppleTVMenuOKAsync() => RunAsync(AppleTVMenuOKAction);
        public Task TVVolIncAsync() => RunAsync(TVVolIncAction);
        public Task TVVolDecAsync() => RunAsync(TVVolDecAction);
    }

    /// <summary>
    /// The calendar a timer follows (a timer object in mode 6): each value is one entry of nine
    /// fields, "description" (in quotes, spaces sent as '~'), start date (yyyy-MM-dd), short start
    /// date, start time, end time and start weekday; an empty value is no entry.
    /// </summary>
    public class GoogleTimer : ControllerObject
    {
        public GoogleTimer(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public List<GoogleTimerSlot> Slots { get; protected set; } = new List<GoogleTimerSlot>();

        public override void Set(string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState, object[] values)
        {
            Slots = (values ?? new object[0]).Select((v, i) => string.IsNullOrWhiteSpace(v as string) ? null : new GoogleTimerSlot(this, i)).ToList();
            base.Set(name, type, enabled, state, dataState, values);
        }
    }

    /// <summary>The time of sunrise: its value is the minutes after midnight.</summary>
    public class SunRise : ControllerObject
    {
        public SunRise(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public TimeSpan? Value() => GetDouble(0) is double d ? TimeSpan.FromMinutes(d) : (TimeSpan?)null;
    }

    /// <summary>The time of sunset: its value is the minutes after midnight.</summary>
    public class SunSet : ControllerObject
    {
        public SunSet(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public TimeSpan? Value() => GetDouble(0) is double d ? TimeSpan.FromMinutes(d) : (TimeSpan?)null;
    }

    /// <summary>One element of a custom tile: the actions its button, switch or memory field runs.</summary>
    public class CustomTileMacro : ControllerObject
    {
        public CustomTileMacro(long id, string name = null, string friendlyName = null) : base(id, name, friendlyName)
        {
        }

        public ControllerAction ActionOn { get; set; }
        public ControllerAction ActionOff { get; set; }
        public SetControllerAction SetAction { get; set; }
    }
}
