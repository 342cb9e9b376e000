/*
 * Shows an About panel that inflates its layout, binds its views, and sizes the texts from the
 * screen sizing config. It also loads the app logo and fills the version and year labels from the
 * package info and the clock. All three constructors run Initialize, so the panel works the same
 * whether it is built in code or inflated from XML. Colours are a separate step: the host calls
 * SetParams with a ThemeHelper after construction, and that call recolours the text, icons and
 * background. Privacy and terms taps go to parentDelegate, and the update check goes to the
 * hosting activity.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Java.Util;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xamarin.Essentials;
using Activity = Android.App.Activity;
using ContextCompat = AndroidX.Core.Content.ContextCompat;
using ImageView = Android.Widget.ImageView;
using RelativeLayout = Android.Widget.RelativeLayout;
using TextView = Android.Widget.TextView;
using Uri = Android.Net.Uri;

namespace EvneRex.Views
{
    // AboutView for showing the About view of the App

    [Register("com.veltelio.AboutView")]
    public class AboutView : RelativeLayout
    {
        /// <summary>
        /// Stays null until SetParams runs. SetTheme reads it and is only called from SetParams, so
        /// theming cannot happen before a helper exists.
        /// </summary>
        ThemeHelper themeHelper;
        Context _context;

        [Bind(Resource.Id.closeIconPopup)] public ImageView ExitButton { get; private set; }
        [Bind(Resource.Id.buildingsLogo)] public ImageView Logo { get; private set; }
        [Bind(Resource.Id.aboutContainer)] public View Container { get; private set; }
        [Bind(Resource.Id.aboutText)] public TextView AboutText { get; private set; }

        [Bind(Resource.Id.evneRexLogo)] public ImageView LogoImage { get; private set; }
        [Bind(Resource.Id.versionText)] public TextView VersionText  { get; private set; }
        [Bind(Resource.Id.basicLabelYear)] public TextView YearText { get; private set; }
        [Bind(Resource.Id.aboutLabelCopyright)] public TextView DetailsText { get; private set; }
        [Bind(Resource.Id.aboutLabelCheckForUpdates)] public TextView CheckForUpdatesText { get; private set; }
        [Bind(Resource.Id.privacyText)] public TextView PrivacyText { get; private set; }
        [Bind(Resource.Id.termsOfUseText)] public TextView TermsText { get; private set; }
        /// <summary>
        /// Set by the host. Privacy and terms taps are silently ignored while it is null, because
        /// they are called through ?.
        /// </summary>
        internal IAboutView parentDelegate;
        public AboutView(Context context) : base(context) { Initialize(context); }
        public AboutView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(context); }
        public AboutView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(context); }

        void Initialize(Context context)
        {
            // Inflating with this panel as root puts the layout's views under it, so the id-bound
            // properties below have views to resolve.
            Inflate(context, Resource.Layout.aboutOptionsView, this);

            Utils.InitializeBindings(this);

            _context = context;
            // The panel closes through the activity's back handling, which requires the context
            // passed in to be an Activity.
            ExitButton.Click += (sender, e) => { (context as Activity).OnBackPressed(); };

            CheckForUpdatesText.Click += OnCheckForUpdatesClick;
            PrivacyText.Click += (sender, e) => { parentDelegate?.OnPrivacyPolicyClicked(); };
            TermsText.Click += (sender, e) => { parentDelegate?.OnTermsOfUsageClicked(); };

            var sizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            AboutText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Title);
            VersionText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Title);
            CheckForUpdatesText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Body);
            PrivacyText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Body);
            TermsText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Body);
            YearText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Footnote);
            DetailsText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Footnote);

            Glide.With(context).Load(Resource.Drawable.appLogoAboutView).Into(LogoImage);

            // Flag 0 asks only for basic package info, which is enough for VersionName. The
            // context must again be an Activity.
            var packageInfo = (context as Activity).PackageManager.GetPackageInfo(context.PackageName, 0);
            // The end year comes from the clock when the view is created, so it only changes when
            // the panel is rebuilt.
            YearText.Text = "2009 - " + DateTime.Now.Year.ToString() + " " + context.GetString(Resource.String.aboutUnityLabel);
            VersionText.Text = context.GetString(Resource.String.Version) + " " + packageInfo.VersionName;
        }

        private void OnCheckForUpdatesClick(object sender, EventArgs e)
        {
            // Runs the update check on a pool thread so the click handler returns at once. The
            // hosting context must be an AutomationActivity.
            Task.Run(() =>
            {
                (_context as AutomationActivity).CheckSoftwareUpdateAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Must be called after construction for the panel to be themed. It stores the helper first
        /// because SetTheme reads it.
        /// </summary>
        public void SetParams(ThemeHelper ThemeHelper)
        {
            themeHelper = ThemeHelper;

            SetTheme();
        }

        void SetTheme()
        {
            var logoImageFilterColor = themeHelper.GetDefaultLogoImageFilterColor();
            var iconsDimColor = new Android.Graphics.Color(logoImageFilterColor);

            var textColor = new Android.Graphics.Color(themeHelper.GetTextColor());
            var modalBackgroundColor = new Android.Graphics.Color(themeHelper.GetModalBackgroundColor());

            AboutText.SetTextColor(textColor);
            VersionText.SetTextColor(textColor);
            YearText.SetTextColor(textColor);
            DetailsText.SetTextColor(textColor);
            CheckForUpdatesText.SetTextColor(textColor);
            PrivacyText.SetTextColor(textColor);
            TermsText.SetTextColor(textColor);

            // Both logos and the close icon are tinted with the text colour, so they contrast with
            // the modal background the same way the labels do.
            Logo.SetColorFilter(textColor);
            LogoImage.SetColorFilter(textColor);
            ExitButton.SetColorFilter(textColor);

            Container.SetBackgroundColor(modalBackgroundColor);
        }
    }
}
