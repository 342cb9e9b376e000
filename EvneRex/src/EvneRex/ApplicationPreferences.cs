/*
 * Keeps app settings as static accessors over one private Android SharedPreferences file, with the
 * push token kept separately in the app's default shared preferences. The background image is
 * split across two stores. SaveBackgroundImage records the chosen key in preferences and returns
 * the bitmap as PNG bytes, and SaveBackgroundImageToRealm stores bytes under a key through
 * ZoneImageManager. GetBackgroundImage and RemoveBackgroundImage read the saved key first and then
 * fetch or delete the matching image record. Every writer except SavePushToken uses Commit, which
 * writes synchronously.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Realms;
using System.Collections.Generic;
using System.IO;

namespace EvneRex
{
    public class ApplicationPreferences
    {
        /// <summary>
        /// Initialized when the class is first used, so Application.Context must already be
        /// available at that point.
        /// </summary>
        static ISharedPreferences prefs = Application.Context.GetSharedPreferences("EvneRexlicationPrefs", FileCreationMode.Private);
        static string introductionKey = "introduction_key";
        static string backToHomeKey = "back_to_home_key";
        static string backgroundImageKey = "background_image_key";
        static string kioskKey = "kiosk_mode_key";
        const string serverHistoryKey = "ServerHistory";
        const string doNotDisturbKey = "DoNotDisturb";
        const string callVolumeKey = "CallVolume";
        const string callSoundKey = "CallSound";
        const string callSoundLoopingKey = "CallSoundLooping";

        public static void SaveIntroduction()
        {
            var prefsEditor = prefs.Edit();
            prefsEditor.PutBoolean(introductionKey, true);
            prefsEditor.Commit();
        }

        public static bool GetIntroduction()
        {
            return prefs.GetBoolean(introductionKey, false);
        }

        public static void SaveBackToHome(bool value)
        {
            var prefsEditor = prefs.Edit();
            prefsEditor.PutBoolean(backToHomeKey, value);
            prefsEditor.Commit();
        }

        public static bool GetBackToHome()
        {
            return prefs.GetBoolean(backToHomeKey, false);
        }

        public static void SaveKioskMode(bool value)
        {
            var prefsEditor = prefs.Edit();
            prefsEditor.PutBoolean(kioskKey, value);
            prefsEditor.Commit();
        }

        public static bool GetKioskMode()
        {
            // Kiosk mode defaults to true, unlike the other flags, so it stays on until false has
            // been saved explicitly.
            return prefs.GetBoolean(kioskKey, true);
        }

        public static byte[] SaveBackgroundImage(string image, Bitmap bitmap)
        {
            var prefsEditor = prefs.Edit();
            prefsEditor.PutString(backgroundImageKey, image);
            prefsEditor.Commit();

            byte[] bitmapData;

            using (var stream = new MemoryStream())
            {
                // PNG is lossless, so Android ignores the quality argument of 0 and the image
                // keeps full quality.
                bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                bitmapData = stream.ToArray();
            }
            // Only the preference key is persisted here; the returned bytes are not stored by this
            // method.
            return bitmapData;
        }

        public static void SaveBackgroundImageToRealm(string image, byte[] imageBytes)
        {
            var zoneImageManager = new ZoneImageManager();
            zoneImageManager.Add(image, imageBytes);
        }

        public static byte[] GetBackgroundImage()
        {
            var image = prefs.GetString(backgroundImageKey, "");
            // With no saved key the image store is never opened; a saved key whose record is
            // missing also yields null through the null-conditional access.
            if (image == "")
                return null;
            var zoneImageManager = new ZoneImageManager();
            return zoneImageManager.GetById(image)?.Image;
        }

        public static void RemoveBackgroundImage()
        {
            var prefsEditor = prefs.Edit();
            // The old key is read before it is cleared so the matching image record can still be
            // deleted after the preference is reset.
            var existing = prefs.GetString(backgroundImageKey, "");
            prefsEditor.PutString(backgroundImageKey, "");
            prefsEditor.Commit();

            // The image record is deleted only when a key had actually been saved.
            if (existing != "")
            {
                var ZoneImageManager = new ZoneImageManager();
                ZoneImageManager.Delete(existing);
            }
        }

        public static bool DoNotDisturb
        {
            get => prefs.GetBoolean(doNotDisturbKey, false);
            set
            {
                var prefsEditor = prefs.Edit();
                prefsEditor.PutBoolean(doNotDisturbKey, value);
                prefsEditor.Commit();
            }
        }

        public static ICollection<string> GetServerHistory()
        {
            // Stored as an Android string set, so entries are unique; an empty array is the
            // default when nothing has been saved.
            return prefs.GetStringSet(serverHistoryKey, new string[] { });
        }

        public static void AddToServerHistory(string server)
        {
            // Null, empty or whitespace-only names leave the history untouched.
            if (!string.IsNullOrWhiteSpace(server))
            {
                var serverHistory = new List<string>(GetServerHistory());
                // Removing before adding keeps a single entry for a server that is already in the
                // history.
                serverHistory.Remove(server);
                serverHistory.Add(server);
                var prefsEditor = prefs.Edit();
                prefsEditor.PutStringSet(serverHistoryKey, serverHistory);
                prefsEditor.Commit();
            }
        }

        public static void SavePushToken(string token)
        {
            // Written to the default preferences file rather than prefs, and with Apply, so the
            // write completes in the background after the call returns.
            AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(Application.Context)
                .Edit().PutString("FCMtoken", token).Apply();
        }

        public static string GetPushToken()
        {
            string token = null;
            // Any exception while reading, as well as a null result, becomes an empty string, so
            // callers never receive null.
            try
            {
                token = AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(Application.Context)
                .GetString("FCMtoken", "");
            }
            catch { }
            return token ?? string.Empty;
        }

        public static float CallVolume
        {
            // Volume defaults to 1 when no value has been saved.
            get => prefs.GetFloat(callVolumeKey, 1f);
            set
            {
                var prefsEditor = prefs.Edit();
                prefsEditor.PutFloat(callVolumeKey, value);
                prefsEditor.Commit();
            }
        }

        public static string CallSound
        {
            // The named sound is used until another name is saved.
            get => prefs.GetString(callSoundKey, "DOORBELL.WAV");
            set
            {
                var prefsEditor = prefs.Edit();
                prefsEditor.PutString(callSoundKey, value);
                prefsEditor.Commit();
            }
        }

        public static bool CallSoundLooping
        {
            get => prefs.GetBoolean(callSoundLoopingKey, false);
            set
            {
                var prefsEditor = prefs.Edit();
                prefsEditor.PutBoolean(callSoundLoopingKey, value);
                prefsEditor.Commit();
            }
        }
    }
}
