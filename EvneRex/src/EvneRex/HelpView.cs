/*
 * A help screen with two actions. The user manual opens IntroductionActivity with an isFromHelp
 * flag, and contact support is re-raised as ContactSupportClick for the owner to handle. The
 * invite entry is hidden, and SetTheme styles all three entries alike.
 */
using Android.Content;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using System;

namespace EvneRex
{
    public class HelpView : BaseNavigationView
    {
        #region Bindings

        [Bind(Resource.Id.HelpView_Invite)]
        public TextView InviteText { get; private set; }

        [BindAttribute(Resource.Id.HelpView_UserManual)]
        public TextView UserManualText { get; private set; }

        [BindAttribute(Resource.Id.HelpView_ContactSupport)]
        public TextView ContactSupportText { get; private set; }

        #endregion

        #region Custom events

        public event EventHandler ContactSupportClick;

        #endregion

        public HelpView(AutomationActivity activity) : base(
            activity, 
            Resource.Layout.view_help)
        {
            // The invite entry is hidden here, but SetTheme still styles it.
            InviteText.Visibility = ViewStates.Gone;
            UserManualText.Click += OnUserManualClick;
            ContactSupportText.Click += OnContactSupportClick;
        }

        private void OnUserManualClick(object sender, EventArgs e)
        {
            var introPageIntent = new Intent(Activity, typeof(IntroductionActivity));
            introPageIntent.PutExtra("isFromHelp", true);
            Activity.StartActivity(introPageIntent);
        }

        private void OnContactSupportClick(object sender, EventArgs e)
        {
            // The view does nothing itself here; subscribers decide what contact support does.
            ContactSupportClick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Applies the secondary modal background, the theme text colour and title-sized text.
        /// </summary>
        private void SetThemeToTextView(TextView textView)
        {
            textView.SetBackgroundColor(Theme.ModalBackgroundSecondaryColor);
            textView.SetTextColor(Theme.TextColor);
            textView.SetTextSize(Android.Util.ComplexUnitType.Sp, ScreenSizing.Title);
        }

        protected override void SetTheme()
        {
            base.SetTheme();
            SetThemeToTextView(InviteText);
            SetThemeToTextView(UserManualText);
            SetThemeToTextView(ContactSupportText);
        }
    }
}
