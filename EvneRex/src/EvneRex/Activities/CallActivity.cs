/*
 * Runs the full-screen door-phone call screen. It starts on a ringing view, switches to a call
 * view once a SIP session is answered, and ends on a lock view that either requests the door to
 * open or just rejects the call. OnCreate reads the launch intent to choose between answering at
 * once, playing a ring sound, or waiting. Outgoing calls are answered instead when SipManager
 * raises InviteAnswered. The static Instance and CallerName let code outside the activity reach
 * the live screen, and the ending paths go through CloseCall, which resets the session id, fades
 * the screen and finishes.
 */
using Android.App;
using AndroidX.AppCompat.App;
using Android.OS;
using System;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using EvneRex.Interfaces;
using EvneRex.Views;
using EvneRex.PortSip;
using System.Threading.Tasks;
using System.Net;
using Android.Content.PM;
using Veltelio;

namespace EvneRex.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Landscape)]
    public class CallActivity : BaseActivity, IRingingView, ICallView
    {
        /// <summary>
        /// Milliseconds for the lock-view fade-in and the closing fade-out; CloseCall also waits
        /// this long after starting the fade before calling Finish.
        /// </summary>
        private const int AnimationDuration = 500;
        /// <summary>
        /// Milliseconds CloseCall waits before fading, so the final lock state stays visible; with
        /// the fade the screen lasts about 2000 ms after closing starts.
        /// </summary>
        private const int CloseCallDelay = 1500;
        /// <summary>
        /// Milliseconds waited after the open-door request before the unlocked state is shown and
        /// the call is rejected.
        /// </summary>
        private const int OpenDoorDelay = 5000;

        /// <summary>
        /// Static so a name set before the activity exists is still read by OnCreate.
        /// </summary>
        private static string _callerName;
        private LockView _lockView;
        private RingingView _ringingView;
        private View _parentContainer;
        private CallView _callView;
        private bool _isIncomingCall = true;
        /// <summary>
        /// Zero means no answered session here: CloseCall resets it to 0 and CancelCall acts only
        /// then.
        /// </summary>
        private long _sessionId;
        private View _openDoorButton;
        private ImageView _buttonIcon;

        /// <summary>
        /// Last mute state per direction, kept so toggling one direction re-sends the other
        /// unchanged.
        /// </summary>
        private bool _muteIncomingAudio;
        private bool _muteOutgoingAudio;
        private SipManager _sipManager;

        /// <summary>
        /// Set in OnCreate to the newest activity and cleared in OnDestroy only if it still points
        /// to the one being destroyed, so an older screen's teardown leaves a newer screen's
        /// reference in place.
        /// </summary>
        public static CallActivity Instance { get; private set; }

        public static string CallerName
        {
            get { return _callerName; }
            // Stores every value, null included, but forwards only non-empty names to a live
            // screen.
            set
            {
                _callerName = value;
                if (!string.IsNullOrEmpty(value))
                {
                    Instance?.SetCallerName(value);
                }
            }
        }

        protected override void OnCreate(Bundle savedInstanceState, params object[] args)
        {
            var isFromNotification = FirebaseNotificationService.IsFromNotification(Intent);
            var isFullScreenIntent = FirebaseNotificationService.IsFullScreenIntent(Intent);
            var isPlaySound = MediaHelper.IsPlaySound(Intent);
            // Treated as an incoming call when the extra is absent.
            _isIncomingCall = Intent.GetBooleanExtra("isIncomingCall", true);
            if (isFromNotification)
            {
                FirebaseNotificationService.CancelSipNotification(this);
            }

            _sipManager = SipManager.Instance;
            Logger.Debug($"CallActivity OnCreate: isFromNotification = {isFromNotification}, isFullScreenIntent = {isFullScreenIntent}, isPlaySound = {isPlaySound}, _isIncomingCall = {_isIncomingCall}, HasIncomingCall = {_sipManager?.HasIncomingCall}, Instance = {Instance}", DebugOptions.Sip);
            Instance = this;
            // Lets the screen appear over the lock screen, wake the display and stay on during the
            // call.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn | WindowManagerFlags.DismissKeyguard | WindowManagerFlags.ShowWhenLocked | WindowManagerFlags.TurnScreenOn);

            SetContentView(Resource.Layout.CallActivity);
            _lockView = FindViewById<LockView>(Resource.Id.lockView);
            _lockView.SetTheme(ThemeHelper);
            _ringingView = FindViewById<RingingView>(Resource.Id.ringingView);
            _ringingView.parentDelegate = this;
            _ringingView.SetTheme(ThemeHelper);
            _ringingView.SetParams(_isIncomingCall);

            _callView = FindViewById<CallView>(Resource.Id.CallView);
            _callView.parentDelegate = this;
            _callView.SetTheme(ThemeHelper);
            _callView.SetParams(_isIncomingCall);

            _buttonIcon = FindViewById<ImageView>(Resource.Id.buttonIcon);
            _buttonIcon.SetColorFilter(Color.White);

            _parentContainer = FindViewById(Resource.Id.parentContainer);
            _openDoorButton = FindViewById(Resource.Id.openDoorButton);
            // Takes focus, then shows the lock view and starts the open-door request, which also
            // ends the call.
            _openDoorButton.Click += (sender, e) =>
            {
                _openDoorButton.FocusableInTouchMode = true;
                _openDoorButton.RequestFocus();
                ShowLockView(true);
            };

            _ringingView.Visibility = ViewStates.Visible;
            _callView.Visibility = ViewStates.Gone;
            _lockView.Visibility = ViewStates.Gone;
            
            SetTheme();

            // The static name wins over the intent extra; if both are empty SetCallerName shows a
            // fallback string resource.
            string callerName = null;
            if (!string.IsNullOrEmpty(CallerName))
            {
                callerName = CallerName;
            }
            else
            {
                callerName = Intent.GetStringExtra("callerName");
            }
            SetCallerName(callerName);

            // Outgoing calls wait for the remote side to answer, then AnswerCall runs with both
            // audio directions on; OnDestroy removes this handler under the same condition.
            if (!_isIncomingCall)
            {
                _sipManager.InviteAnswered += OnSipManagerInviteAnswered;
            }

            // A notification launch that is not a full-screen intent answers at once with both
            // audio directions muted; a full-screen intent leaves the ringing view to the user,
            // and the ring sound plays only for launches not from a notification.
            if (isFromNotification)
            {
                if (!isFullScreenIntent)
                {
                    OnAnswerClick();
                }
            }
            else if (isPlaySound)
            {
                MediaHelper.StartPlayCallSound(this, _isIncomingCall);
            }
        }

        private void OnSipManagerInviteAnswered(object sender, long e)
        {
            AnswerCall(e, false, false);
        }

        private void SetTheme()
        {
            var backgroundColor = new Color(ThemeHelper.GetBackgroundColor());
            _parentContainer.SetBackgroundColor(backgroundColor);
            _openDoorButton.SetBackgroundResource(ThemeHelper.GeOpenDoorButton());
        }

        /// <summary>
        /// Marshalled to the UI thread because the CallerName setter can run on any thread.
        /// </summary>
        private void SetCallerName(string callerName)
        {
            RunOnUiThread(() =>
            {
                if (string.IsNullOrEmpty(callerName))
                {
                    callerName = GetString(Resource.String.Klokketelefon);
                }
                _ringingView.SetDoorName(callerName);
                _callView.SetDoorName(callerName);
            });
        }

        /// <summary>
        /// Both paths stop the ring sound, show the lock view, reject the SIP session and close.
        /// With open true the door request runs on a background task, and the call is rejected
        /// after the 5000 ms wait whatever the HTTP status, which is only logged.
        /// </summary>
        private void ShowLockView(bool open)
        {
            MediaHelper.StopPlayCallSound();
            _lockView.Visibility = ViewStates.Visible;
            if (open)
            {
                Task.Run(async () =>
                {
                    var result = await _webClient.OpenDoorAsync(_sipManager.SipDevice.SipServerHost, _sipManager.SipDevice.DeviceName, _sipManager.SipDevice.DeviceSecret).ConfigureAwait(false);
                    SipManager.LogGui("OPEN DOOR", result == HttpStatusCode.OK ? "OK" : "Error", $"sessionId = {_sessionId}, sipDevice = {SipManager.SipDeviceToString(_sipManager.SipDevice)}");
                    await Task.Delay(OpenDoorDelay).ConfigureAwait(false);
                    // View changes go to the UI thread; the rejection and CloseCall below stay on
                    // the background task.
                    RunOnUiThread(() =>
                    {
                        _lockView.InitView(LockViewType.Unlocked);
                        _lockView.Animate()?.Alpha(1).SetDuration(AnimationDuration).Start();
                    });
                    _sipManager.RejectCall(_sessionId, null);
                    CloseCall();
                });
            }
            else
            {
                // Rejecting without opening shows the locked state and closes straight away.
                _lockView.InitView(LockViewType.Locked);
                _lockView.Animate()?.Alpha(1).SetDuration(AnimationDuration).Start();
                _sipManager.RejectCall(_sessionId, null);
                CloseCall();
            }
        }
        
        private void ShowCallView()
        {
            _ringingView.Visibility = ViewStates.Gone;
            _callView.Visibility = ViewStates.Visible;
            // The open-door button is offered only for incoming calls.
            _openDoorButton.Visibility = _isIncomingCall ? ViewStates.Visible : ViewStates.Gone;
        }
        
        private void AnswerCall(long sessionId, bool muteIncomingAudio, bool muteOutgoingAudio)
        {
            MediaHelper.StopPlayCallSound();
            ShowCallView();
            Session session;
            // -1 from OnAnswerClick means take whichever incoming call CallManager finds; any
            // other id looks up that exact session.
            if (sessionId > -1)
            {
                session = CallManager.Instance.FindSessionBySessionID(sessionId);
            }
            else
            {
                session = CallManager.Instance.FindIncomingCall();
            }
            Logger.Debug($"CallActivity AnswerCall: sessionId = {sessionId}, muteIncomingAudio = {muteIncomingAudio}, muteOutgoingAudio = {muteOutgoingAudio}, _sessionId = {_sessionId}, session = {Session.ToString(session)}", DebugOptions.Sip);
            
            // With no usable session nothing is answered, although the call view is already
            // showing.
            if (session != null && !session.IsIdle && session.SessionID > -1)
            {
                _sessionId = session.SessionID;
                _sipManager.AnswerCall(session.SessionID);
                // Video is muted both ways when the session has none: HasVideo false passes true,
                // true as the last two arguments.
                _sipManager.Mute(session.SessionID, muteIncomingAudio, muteOutgoingAudio, !session.HasVideo, !session.HasVideo); // Incoming - Outgoing - Video
                _muteIncomingAudio = muteIncomingAudio;
                _muteOutgoingAudio = muteOutgoingAudio;
                // Remote video is routed to the call view's renderer; OnDestroy detaches it again.
                if (session.HasVideo)
                {
                    _callView.SetRemoteVideoOn();
                    _sipManager.SetRemoteVideoWindow(session.SessionID, _callView.RemoteVideoRenderer);
                }
            };
        }

        public void CancelCall()
        {
            Logger.Debug($"CallActivity CancelCall: _sessionId = {_sessionId}", DebugOptions.Sip);
            // Acts only while _sessionId is 0, which holds before AnswerCall stores a session and
            // after CloseCall resets it.
            if (_sessionId == 0)
            {
                _sipManager.RejectCall(_sessionId, "Answered on another device");
                CloseCall();
            }
        }

        public void CloseCall()
        {
            var isFinishingOrDestroyed = Utils.IsFinishingOrDestroyed(this);
            Logger.Debug($"CallActivity CloseCall: _sessionId = {_sessionId}, isFinishingOrDestroyed = {isFinishingOrDestroyed}", DebugOptions.Sip);
            MediaHelper.StopPlayCallSound();
            // The ring sound is stopped even when already finishing; only the fade and Finish are
            // skipped.
            if (isFinishingOrDestroyed) return;
            // Reset before the delay, so CancelCall sees no session while the screen fades.
            _sessionId = 0;
            // Awaiting inside the UI callback keeps the view updates on the UI thread; Finish is
            // posted for after the 500 ms fade.
            RunOnUiThread(async () =>
            {
                await Task.Delay(CloseCallDelay);
                _parentContainer?.Animate().Alpha(0).SetDuration(AnimationDuration).Start();
                _parentContainer?.PostDelayed(() =>
                {
                    Finish();
                }, AnimationDuration);
            });
        }
        
        /// <summary>
        /// Answers muted in both directions; OnConversationModeEntered later turns both on.
        /// </summary>
        public void OnAnswerClick()
        {
            AnswerCall(-1, true, true);
        }

        public void OnRejectClick()
        {
            Logger.Debug($"CallActivity OnRejectClick: _sessionId = {_sessionId}", DebugOptions.Sip);
            ShowLockView(false);
        }

        public void OnConversationModeEntered()
        {
            MediaHelper.StopPlayCallSound();
            _muteIncomingAudio = false;
            _muteOutgoingAudio = false;
            _sipManager.Mute(_sessionId, _muteIncomingAudio, _muteOutgoingAudio, false, false);
        }
        
        public void OnSilentClick(bool on)
        {
            // on true means the microphone is live, so outgoing audio is muted only when on is
            // false; the stored incoming flag is re-sent unchanged and video is passed as unmuted.
            _muteOutgoingAudio = !on;
            _sipManager.Mute(_sessionId, _muteIncomingAudio, _muteOutgoingAudio, false, false);
        }

        public void OnSpeakersClick(bool on)
        {
            // on true means remote audio is heard; the stored outgoing flag is re-sent unchanged.
            _muteIncomingAudio = !on;
            _sipManager.Mute(_sessionId, _muteIncomingAudio, _muteOutgoingAudio, false, false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // In kiosk mode the screen is locked while visible and unlocked again in OnPause,
            // keeping the two calls paired.
            if(ApplicationPreferences.GetKioskMode())
                ScreenHelper.LockScreen(this);
        }
        protected override void OnPause()
        {
            base.OnPause();
            if (ApplicationPreferences.GetKioskMode())
                ScreenHelper.UnlockScreen();
        }

        protected override void OnDestroy()
        {
            Logger.Debug($"CallActivity OnDestroy: this = {this}, Instance = {Instance}", DebugOptions.Sip);
            if (Instance == this)
            {
                Instance = null;
            }
            MediaHelper.StopPlayCallSound();
            if (!_isIncomingCall && _sipManager != null)
            {
                _sipManager.InviteAnswered -= OnSipManagerInviteAnswered;
            }
            // -1 with null detaches remote video before the renderer is released.
            _sipManager?.SetRemoteVideoWindow(-1, null);
            _callView?.RemoteVideoRenderer?.Release();
            base.OnDestroy();
        }
    }
}
