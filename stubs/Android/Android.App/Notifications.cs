// Stand-in for Android.App's notifications (Mono.Android) and the system services that
// Context.GetSystemService hands out. Posted notifications are kept in NotificationManager.Posted
// so that the host can read them and open their intents (PendingIntent.Send).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Media;

namespace Android.App
{
    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }
    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }
    [Flags] public enum PendingIntentFlags { OneShot = 1073741824, NoCreate = 536870912, CancelCurrent = 268435456, UpdateCurrent = 134217728, Immutable = 67108864, Mutable = 33554432 }

    public class Notification : Java.Lang.Object
    {
        public const string CategoryCall = "call", CategoryMessage = "msg", CategoryAlarm = "alarm";
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string Category { get; internal set; }
        public bool Ongoing { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public PendingIntent FullScreenIntent { get; internal set; }
        public List<(string title, PendingIntent intent)> Actions { get; } = new List<(string, PendingIntent)>();
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Each of these setters keeps nothing in this stub, unlike Android, where the channel
        /// stores the setting it is given.
        /// </summary>
        public void SetBypassDnd(bool bypassDnd) { }
        public void SetShowBadge(bool showBadge) { }
        public void SetSound(Android.Net.Uri sound, AudioAttributes audioAttributes) { }
        public void SetVibrationPattern(long[] vibrationPattern) { }
        public void EnableVibration(bool vibration) { }
        public void EnableLights(bool lights) { }
    }

    public class NotificationManager : Java.Lang.Object
    {
        static readonly List<NotificationChannel> _channels = new List<NotificationChannel>();

        /// <summary>The notifications posted and not cancelled, by id.</summary>
        public static Dictionary<int, Notification> Posted { get; } = new Dictionary<int, Notification>();

        public IList<NotificationChannel> NotificationChannels { get { lock (_channels) return _channels.ToArray(); } }
        public void CreateNotificationChannel(NotificationChannel channel) { lock (_channels) { _channels.RemoveAll(c => c.Id == channel.Id); _channels.Add(channel); } }
        public void Notify(int id, Notification notification) { lock (Posted) Posted[id] = notification; }
        public void Cancel(int id) { lock (Posted) Posted.Remove(id); }
        public void CancelAll() { lock (Posted) Posted.Clear(); }
    }

    public class PendingIntent : Java.Lang.Object
    {
        readonly Context _context;
        readonly bool _broadcast;
        PendingIntent(Context context, Intent intent, bool broadcast) { _context = context; Intent = intent; _broadcast = broadcast; }
        public Intent Intent { get; }
        /// <summary>
        /// The request code and flags are ignored, and a new PendingIntent is made on every call,
        /// unlike Android, where they match or update an existing one and NoCreate can give null.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, false);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, true);
        /// <summary>
        /// Send hands this one to a BroadcastReceiver, unlike Android, where a service
        /// PendingIntent starts a service.
        /// </summary>
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, true);

        /// <summary>Host: opens the intent (starts its activity, or delivers it to its receiver).</summary>
        public void Send()
        {
            if (_broadcast)
            {
                if (Intent.ComponentType != null && Activator.CreateInstance(Intent.ComponentType) is BroadcastReceiver receiver)
                    HostEnvironment.Post(() => receiver.OnReceive(_context, Intent));
            }
            else HostEnvironment.StartFromIntent(Intent, null, -1);
        }
    }

    // The services of Context.GetSystemService; one of each per host.
    static class SystemServices
    {
        static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();

        internal static Java.Lang.Object Get(string name, Context context)
        {
            if (name == Context.LayoutInflaterService) return Android.Views.LayoutInflater.From(context);
            lock (_services)
            {
                if (_services.TryGetValue(name, out var s)) return s;
                // Connectivity, clipboard, alarm and keyguard names give null here, while Android
                // returns their managers.
                s = name switch
                {
                    Context.AudioService => new AudioManager(),
                    Context.PowerService => new Android.OS.PowerManager(),
                    Context.NotificationService => new NotificationManager(),
                    Context.VibratorService => new Android.OS.Vibrator(),
                    Context.WindowService => new WindowManager(),
                    Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                    Context.WifiService => new Android.Net.Wifi.WifiManager(),
                    _ => null,
                };
                if (s != null) _services[name] = s;
                return s;
            }
        }

        sealed class WindowManager : Java.Lang.Object, Android.Views.IWindowManager
        {
            public Android.Views.Display DefaultDisplay { get; } = new Android.Views.Display();
        }
    }
}
