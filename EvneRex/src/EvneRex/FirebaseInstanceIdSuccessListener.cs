/*
 * Completion callback for a Google Play services task: a failed task is only logged, while a
 * successful one has its result turned into a string with ToString and passed to
 * FirebaseNotificationService.RegisterPushToken.
 */
using Android.Util;

using Java.Interop;

using Xamarin.Essentials;

namespace EvneRex
{
    public class FirebaseInstanceIdSuccessListener : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
    {
        public FirebaseInstanceIdSuccessListener(){}

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (!task.IsSuccessful)
            {
                Log.Debug("FirebaseNotificationService", $"!!! FCM FirebaseInstanceIdSuccessListener OnComplete: isSuccessful = {task.IsSuccessful}");
                return;
            }

            var token = task.Result.ToString();
            Android.Util.Log.Debug("FirebaseNotificationService", "!!! FCM FirebaseInstanceIdSuccessListener OnComplete: token received");

            FirebaseNotificationService.RegisterPushToken(token);
        }
    }
}
