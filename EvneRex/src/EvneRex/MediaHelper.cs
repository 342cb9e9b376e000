/*
 * Plays call sounds, system ringtones and vibration, holding the current MediaPlayer, Ringtone and
 * Vibrator in static fields so later stop calls can reach them. Each start method first stops what
 * it would replace, then checks the ringer mode: Normal, or no AudioManager, plays audio, Vibrate
 * vibrates instead, and any other mode does nothing yet still counts as success. Sound file names
 * map case-insensitively to raw resources, with ALARMCALL used when a name is unknown. It also
 * stores a play-sound flag in intents and manages a sounds folder under the app's external
 * Downloads directory.
 */
using System;

using System.IO;

using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Views;

namespace EvneRex
{
    public static class MediaHelper
    {
        /// <summary>
        /// Also a case label in GetSoundResId, where it maps to the DOORBELL resource.
        /// </summary>
        internal const string DefaultCallSound = "DOORBELL.WAV";
        /// <summary>
        /// Android pattern of alternating off and on durations in ms: wait 1000, vibrate 1000;
        /// repeat index 0 loops it, -1 plays it once.
        /// </summary>
        internal readonly static long[] VibrationPattern = { 1000, 1000 };

        /// <summary>
        /// Parallel to CallSoundValues: the label at index i names the file at the same index, so
        /// both arrays must keep the same order and length.
        /// </summary>
        internal readonly static string[] CallSoundNames =
        {
            "Ding ding",
            "Ding dong",
            "Bird"
        };
        internal readonly static string[] CallSoundValues =
        {
            "DOORBELL.WAV",
            "DINGDONG.WAV",
            "BIRD.WAV"
        };

        private static MediaPlayer _mediaPlayer;
        private static Ringtone _ringtone;
        private static Vibrator _vibrator;

        /// <summary>
        /// Incoming calls use the user's chosen sound, looping and volume; outgoing calls always
        /// loop the bundled RINGING sound at the call volume.
        /// </summary>
        internal static void StartPlayCallSound(Context context, bool isIncomingCall)
        {
            if (isIncomingCall)
            {
                StartPlaySound(context, ApplicationPreferences.CallSound, ApplicationPreferences.CallSoundLooping, ApplicationPreferences.CallVolume);
            }
            else
            {
                StartPlaySound(context, Resource.Raw.RINGING, true, ApplicationPreferences.CallVolume);
            }
        }

        /// <summary>
        /// Stops player and vibration only; a ringtone started by StartPlayRingtone keeps playing.
        /// </summary>
        internal static void StopPlayCallSound()
        {
            StopPlaySound();
            StopVibrate();
        }

        /// <summary>
        /// Returns 0 for null or unknown names, which callers treat as not found; for example
        /// bird.wav is upper-cased to BIRD.WAV and maps to Resource.Raw.BIRD.
        /// </summary>
        public static int GetSoundResId(string sound)
        {
            int soundId = 0;
            switch (sound?.ToUpperInvariant())
            {
                case "ALARMCALL.WAV":
                    soundId = Resource.Raw.ALARMCALL;
                    break;
                case "ASSAULT.WAV":
                    soundId = Resource.Raw.ASSAULT;
                    break;
                case "ASSISTANCE.WAV":
                    soundId = Resource.Raw.ASSISTANCE;
                    break;
                case "BIRD.WAV":
                    soundId = Resource.Raw.BIRD;
                    break;
                case "DINGDONG.WAV":
                    soundId = Resource.Raw.DINGDONG;
                    break;
                case DefaultCallSound:
                    soundId = Resource.Raw.DOORBELL;
                    break;
                case "EMERGENCY.WAV":
                    soundId = Resource.Raw.EMERGENCY;
                    break;
                case "LEVEL1.WAV":
                    soundId = Resource.Raw.LEVEL1;
                    break;
                case "LEVEL2.WAV":
                    soundId = Resource.Raw.LEVEL2;
                    break;
                case "LEVEL3.WAV":
                    soundId = Resource.Raw.LEVEL3;
                    break;
                case "OPERATIONALALERT1.WAV":
                    soundId = Resource.Raw.OPERATIONALALERT1;
                    break;
                case "OPERATIONALALERT2.WAV":
                    soundId = Resource.Raw.OPERATIONALALERT2;
                    break;
                case "RINGING.WAV":
                    soundId = Resource.Raw.RINGING;
                    break;
            }

            return soundId;
        }

        public static bool StartPlaySound(Context context, string sound, bool looping = false, float volume = Single.NaN)
        {
            int soundId = GetSoundResId(sound);
            if (soundId == 0)
            {
                soundId = Resource.Raw.ALARMCALL;
            }

            return StartPlaySound(context, soundId, looping, volume);
        }

        /// <summary>
        /// Result is true after playing, vibrating or doing nothing in silent mode, and false only
        /// when an exception is caught, including the one a null from MediaPlayer.Create leads to.
        /// </summary>
        public static bool StartPlaySound(Context context, int resId, bool looping = false, float volume = Single.NaN)
        {
            StopPlaySound();
            StopVibrate();

            bool result = false;
            try
            {
                AudioManager audioManager = (AudioManager)context.GetSystemService(Context.AudioService);
                if (audioManager == null || audioManager.RingerMode == RingerMode.Normal)
                {
                    MediaPlayer mediaPlayer = MediaPlayer.Create(context, resId);
                    if ((int)Build.VERSION.SdkInt >= 21)
                    {
                        // API 21 and later route playback through the music stream via audio
                        // attributes; older versions skip this step.
                        mediaPlayer.SetAudioAttributes(new AudioAttributes.Builder().SetLegacyStreamType(global::Android.Media.Stream.Music).Build());
                    }

                    mediaPlayer.Looping = looping;
                    mediaPlayer.SetOnCompletionListener(new MediaPlayerCompletionListener());
                    // NaN, the default, leaves the player's volume unchanged; otherwise both
                    // channels get the same value.
                    if (!float.IsNaN(volume))
                    {
                        mediaPlayer.SetVolume(volume, volume);
                    }

                    mediaPlayer.Start();

                    // Stored only after Start returns, so StopPlaySound later stops and releases
                    // this player.
                    _mediaPlayer = mediaPlayer;
                }
                else if (audioManager.RingerMode == RingerMode.Vibrate)
                {
                    // Repeat 0 vibrates continuously for looping sounds; -1 runs the pattern once.
                    StartVibrate(context, looping ? 0 : -1);
                }

                result = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // Logged in finally so failures are recorded with result false.
                Logger.Debug($"MediaHelper StartPlaySound: resId = {resId}, looping = {looping}, volume = {volume}, result = {result}");
            }

            return result;
        }

        /// <summary>
        /// Same flow as the resource overload, but the player is created from a Uri.
        /// </summary>
        public static bool StartPlaySound(Context context, global::Android.Net.Uri uri, bool looping = false, float volume = Single.NaN)
        {
            StopPlaySound();
            StopVibrate();

            bool result = false;
            try
            {
                AudioManager audioManager = (AudioManager)context.GetSystemService(Context.AudioService);
                if (audioManager == null || audioManager.RingerMode == RingerMode.Normal)
                {
                    MediaPlayer mediaPlayer = MediaPlayer.Create(context, uri);
                    if ((int)Build.VERSION.SdkInt >= 21)
                    {
                        mediaPlayer.SetAudioAttributes(new AudioAttributes.Builder().SetLegacyStreamType(global::Android.Media.Stream.Music).Build());
                    }

                    mediaPlayer.Looping = looping;
                    mediaPlayer.SetOnCompletionListener(new MediaPlayerCompletionListener());
                    if (!float.IsNaN(volume))
                    {
                        mediaPlayer.SetVolume(volume, volume);
                    }

                    mediaPlayer.Start();

                    _mediaPlayer = mediaPlayer;
                }
                else if (audioManager.RingerMode == RingerMode.Vibrate)
                {
                    StartVibrate(context, looping ? 0 : -1);
                }

                result = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                Logger.Debug($"MediaHelper StartPlaySound: uri = {uri}, looping = {looping}, volume = {volume}, result = {result}");
            }

            return result;
        }

        /// <summary>
        /// Stops only if playing, then releases; IllegalStateException and ObjectDisposedException
        /// are swallowed because a player in a bad or disposed state can throw here, and the field
        /// is cleared either way so the next start begins fresh.
        /// </summary>
        public static void StopPlaySound()
        {
            if (_mediaPlayer != null)
            {
                try
                {
                    if (_mediaPlayer != null && _mediaPlayer.IsPlaying)
                    {
                        _mediaPlayer?.Stop();
                    }

                    _mediaPlayer?.Release();
                }
                catch (Java.Lang.IllegalStateException) { }
                catch (ObjectDisposedException) { }

                _mediaPlayer = null;
            }
        }

        /// <summary>
        /// Unlike StartPlaySound it stops only a previous ringtone, not a running MediaPlayer; the
        /// result is logged but not returned.
        /// </summary>
        public static void StartPlayRingtone(Context context, RingtoneType ringtoneType)
        {
            StopPlayRingtone();
            StopVibrate();

            bool result = false;
            try
            {
                AudioManager audioManager = (AudioManager)context.GetSystemService(Context.AudioService);
                if (audioManager == null || audioManager.RingerMode == RingerMode.Normal)
                {
                    var ringtoneUri = RingtoneManager.GetDefaultUri(ringtoneType);
                    var ringtone = RingtoneManager.GetRingtone(context, ringtoneUri);
                    ringtone.Play();

                    _ringtone = ringtone;
                }
                else if (audioManager.RingerMode == RingerMode.Vibrate)
                {
                    // Only the Ringtone type vibrates continuously; notification or alarm types
                    // vibrate once.
                    StartVibrate(context, ringtoneType == RingtoneType.Ringtone ? 0 : -1);
                }

                result = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                Logger.Debug($"MediaHelper StartPlayRingtone: ringtoneType = {ringtoneType}, result = {result}");
            }
        }

        public static void StopPlayRingtone()
        {
            if (_ringtone != null)
            {
                try
                {
                    if (_ringtone != null && _ringtone.IsPlaying)
                    {
                        _ringtone?.Stop();
                    }
                }
                catch (Java.Lang.IllegalStateException) { }
                catch (ObjectDisposedException) { }

                // Only the reference is dropped after stopping.
                _ringtone = null;
            }
        }

        /// <summary>
        /// Does nothing while a vibrator is held, so a second start is ignored until StopVibrate
        /// clears the field; API 26 and later use VibrationEffect, older versions the array
        /// overload.
        /// </summary>
        public static void StartVibrate(Context context, int repeat = -1)
        {
            if (_vibrator == null)
            {
                _vibrator = (Vibrator)context.GetSystemService(Context.VibratorService);
                if ((int)Build.VERSION.SdkInt >= 26)
                {
                    _vibrator.Vibrate(VibrationEffect.CreateWaveform(VibrationPattern, repeat));
                }
                else
                {
                    _vibrator.Vibrate(VibrationPattern, repeat);
                }
            }
        }

        /// <summary>
        /// Cancels any vibration and always clears the field, logging rather than throwing on
        /// failure.
        /// </summary>
        public static void StopVibrate()
        {
            try
            {
                _vibrator?.Cancel();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            _vibrator = null;
        }

        public static void SetIsPlaySound(Intent intent, bool value)
        {
            intent.PutExtra("isPlaySound", value);
        }

        public static bool IsPlaySound(Intent intent)
        {
            // A missing extra reads as true, so intents without the flag play sound.
            return intent.GetBooleanExtra("isPlaySound", true);
        }

        /// <summary>
        /// Returns the path of the sounds folder, creating it if needed, or null if any step
        /// throws, such as when external storage gives no directory.
        /// </summary>
        internal static string CreateDownloadedSoundsDirectory()
        {
            try
            {
                var soundsDirPath = Path.Combine(Application.Context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath, "sounds");
                if (!Directory.Exists(soundsDirPath))
                {
                    Directory.CreateDirectory(soundsDirPath);
                }

                return soundsDirPath;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return null;
        }

        internal static void DeleteDownloadedSoundsDirectory()
        {
            try
            {
                var soundsDirPath = Path.Combine(Application.Context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryDownloads).AbsolutePath, "sounds");
                if (Directory.Exists(soundsDirPath))
                {
                    // Recursive delete removes any downloaded sound files along with the folder.
                    Directory.Delete(soundsDirPath, true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
