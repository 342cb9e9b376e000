/*
 * Runs the call screen. It inflates its layout, binds the widgets and forwards button taps to an
 * ICallView held in parentDelegate. The view keeps its own speaker and microphone flags. Each tap
 * flips a flag, reports the new value to the delegate and redraws that button, using SetSpeakersOn
 * or SetMicOn for the "on" look. SetParams chooses which of two containers is visible: the
 * mute-mode group, shown for incoming calls, or the conversation group. Tapping answer switches
 * from the first to the second. SetTheme recolours everything and ends with both toggles in their
 * "on" look.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Com.Portsip;
using EvneRex;
using EvneRex.Interfaces;

namespace EvneRex.Views
{
    /// <summary>
    /// The Register attribute exposes the class under a Java name, so Android layout XML can create
    /// this view by that name.
    /// </summary>
    [Register("com.veltelio.CallView")]
    public class CallView : RelativeLayout
    {
        Context _context;
        /// <summary>
        /// This receives every button event. While it is null, the null-conditional calls mean taps
        /// only change the view's own visuals.
        /// </summary>
        internal ICallView parentDelegate;

        /// <summary>
        /// Both flags start true, matching the look drawn by SetSpeakersOn and SetMicOn. Each tap
        /// negates the flag before reporting it, so the first tap on either button sends false.
        /// </summary>
        bool speakerOn = true;
        bool silentOn = true;

        /// <summary>
        /// Each Bind id ties the property to a view of the inflated layout. Initialize uses these
        /// properties right after Utils.InitializeBindings, so that call must have filled them.
        /// </summary>
        [Bind(Resource.Id.DoorName)]
        public TextView DoorName { get; private set; }

        [Bind(Resource.Id.SpeakerText)]
        public TextView SpeakerText { get; private set; }

        [Bind(Resource.Id.SpeakerSilentText)]
        public TextView SilentText { get; private set; }

        [Bind(Resource.Id.SpeakerButton)]
        public ImageView SpeakerButton { get; private set; }

        [Bind(Resource.Id.SilentButton)]
        public ImageView SilentButton { get; private set; }

        [Bind(Resource.Id.RejectButton)]
        public ImageView RejectButton { get; private set; }

        [Bind(Resource.Id.DoorSpeakerLogo)]
        public ImageView DoorSpeakerLogo { get; private set; }

        [Bind(Resource.Id.Logo)]
        public ImageView Logo { get; private set; }

        [Bind(Resource.Id.MuteModeContainer)]
        public View MuteModeContainer { get; private set; }

        [Bind(Resource.Id.ConversationModeContainer)]
        public View ConversationModeContainer { get; private set; }

        [Bind(Resource.Id.AnswerButton)]
        public ImageView AnswerButton { get; private set; }

        [Bind(Resource.Id.RejectButton2)]
        public ImageView RejectButton2 { get; private set; }

        [Bind(Resource.Id.Container)]
        public View Container { get; private set; }

        [Bind(Resource.Id.RemoteViewContainer)]
        public RelativeLayout RemoteViewContainer { get; private set; }

        [Bind(Resource.Id.RemoteVideoRenderer)]
        public PortSIPVideoRenderer RemoteVideoRenderer { get; private set; }

        /// <summary>
        /// All three constructors run the same Initialize, so the view is wired the same way
        /// whether it is built in code or from layout XML.
        /// </summary>
        public CallView(Context context) : base(context)
        {
            Initialize(context);
        }

        public CallView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public CallView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize(context);
		}

        void Initialize (Context context)
		{
			// Inflating with this as root attaches the layout's children to this RelativeLayout.
			// That has to happen before InitializeBindings, or the bound ids would not exist yet.
			Inflate(context, Resource.Layout.CallView, this);
            _context = context;

            Utils.InitializeBindings(this);

            // Aspect-fit scaling keeps the remote picture's proportions inside the renderer
            // instead of stretching it.
            RemoteVideoRenderer.SetScalingType(PortSIPVideoRenderer.ScalingType.ScaleAspectFit);

            RejectButton.Click += delegate 
            { 
                parentDelegate?.OnRejectClick();
            };

            SpeakerButton.Click += delegate
            {
                // The flag is toggled before the delegate is told, so the delegate receives the
                // new state. Starting from true, a tap sends false and draws the off look below.
                speakerOn = !speakerOn;

                parentDelegate?.OnSpeakersClick(speakerOn);

                if (!speakerOn)
                {
                    SpeakerButton.SetImageResource(Resource.Drawable.SpeakerOff);
                    // In the off state the button gets the ActiveButtonColor tint and the plain
                    // border. SetSpeakersOn uses white and the green border instead.
                    SpeakerButton.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.ActiveButtonColor)));
                    SpeakerButton.SetBackgroundResource(Resource.Drawable.ButtonBorder);

                    // The off state shows the speakerOn string, while SetSpeakersOn shows
                    // speakerOnActive.
                    SpeakerText.SetText(Resource.String.speakerOn);
                }
                else
                {
                    SetSpeakersOn();
                }
            };

            SilentButton.Click += delegate 
            {
                silentOn = !silentOn;

                // This is the same toggle-then-notify order as the speaker button. Off draws
                // MicOff with the active tint and the speakerSilent text, and on goes through
                // SetMicOn.
                parentDelegate?.OnSilentClick(silentOn);

                if (!silentOn)
                {
                    SilentButton.SetImageResource(Resource.Drawable.MicOff);
                    SilentButton.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.ActiveButtonColor)));
                    SilentButton.SetBackgroundResource(Resource.Drawable.ButtonBorder);

                    SilentText.SetText(Resource.String.speakerSilent);
                }
                else
                {
                    SetMicOn();
                }
            };

            AnswerButton.Click += delegate 
            {
                // The delegate is notified before the containers are swapped. Afterwards the view
                // shows the same state that SetParams(false) produces.
                parentDelegate?.OnConversationModeEntered();

                MuteModeContainer.Visibility = ViewStates.Gone;
                ConversationModeContainer.Visibility = ViewStates.Visible;
            };

            RejectButton2.Click += delegate 
            { 
                // The second reject button raises the same OnRejectClick as the first.
                parentDelegate?.OnRejectClick();
            };
        }

        public void SetTheme(ThemeHelper ThemeHelper)
        {
            var textColor = new Color(ThemeHelper.GetTextColor());
            var themeColor = new Color(ThemeHelper.GetThemeColor());
            var hintColor = new Color(ThemeHelper.GetTextHintColor());
            var backgroundColor = new Color(ThemeHelper.GetBackgroundColor());

            Container.SetBackgroundColor(backgroundColor);

            Logo.SetColorFilter(textColor);

            DoorName.SetTextColor(themeColor);
            SilentText.SetTextColor(textColor);
            SpeakerText.SetTextColor(textColor);

            // These icons are forced to white whatever the theme is. Only the container, logo and
            // text colours follow ThemeHelper.
            DoorSpeakerLogo.SetColorFilter(Color.White);
            SilentButton.SetColorFilter(Color.White);
            SpeakerButton.SetColorFilter(Color.White);
            RejectButton.SetColorFilter(Color.White);
            RejectButton2.SetColorFilter(Color.White);
            AnswerButton.SetColorFilter(Color.White);

            // Finishing with both "on" looks overwrites the speaker and mic tints just set, and
            // gives both buttons the green border and active texts.
            SetSpeakersOn();
            SetMicOn();
        }

        /// <summary>
        /// This changes visuals only. It does not touch speakerOn and does not notify the delegate.
        /// </summary>
        public void SetSpeakersOn()
        {
            SpeakerButton.SetImageResource(Resource.Drawable.SpeakerOn);
            SpeakerButton.SetColorFilter(Color.White);
            SpeakerButton.SetBackgroundResource(Resource.Drawable.ButtonGreenBorder);

            SpeakerText.SetText(Resource.String.speakerOnActive);
        }

        public void SetMicOn()
        {
            SilentButton.SetImageResource(Resource.Drawable.MicOn);
            SilentButton.SetColorFilter(Color.White);
            SilentButton.SetBackgroundResource(Resource.Drawable.ButtonGreenBorder);

            SilentText.SetText(Resource.String.speakerSilentActive);
        }

        public void SetDoorName(string title)
        {
            DoorName.Text = title;
        }

        /// <summary>
        /// This shows the remote video container and hides the door name and logo. Nothing in this
        /// class shows them again.
        /// </summary>
        public void SetRemoteVideoOn()
        {
            RemoteViewContainer.Visibility = ViewStates.Visible;
            DoorName.Visibility = ViewStates.Gone;
            DoorSpeakerLogo.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// True shows the mute-mode group and hides the conversation group; false does the reverse.
        /// </summary>
        public void SetParams(bool isIncomingCall)
        {
            if (isIncomingCall)
            {
                MuteModeContainer.Visibility = ViewStates.Visible;
                ConversationModeContainer.Visibility = ViewStates.Gone;
            }
            else
            {
                MuteModeContainer.Visibility = ViewStates.Gone;
                ConversationModeContainer.Visibility = ViewStates.Visible;
            }
        }
	}
}
