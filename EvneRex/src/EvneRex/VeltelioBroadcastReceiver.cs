/*
 * Handles two broadcasts: a custom call-reject action that clears the call notification, stops the
 * ringtone and rejects the SIP call, and the app-replaced action that relaunches the main
 * activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace EvneRex
{
    [BroadcastReceiver(Exported = false)]
    [IntentFilter(new[] { Intent.ActionMyPackageReplaced, "veltelio.smarthus.intent.action.SIP_CALL_REJECT" })]
    public class VeltelioBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == "veltelio.smarthus.intent.action.SIP_CALL_REJECT")
            {
                FirebaseNotificationService.CancelSipNotification(context);
                MediaHelper.StopPlayCallSound();
                // If no SIP manager instance exists, the reject is skipped, but the notification
                // and sound are already stopped.
                PortSip.SipManager.Instance?.RejectCall(0, null);
                return;
            }

            if (intent.Action == Intent.ActionMyPackageReplaced)
            {
                Intent startAppIntent = new Intent(context, typeof(MainActivity));
                // Android requires NewTask when starting an activity from a non-activity context
                // such as a receiver.
                startAppIntent.AddFlags(ActivityFlags.NewTask);
                context.StartActivity(startAppIntent);
            }
        }
    }
}
