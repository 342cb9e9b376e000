// Stand-in for Android.Media (Mono.Android): the audio manager keeps its volumes and ringer mode;
// players and ringtones keep their state but make no sound.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Media
{
    /// <summary>
    /// GetStreamMaxVolume gives a fixed 15 for every stream, where Android reports a maximum that
    /// differs by stream and device.
    /// </summary>
    public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5 }
    public enum RingerMode { Silent = 0, Vibrate = 1, Normal = 2 }
    public enum Mode { Normal = 0, Ringtone = 1, InCall = 2, InCommunication = 3 }
    public enum AudioUsageKind { Unknown = 0, Media = 1, VoiceCommunication = 2, Alarm = 4, Notification = 5, NotificationRingtone = 6 }
    public enum AudioContentType { Unknown = 0, Speech = 1, Music = 2, Sonification = 4 }
    [Flags] public enum VolumeNotificationFlags { None = 0, ShowUi = 1, PlaySound = 4 }
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public class AudioManager : Java.Lang.Object
    {
        readonly int[] _volumes = { 5, 5, 5, 10, 5, 5 };
        public RingerMode RingerMode { get; set; } = RingerMode.Normal;
        public Mode Mode { get; set; }
        public bool SpeakerphoneOn { get; set; }
        public bool MicrophoneMute { get; set; }
        public int GetStreamMaxVolume(Stream stream) => 15;
        public int GetStreamVolume(Stream stream) => _volumes[(int)stream];
        /// <summary>
        /// The flags are ignored, so ShowUi shows no volume panel and PlaySound plays no sound,
        /// unlike Android.
        /// </summary>
        public void SetStreamVolume(Stream stream, int index, VolumeNotificationFlags flags) => _volumes[(int)stream] = Math.Clamp(index, 0, 15);
        public void SetStreamVolume(Stream stream, int index, int flags) => SetStreamVolume(stream, index, (VolumeNotificationFlags)flags);
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public Stream LegacyStreamType { get; private set; }
        public AudioUsageKind Usage { get; private set; }
        public class Builder : Java.Lang.Object
        {
            readonly AudioAttributes _a = new AudioAttributes();
            public Builder SetLegacyStreamType(Stream stream) { _a.LegacyStreamType = stream; return this; }
            public Builder SetUsage(AudioUsageKind usage) { _a.Usage = usage; return this; }
            /// <summary>
            /// The content type is dropped, and Build hands back the same instance each time, so
            /// later setter calls change attributes that were already built; Android's Build makes
            /// a new object.
            /// </summary>
            public Builder SetContentType(AudioContentType type) => this;
            public AudioAttributes Build() => _a;
        }
    }

    public class MediaPlayer : Java.Lang.Object
    {
        IOnCompletionListener _completion;
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer();
        public static MediaPlayer Create(Context context, Android.Net.Uri uri) => new MediaPlayer();
        public bool IsPlaying { get; private set; }
        public bool Looping { get; set; }
        public void SetAudioAttributes(AudioAttributes attributes) { }
        public void SetAudioStreamType(Stream stream) { }
        public void SetVolume(float left, float right) { }
        public void SetDataSource(string path) { }
        public void SetDataSource(Context context, Android.Net.Uri uri) { }
        public void Prepare() { }
        public void Start() => IsPlaying = true;
        public void Pause() => IsPlaying = false;
        public void Stop() => IsPlaying = false;
        public void Reset() => IsPlaying = false;
        public void Release() => IsPlaying = false;
        /// <summary>
        /// The listener is stored but never called, and the Completion event is never raised, so
        /// code waiting for playback to end never hears of it.
        /// </summary>
        public void SetOnCompletionListener(IOnCompletionListener listener) => _completion = listener;
        public event EventHandler Completion;
        public interface IOnCompletionListener : IJavaObject { void OnCompletion(MediaPlayer mp); }
    }

    public class Ringtone : Java.Lang.Object
    {
        public bool IsPlaying { get; private set; }
        public bool Looping { get; set; }
        public float Volume { get; set; } = 1;
        public AudioAttributes AudioAttributes { get; set; }
        public void Play() => IsPlaying = true;
        public void Stop() => IsPlaying = false;
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// Android's default notification and alarm URIs end in notification_sound and alarm_alert;
        /// this stub builds notification and alarm from the enum name instead.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant());
        public static Ringtone GetRingtone(Context context, Android.Net.Uri uri) => new Ringtone();
    }
}
