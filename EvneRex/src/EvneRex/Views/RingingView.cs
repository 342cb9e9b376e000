/*
 * Call screen that shows a door name, a description, and answer and reject buttons. The three
 * constructors share Initialize, which inflates the layout, binds the child views, tints both
 * buttons white, starts in incoming-call mode and forwards button taps to parentDelegate.
 * SetParams switches between the incoming-call layout and the active-conversation layout, in which
 * the answer button is hidden and the reject button is relabelled.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using EvneRex.Interfaces;

namespace EvneRex.Views
{
    /// <summary>
    /// Registered under a Java name so XML layouts can create it through the attribute-set
    /// constructors.
    /// </summary>
    [Register("com.veltelio.RingingView")]
    public class RingingView : RelativeLayout
    {

        [Bind(Resource.Id.doorName)]
        public TextView DoorName { get; private set; }

        [Bind(Resource.Id.answerButtonContainer)]
        public Android.Views.View AnswerButtonContainer { get; private set; }

        [Bind(Resource.Id.answerButton)]
        public ImageView AnswerButton { get; private set; }

        [Bind(Resource.Id.rejectButton)]
        public ImageView RejectButton { get; private set; }

        [Bind(Resource.Id.rejectButtonText)]
        public TextView RejectButtonText { get; private set; }

        [Bind(Resource.Id.description)]
        public TextView Description { get; private set; }

        [Bind(Resource.Id.logo)]
        public ImageView Logo { get; private set; }

        [Bind(Resource.Id.container)]
        public Android.Views.View Container { get; private set; }

        /// <summary>
        /// Receives answer and reject taps; while it is null, taps are ignored.
        /// </summary>
        internal IRingingView parentDelegate;

        public RingingView(Context context) : base(context)
        {
            Initialize(context);
        }

        public RingingView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public RingingView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.ringing_view, this);
            Utils.InitializeBindings(this);
            // This white tint is fixed here and is not changed by SetTheme.
            RejectButton.SetColorFilter(Color.White);
            AnswerButton.SetColorFilter(Color.White);
            // Every new view starts in incoming-call mode until a caller passes false.
            SetParams(true);
            RejectButton.Click += (object sender, System.EventArgs e) =>
            {
                parentDelegate?.OnRejectClick();
            };

            AnswerButton.Click += (object sender, System.EventArgs e) =>
            {
                parentDelegate?.OnAnswerClick();
            };
        }

        public void SetTheme(ThemeHelper ThemeHelper)
        {
            var textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            var themeColor = new Android.Graphics.Color(ThemeHelper.GetThemeColor());
            var textHintColor = new Android.Graphics.Color(ThemeHelper.GetTextHintColor());
            var bgColor = new Android.Graphics.Color(ThemeHelper.GetBackgroundColor());

            Description.SetTextColor(textHintColor);
            Container.SetBackgroundColor(bgColor);
            Logo.SetColorFilter(textColor);
            // The door name uses the theme color, while the description uses the hint color.
            DoorName.SetTextColor(themeColor);
        }

        public void SetDoorName(string title)
        {
            DoorName.Text = title;
        }

        public void SetParams(bool isIncomingCall)
        {
            if (isIncomingCall)
            {
                Description.Text = Context.GetString(Resource.String.incoming_call_message);
                RejectButtonText.Text = Context.GetString(Resource.String.reject_buton);
                AnswerButtonContainer.Visibility = ViewStates.Visible;
            }
            else
            {
                Description.Text = Context.GetString(Resource.String.conversation_active_message);
                // During a conversation the reject button keeps its click handler but is labelled
                // next, and answering is no longer offered.
                RejectButtonText.Text = Context.GetString(Resource.String.next);
                AnswerButtonContainer.Visibility = ViewStates.Gone;
            }
        }
    }
}
