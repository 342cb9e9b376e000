/*
 * Provides the shared header used by the modal views: an upper-cased title and an exit text
 * control. Both are sized from the screen configuration. SetParams applies the title, the theme
 * colours and the exit handler. The other public methods adjust the background or the exit control
 * afterwards. SetDarkBackground reads the theme helper stored by SetParams, so it only works after
 * that call.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Veltelio;
using Java.Lang;


namespace EvneRex
{
    [Register("com.veltelio.ModalView")]
    public class ModalView : RelativeLayout
    {
        [Bind(Resource.Id.modalTitle)]
        public TextView ModalTitle { get; private set; }

        [Bind(Resource.Id.modalExit)]
        public TextView ModalExit { get; private set; }

        [Bind(Resource.Id.container)]
        public View Container { get; private set; }

        ThemeHelper ThemeHelper;
        Context _context;

        public ModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public ModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public ModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.modal_view, this);
            _context = context;
            Utils.InitializeBindings(this);

            ScreenSizingConfig screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);

            // The exit text is 1.2 times the title size. A title size of 20 sp gives an exit text
            // of 24 sp.
            ModalTitle.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Title * 1f);
            ModalExit.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Title * 1.2f);

        }

        /// <summary>
        /// Can be called again on the same view. The title is replaced each time and the exit
        /// handler is not duplicated. The image argument is accepted but not read here.
        /// </summary>
        public void SetParams(ThemeHelper ThemeHelper, string title, int imageResurces, EventHandler onExitClick, string lowerCaseTitle = null)
        {
            this.ThemeHelper = ThemeHelper;

            var textColor = new Color(ThemeHelper.GetTextColor());
            var themeColor = new Color(ThemeHelper.GetThemeColor());

            // Only the main title is upper-cased. The optional lowerCaseTitle is appended as
            // given, so "events" plus " (3)" shows as "EVENTS (3)".
            ModalTitle.Text = title.ToUpper();

            if (lowerCaseTitle != null)
            {
                ModalTitle.Append(lowerCaseTitle);
            }

            // Removing the handler before adding it means repeated SetParams calls with the same
            // handler leave one subscription, so one tap runs it once.
            ModalExit.Click -= onExitClick;
            ModalExit.Click += onExitClick;

            ModalTitle.SetTextColor(textColor);
            ModalExit.SetTextColor(themeColor);
        }

        /// <summary>
        /// Changes the background only when the stored theme is dark. With a light theme the
        /// container keeps its current colour.
        /// </summary>
        public void SetDarkBackground()
        {
            if (this.ThemeHelper.IsDarkTheme())
            {
                Container.SetBackgroundColor(new Color(ContextCompat.GetColor(this.Context, Resource.Color.service_background_dark)));
            }
        }

        public void SetNoBackground()
        {
            Container.SetBackgroundColor(Color.Transparent);
        }

        public void SetNoCloseButton()
        {
            ModalExit.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The exit control is a TextView, so its "icon" is whatever text is set here.
        /// </summary>
        public void SetCloseButtonIcon(string iconCode)
        {
            ModalExit.Text = iconCode;
        }
    }
}
