/*
 * Receives Firebase Cloud Messaging pushes and either drives the SIP call flow or posts an
 * ordinary notification, and keeps the device's push token subscribed with the backend.
 * OnMessageReceived sends events whose name starts with "sipcall" to the call handling: it shows a
 * call-style notification, starts AutomationActivity, asks AutomationActivity to reconnect SIP, or
 * tears the call down. Every other message goes to MessageReceived with type 0. MessageReceived
 * and GetNotification build the notification, its intents and its channel. The token side shares
 * two static fields: the cancellation source of the running retry loop, and a flag set once a
 * subscription succeeds. RegisterPushToken always stops any running loop before it starts a new
 * one.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Messaging;
using Veltelio;
using static Veltelio.ProjectData;
using EvneRex.Activities;
using EvneRex.PortSip;

namespace EvneRex
{
    /// <summary>
    /// Firebase service for notifications.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseNotificationService : FirebaseMessagingService
    {
        private const string LogTag = "FirebaseNotificationService";
        // Action of the broadcast that the Reject button on a call notification sends to
        // VeltelioBroadcastReceiver.
        public const string IntentActionSipCallReject = "veltelio.smarthus.intent.action.SIP_CALL_REJECT";
        private const string NotificationChannelName = "Veltelio SmartHome Notification Channel";
        // The one channel used for every notification built here. The channel has no sound of its
        // own, and any audio is played separately through MediaHelper.
        private const string NotificationChannelIdNoSound = "veltelio_smarthus_background_channel_nosound";
        // These two values act both as notification ids and as the messageTypeId passed to
        // MessageReceived and GetNotification. Type 0 means a plain message.
        private const int SipCallNotificationId = 1;
        private const int FirebaseNotificationId = 2;

        // Source of the retry loop that is running now. A null value means no loop is running, and
        // StartRegisterPushTokenIterate only starts a loop in that case.
        private static CancellationTokenSource _registerPushTokenCancellationTokenSource = null;
        // Set only after a subscription succeeds. It is cleared on a new token and on unregister,
        // and while it is true RegisterForPushNotifications does nothing.
        private static bool _isRegisteredForPushNotifications = false;

        public override void OnNewToken(string p0)
        {
            base.OnNewToken(p0);

            Log.Debug(LogTag, "!!! FCM OnNewToken");

            // The new token has not been subscribed yet, so the flag is cleared before the retry
            // loop starts for it.
            _isRegisteredForPushNotifications = false;
            RegisterPushToken(p0);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            // Logs every key/value pair of the payload. A null Data map logs an empty list.
            Log.Debug(LogTag, $"!!! FCM OnMessageReceived: message = [{ string.Join(", ", message.Data?.Select(x => x.Key + " = " + x.Value) ?? new string[0])}]");

            try
            {
                // Only events whose name begins with "sipcall" are handled here. Messages without
                // an eventName, or with another name, reach the plain notification at the end.
                if (message.Data.TryGetValue("eventName", out var eventName) && eventName.StartsWith("sipcall"))
                {
                    SipManager.LogGui("PUSH", "OK", "eventName = " + eventName);

                    var isSipDeviceExists = new ProfilePreferences().IsSipDeviceExists();
                    var hasIncomingCall = SipManager.Instance?.HasIncomingCall ?? false;
                    var doNotDisturb = ApplicationPreferences.DoNotDisturb;

                    Logger.Debug($"FirebaseNotificationService OnMessageReceived: eventName = {eventName}, sipDeviceExists = {isSipDeviceExists}, doNotDisturb = {doNotDisturb}, hasIncomingCall = {hasIncomingCall}", DebugOptions.Sip);

                    // When no SIP device is configured or do-not-disturb is on, SIP events are
                    // dropped, and the return below keeps them from becoming plain notifications.
                    if (isSipDeviceExists && doNotDisturb == false)
                    {
                        if (eventName == "sipcallstarted")
                        {
                            // A "started" push that arrives while a call is already ringing is
                            // ignored.
                            if (!hasIncomingCall)
                            {
                                // The caller name is copied to the static CallActivity.CallerName
                                // only when it is non-empty, so an earlier name stays in place
                                // otherwise.
                                message.Data.TryGetValue("CallerDisplayName", out var callerName);
                                if (!string.IsNullOrEmpty(callerName))
                                    CallActivity.CallerName = callerName;

                                var automationActivity = AutomationActivity.Instance;

                                var isFinishingOrDestroyed = Utils.IsFinishingOrDestroyed(automationActivity);
                                var automationAndCallActivityPaused = automationActivity?.IsAutomationAndCallActivityPaused ?? false;

                                Logger.Debug($"FirebaseNotificationService OnMessageReceived: activity = {automationActivity}, isFinishingOrDestroyed = {isFinishingOrDestroyed}, isAutomationAndCallActivityPaused = {automationAndCallActivityPaused}", DebugOptions.Sip);

                                // With no live AutomationActivity, Android 10 (Q) and later get a
                                // call notification of type 1, whose full-screen intent opens
                                // AutomationActivity. Older versions start the activity directly,
                                // and it needs NewTask because it is started from a service
                                // context.
                                if (isFinishingOrDestroyed)
                                {
                                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                                        MessageReceived(this, message.Data, SipCallNotificationId);
                                    else
                                    {
                                        Intent intent = new Intent(this, typeof(AutomationActivity));
                                        intent.AddFlags(ActivityFlags.NewTask);
                                        StartActivity(intent);
                                    }
                                }
                                else
                                {
                                    // If the activity is alive but paused on Q or later, the call
                                    // is marked as incoming and a type-2 notification is posted,
                                    // which opens CallActivity. Otherwise the activity reconnects
                                    // SIP itself after a 1000 ms timeout, with sound.
                                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q && automationAndCallActivityPaused == true)
                                    {
                                        SipManager.Instance.HasIncomingCall = true;
                                        MessageReceived(this, message.Data, FirebaseNotificationId);
                                    }
                                    else
                                        automationActivity.StartReconnectSip(reconnectTimeout: 1000, saveTriedAttemptsCount: true, playSound: true);
                                }
                            }
                        }
                        else if (eventName == "sipcallanswered")
                        {
                            // The call notification is only posted on Q or later, so it is only
                            // cancelled there. The ringtone and the call screen are stopped on
                            // every version.
                            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                                CancelSipNotification(this);
                            MediaHelper.StopPlayCallSound();
                            CallActivity.Instance?.CancelCall();
                        }
                        else if (eventName == "sipcallended")
                        {
                            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                                CancelSipNotification(this);
                            MediaHelper.StopPlayCallSound();
                            CallActivity.Instance?.CloseCall();
                        }
                    }

                    // Returning here keeps every SIP event, handled or dropped, from also
                    // producing a plain notification.
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception while handling a SIP event is logged, and the message then falls
                // through to the plain notification with type 0.
                Log.Error(LogTag, $"!!! FCM OnMessageReceived error: {ex}");
            }

            MessageReceived(this, message.Data, 0);
        }

        // Shows the notification for a push. A messageTypeId of 0 is a plain message, and any
        // positive value is a call. The screen is woken first in both cases.
        private static void MessageReceived(Context context, System.Collections.Generic.IDictionary<string, string> data, int messageTypeId)
        {
            try
            {
                ScreenHelper.Wakeup();

                string messageText = null;
                int notificationId = 0;

                // Both call types are posted under SipCallNotificationId, so CancelSipNotification
                // removes either one. Type 0 is posted under FirebaseNotificationId. For example,
                // type 2 leads to Notify(1, …) and type 0 leads to Notify(2, …).
                if (messageTypeId > 0)
                {
                    notificationId = SipCallNotificationId;

                    // When the payload has no caller name, the call text falls back to the
                    // "unknown caller" string.
                    data.TryGetValue("CallerDisplayName", out var callerName);
                    if (string.IsNullOrEmpty(callerName))
                        callerName = context.GetString(Resource.String.notification_action_call_unknown_caller);

                    messageText = context.GetString(Resource.String.notification_action_call) + " " + callerName;

                    MediaHelper.StartPlayCallSound(context, true);
                }
                else
                {
                    notificationId = FirebaseNotificationId;

                    // A plain message takes its text from the "message" key. The optional "sound"
                    // key is played even when there is no text, in which case nothing is posted.
                    data.TryGetValue("message", out messageText);
                    if (data.TryGetValue("sound", out var sound))
                        MediaHelper.StartPlaySound(context, sound, false);
                }

                if (!string.IsNullOrEmpty(messageText))
                {
                    var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;

                    // For plain messages the previous notification with id 2 is cancelled before
                    // the new one is posted under the same id.
                    if (messageTypeId == 0)
                        notificationManager.Cancel(notificationId);

                    var notification = GetNotification(context, messageText, notificationManager, NotificationChannelIdNoSound, messageTypeId);
                    notificationManager.Notify(notificationId, notification);
                }
            }
            catch (Exception ex)
            {
                Log.Error(LogTag, $"!!! FCM MessageReceived error: {ex}");
            }
        }

        // Builds the notification. The target activity depends on messageTypeId: 1 opens
        // AutomationActivity, 2 opens CallActivity, and anything else opens MainActivity.
        private static Android.App.Notification GetNotification(Context context, string message, NotificationManager notificationManager, string channelId, int messageTypeId)
        {
            Type baseActivityType;
            if (messageTypeId == SipCallNotificationId)
                baseActivityType = typeof(AutomationActivity);
            else if (messageTypeId == FirebaseNotificationId)
                baseActivityType = typeof(CallActivity);
            else
                baseActivityType = typeof(MainActivity);

            Intent intent = new Intent(context, baseActivityType);
            intent.AddFlags(ActivityFlags.ClearTop);

            // Call intents carry three extras that the receiving activity can read through
            // IsFromNotification, IsFullScreenIntent and MediaHelper: opened from a notification,
            // not full-screen, and play no sound.
            if (messageTypeId > 0)
            {
                SetIsFromNotification(intent, true);
                SetIsFullScreenIntent(intent, false);
                MediaHelper.SetIsPlaySound(intent, false);
            }

            // The content intent fires once. The Answer action below reuses it.
            var pendingIntent = PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.OneShot);

            // Sound is set to null because the ringtone and message sounds are played by
            // MediaHelper, not by the notification.
            var notificationBuilder = new NotificationCompat.Builder(context, channelId)
                .SetContentTitle(context.GetString(Resource.String.app_name))
                .SetContentText(message)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetPriority((int)NotificationPriority.High)
                .SetSound(null)
                .SetVibrate(MediaHelper.VibrationPattern)
                .SetSmallIcon(Resource.Drawable.ic_notification_small);

            if (messageTypeId > 0)
            {
                // https://developer.android.com/reference/android/app/Notification.Builder#setFullScreenIntent(android.app.PendingIntent,%20boolean)

                Intent fullScreenIntent = new Intent(context, baseActivityType);
                fullScreenIntent.AddFlags(ActivityFlags.ClearTop);
                SetIsFromNotification(fullScreenIntent, true);
                SetIsFullScreenIntent(fullScreenIntent, true);
                MediaHelper.SetIsPlaySound(fullScreenIntent, false);
                var fullScreenPendingIntent = PendingIntent.GetActivity(context, 0, fullScreenIntent, PendingIntentFlags.UpdateCurrent);

                Intent rejectCallIntent = new Intent(context, typeof(VeltelioBroadcastReceiver));
                rejectCallIntent.SetAction(IntentActionSipCallReject);
                // Reject sends IntentActionSipCallReject to VeltelioBroadcastReceiver instead of
                // opening an activity.
                PendingIntent rejectCallPendingIntent = PendingIntent.GetBroadcast(context, 0, rejectCallIntent, 0);

                // Call notifications are ongoing, so the user cannot swipe them away. They are
                // removed by a tap (auto-cancel) or by CancelSipNotification.
                notificationBuilder
                    .SetCategory(Notification.CategoryCall)
                    .SetOngoing(true)
                    .SetFullScreenIntent(fullScreenPendingIntent, highPriority: true)
                    .AddAction(0, context.GetString(Resource.String.notification_action_call_answer), pendingIntent)
                    .AddAction(0, context.GetString(Resource.String.notification_action_call_reject), rejectCallPendingIntent);
            }

            // Notification channels exist from Android 8 (O). The channel is created only when no
            // channel with this id is registered yet.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var needToCreateNotificationChannel = true;

                if (notificationManager != null)
                {
                    var channels = notificationManager.NotificationChannels;
                    for (int i = 0; channels != null && i < channels.Count; i++)
                        if (channels[i].Id == channelId)
                            needToCreateNotificationChannel = false;
                }

                if (needToCreateNotificationChannel)
                {
                    // Max importance, shown on the lock screen, bypasses do-not-disturb, and shows
                    // a badge. The settings take effect only when the channel is created here, not
                    // for a channel that already exists with this id.
                    var notificationChannel = new NotificationChannel(channelId, NotificationChannelName, NotificationImportance.Max)
                    {
                        LockscreenVisibility = NotificationVisibility.Public // Shows the notification on the lockscreen
                    };

                    // More about notification channel customizations: https://developer.android.com/training/notify-user/channels#CustomizeChannel

                    notificationChannel.SetBypassDnd(true); // Bypass "Don't distrub" mode
                    notificationChannel.SetShowBadge(true); // Show badge on the app icon
                    // The channel has no sound but still has notification audio attributes and the
                    // same vibration pattern as the builder.
                    notificationChannel.SetSound(null, new AudioAttributes.Builder().SetUsage(AudioUsageKind.Notification).Build());
                    notificationChannel.SetVibrationPattern(MediaHelper.VibrationPattern);

                    notificationManager.CreateNotificationChannel(notificationChannel);
                }
            }

            return notificationBuilder.Build();
        }

        // Retries up to 30 times, one minute apart. It stops on the first success, or when its
        // source is cancelled.
        private static async Task RegisterPushTokenIterateAsync(string token, CancellationToken cancellationToken)
        {
            // At most 30 attempts, with a one-minute wait after each failure. The wait also
            // follows the 30th failure, so a loop that never succeeds lasts about 30 minutes.
            for (var i = 0; i < 30; i++)
            {
                try
                {
                    // Global.Token is read on every attempt, and an exception from the call is
                    // caught below and retried.
                    await Global.Token.SubscribeToPushNotificationsAsync(token).ConfigureAwait(false);

                    // If the source was cancelled while the call was pending, a newer token or an
                    // unregister has taken over. The result is then dropped, and neither the flag
                    // nor the saved token is updated.
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    _isRegisteredForPushNotifications = true;

                    // The token is persisted only after a successful subscription.
                    ApplicationPreferences.SavePushToken(token);

                    Log.Debug(LogTag, "!!! FCM Registration refreshing success");
                    return;
                }
                catch (Exception ex)
                {
                    Log.Error(LogTag, $"!!! FCM Registration refreshing error: {ex}");
                }

                try
                {
                    // The source is cancelled by StopRegisterPushTokenIterate, which ends this loop.
                    if (cancellationToken.IsCancellationRequested)
                        break;
                    // Task.Delay throws when the token is cancelled during the wait. The catch
                    // below turns that into the end of the loop.
                    await Task.Delay(TimeSpan.FromMinutes(1), cancellationToken).ConfigureAwait(false);
                }
                catch
                {
                    break;
                }
            }
        }

        // Starts a retry loop on the thread pool only when none is tracked. Callers that want to
        // replace a loop must call StopRegisterPushTokenIterate first.
        private static void StartRegisterPushTokenIterate(string token)
        {
            if (_registerPushTokenCancellationTokenSource == null) // prevent multiple iterations calls (if OnNewToken was triggered twice)
            {
                _registerPushTokenCancellationTokenSource = new CancellationTokenSource();
                // Each loop keeps the token of the source it was started with, so a later source
                // does not extend it.
                var cancellationToken = _registerPushTokenCancellationTokenSource.Token;
                // Passing the token to Task.Run as well means a loop cancelled before it is
                // scheduled never runs.
                Task.Run(() => RegisterPushTokenIterateAsync(token, cancellationToken), cancellationToken);
            }
        }

        // Cancels the tracked loop, if there is one, and clears the field so the next start is
        // allowed.
        public static void StopRegisterPushTokenIterate()
        {
            if (_registerPushTokenCancellationTokenSource != null)
            {
                // Cancel comes before Dispose so that the loop, which holds its own copy of the
                // token, sees the request.
                _registerPushTokenCancellationTokenSource.Cancel();
                _registerPushTokenCancellationTokenSource.Dispose();
                _registerPushTokenCancellationTokenSource = null;
            }
        }

        // True only means that DeleteToken returned without throwing. Failures are logged and give
        // false.
        private static bool DeleteFirebaseInstanceId()
        {
            try
            {
                FirebaseMessaging.Instance.DeleteToken();
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(LogTag, ex.ToString());
            }

            return false;
        }

        // Does nothing while Global.Token is null. Otherwise the running loop is stopped first,
        // because a start is a no-op while a loop is tracked.
        public static void RegisterPushToken(string token)
        {
            if (Global.Token == null)
                return;

            StopRegisterPushTokenIterate();
            StartRegisterPushTokenIterate(token);
        }

        public static void RegisterForPushNotifications()
        {
            if (_isRegisteredForPushNotifications)
                return;

            Log.Debug(LogTag, "!!! FCM RegisterForPushNotifications");

            // Requests the current token off the calling thread. The result goes to
            // FirebaseInstanceIdSuccessListener.
            Task.Run(() => FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(new FirebaseInstanceIdSuccessListener()));
        }

        // Stops any retry loop, deletes the token on the thread pool, and clears the flag at once,
        // without waiting for the deletion.
        public static void UnregisterFromPushNotifications()
        {
            Log.Debug(LogTag, "!!! FCM UnregisterFromPushNotifications");

            StopRegisterPushTokenIterate();

            Task.Run(() => DeleteFirebaseInstanceId());

            _isRegisteredForPushNotifications = false;
        }

        public static void CancelSipNotification(Context context)
        {
            var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            // Id 1 covers both call notification types.
            notificationManager.Cancel(SipCallNotificationId);
        }

        public static void SetIsFromNotification(Intent intent, bool value)
        {
            // Writer and reader of this extra must use the same key literal, so changing it means
            // changing IsFromNotification too.
            const string key = "isFromNotification";
            intent.PutExtra(key, value);
        }

        public static bool IsFromNotification(Intent intent)
        {
            const string key = "isFromNotification";
            return intent.GetBooleanExtra(key, false);
        }

        public static void SetIsFullScreenIntent(Intent intent, bool value)
        {
            // This key is paired with IsFullScreenIntent in the same way.
            const string key = "isFullScreenIntent";
            intent.PutExtra(key, value);
        }

        public static bool IsFullScreenIntent(Intent intent)
        {
            const string key = "isFullScreenIntent";
            return intent.GetBooleanExtra(key, false);
        }
    }
}
