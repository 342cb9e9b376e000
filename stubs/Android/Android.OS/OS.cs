// Stand-in for Android.OS (Mono.Android): Bundle (a key/value map), Handler and Looper (the one
// main-thread queue of HostEnvironment), Build (a fixed stand-in device), power and vibration
// services that do nothing, and the storage folders under HostEnvironment.DataDirectory.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject { }
    public interface IBinder : IJavaObject { }
    public class Binder : Java.Lang.Object, IBinder { }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _map = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) PutAll(other); }
        public ICollection<string> KeySet() => _map.Keys;
        public int Size() => _map.Count;
        public bool IsEmpty => _map.Count == 0;
        public bool ContainsKey(string key) => _map.ContainsKey(key);
        public void Remove(string key) => _map.Remove(key);
        public void Clear() => _map.Clear();
        public void PutAll(Bundle other) { foreach (var kv in other._map) _map[kv.Key] = kv.Value; }
        internal void Put(string key, object value) => _map[key] = value;
        public object Get(string key) => _map.TryGetValue(key, out var v) ? v : null;
        public void PutString(string key, string value) => _map[key] = value;
        public void PutInt(string key, int value) => _map[key] = value;
        public void PutLong(string key, long value) => _map[key] = value;
        public void PutBoolean(string key, bool value) => _map[key] = value;
        public void PutDouble(string key, double value) => _map[key] = value;
        public void PutFloat(string key, float value) => _map[key] = value;
        public void PutBundle(string key, Bundle value) => _map[key] = value;
        public void PutStringArray(string key, string[] value) => _map[key] = value;
        public void PutStringArrayList(string key, IList<string> value) => _map[key] = value;
        public void PutIntArray(string key, int[] value) => _map[key] = value;
        public void PutParcelable(string key, IParcelable value) => _map[key] = value;
        public void PutSerializable(string key, Java.IO.ISerializable value) => _map[key] = value;
        public string GetString(string key) => Get(key) as string;
        public string GetString(string key, string defaultValue) => Get(key) as string ?? defaultValue;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key) is int i ? i : defaultValue;
        public long GetLong(string key) => GetLong(key, 0);
        /// <summary>
        /// An int stored under the key is also returned here; Android's Bundle gives the default
        /// when the stored value is not a long.
        /// </summary>
        public long GetLong(string key, long defaultValue) => Get(key) is long l ? l : Get(key) is int i ? i : defaultValue;
        public bool GetBoolean(string key) => GetBoolean(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key) is bool b ? b : defaultValue;
        public double GetDouble(string key) => Get(key) is double d ? d : 0;
        public float GetFloat(string key) => Get(key) is float f ? f : 0;
        public Bundle GetBundle(string key) => Get(key) as Bundle;
        public string[] GetStringArray(string key) => Get(key) as string[];
        public IList<string> GetStringArrayList(string key) => Get(key) as IList<string>;
        public int[] GetIntArray(string key) => Get(key) as int[];
        public Java.Lang.Object GetParcelable(string key) => Get(key) as Java.Lang.Object;
        public Java.IO.ISerializable GetSerializable(string key) => Get(key) as Java.IO.ISerializable;
    }

    public class Looper : Java.Lang.Object
    {
        Looper() { }
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => HostEnvironment.IsMainThread ? MainLooper : null;
        public static void Prepare() { }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Action<Message> _handle;
        public Handler() { }
        /// <summary>
        /// The looper is ignored, and Looper below is always the main looper, so every handler runs
        /// on the one main queue.
        /// </summary>
        public Handler(Looper looper) { }
        public Handler(Action<Message> handler) { _handle = handler; }
        /// <summary>
        /// Android calls HandleMessage when the callback returns false; here the return value is
        /// ignored, and a subclass that overrides HandleMessage never reaches the callback.
        /// </summary>
        public Handler(Looper looper, ICallback callback) { _handle = m => callback.HandleMessage(m); }
        public Looper Looper => Looper.MainLooper;
        public bool Post(Action action) { HostEnvironment.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable r) { HostEnvironment.Post(r.Run); return true; }
        public bool PostDelayed(Action action, long delayMillis) { HostEnvironment.Post(action, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { HostEnvironment.Post(r.Run, delayMillis); return true; }
        public void RemoveCallbacks(Action action) => HostEnvironment.RemoveCallbacks(action);
        public void RemoveCallbacks(Java.Lang.IRunnable r) => HostEnvironment.RemoveCallbacks(r.Run);
        /// <summary>
        /// Nothing is removed, even for a null token, which on Android clears every pending
        /// callback and message of the handler.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
        public bool SendMessage(Message msg) { HostEnvironment.Post(() => HandleMessage(msg)); return true; }
        public bool SendEmptyMessage(int what) => SendMessage(new Message { What = what });
        public bool SendEmptyMessageDelayed(int what, long delayMillis) { var m = new Message { What = what }; HostEnvironment.Post(() => HandleMessage(m), delayMillis); return true; }
        public virtual void HandleMessage(Message msg) => _handle?.Invoke(msg);
        public interface ICallback : IJavaObject { bool HandleMessage(Message msg); }
    }

    public class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Bundle Data { get; set; } = new Bundle();
    }

    public enum BuildVersionCodes
    {
        Base = 1, IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19,
        Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30,
        S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34,
    }

    public static partial class Build
    {
        public static string Model => "EvneRex host";
        public static string Manufacturer => "stand-in";
        public static string Brand => "stand-in";
        public static string Device => "host";
        public static string Product => "host";
        public static string Serial => "unknown";
        public static string Hardware => "host";
        public static partial class VERSION
        {
            /// <summary>
            /// This is always Q, whatever the host runs.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    [Flags]
    public enum WakeLockFlags { Partial = 1, ScreenDim = 6, ScreenBright = 10, Full = 26, AcquireCausesWakeup = 268435456, OnAfterRelease = 536870912, ProximityScreenOff = 32 }

    public class PowerManager : Java.Lang.Object
    {
        public bool IsInteractive => true;
        public bool IsScreenOn => true;
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();
        public class WakeLock : Java.Lang.Object
        {
            public bool IsHeld { get; private set; }
            public void Acquire() => IsHeld = true;
            public void Acquire(long timeout) => IsHeld = true;
            /// <summary>
            /// Android wake locks count references by default, so two Acquire calls need two
            /// Release calls; here one Release clears IsHeld. Acquire with a timeout never lapses,
            /// and SetReferenceCounted is ignored.
            /// </summary>
            public void Release() => IsHeld = false;
            public void SetReferenceCounted(bool value) { }
        }
    }

    public class Vibrator : Java.Lang.Object
    {
        public bool HasVibrator => false;
        public void Vibrate(long milliseconds) { }
        public void Vibrate(long[] pattern, int repeat) { }
        public void Vibrate(VibrationEffect effect) { }
        public void Cancel() { }
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect();
        public static VibrationEffect CreateWaveform(long[] timings, int repeat) => new VibrationEffect();
        public static VibrationEffect CreateWaveform(long[] timings, int[] amplitudes, int repeat) => new VibrationEffect();
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download", DirectoryPictures = "Pictures", DirectoryDocuments = "Documents", DirectoryMusic = "Music";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(HostEnvironment.DataDirectory, "external")).FullName);
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
            => new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(HostEnvironment.DataDirectory, "external", type)).FullName);
        public static string ExternalStorageState => "mounted";
        public const string MediaMounted = "mounted";
    }


    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        /// <summary>
        /// Nothing is killed, unlike Android, which ends the process with that pid.
        /// </summary>
        public static void KillProcess(int pid) { }
    }

    public class SystemClock : Java.Lang.Object
    {
        public static long ElapsedRealtime() => System.Environment.TickCount64;
        /// <summary>
        /// Both clocks return the same tick count, while on Android uptime stops during deep sleep
        /// and elapsed realtime keeps counting.
        /// </summary>
        public static long UptimeMillis() => System.Environment.TickCount64;
    }
}

namespace Java.IO
{
    public interface ISerializable : IJavaObject { }
}
