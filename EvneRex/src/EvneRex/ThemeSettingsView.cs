/*
 * Lets the user preview and save a color theme. It keeps two ThemeHelpers. ThemeHelper is the
 * theme passed in through SetParams. LocalThemeHelper is the theme picked in the list but not yet
 * saved. SetParams must run after construction: it creates the adapter, marks the current theme,
 * and paints the view. A tap in the adapter calls OnThemeSelected, which builds LocalThemeHelper
 * and repaints through SetTheme. Save stores the pick and reloads the activity only when the pick
 * differs from the current theme. The Register attribute gives the class a Java name so layouts
 * can reference it.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EvneRex.Interfaces;

namespace EvneRex
{
    [Register("com.veltelio.ThemeSettingsView")]
    public class ThemeSettingsView: RelativeLayout, IThemeSettingsAdapter
    {

        ThemeSettingsAdapter _themeSettingsAdapter;
        ThemeHelper ThemeHelper, LocalThemeHelper;
        Context _context;
        ProfilePreferences prefs;

        #region Bindings
        [Bind(Resource.Id.settings_back_button)]
        public ImageView ExitButton { get; private set; }

        [Bind(Resource.Id.undoLogo)]
        public ImageView Logo { get; private set; }

        [Bind(Resource.Id.container)]
        public View Container { get; private set; }

        [Bind(Resource.Id.theme_settings_text)]
        public TextView SettingsText { get; private set; }

        [Bind(Resource.Id.settings_save_button)]
        public ImageView SaveButton { get; private set; }

        [Bind(Resource.Id.choose_theme_text)]
        public TextView ChooseText { get; private set; }

        [Bind(Resource.Id.themesList)]
        public RecyclerView ThemesList { get; private set; }


        #endregion


        public ThemeSettingsView(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public ThemeSettingsView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context);
        }

        public ThemeSettingsView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.preferences_theme_settings_layout, this);
            Utils.InitializeBindings(this);
            _context = context;
           
            
            var isTablet = ScreenHelper.IsTablet;
            // Tablets show a grid with 3 columns in landscape and 2 in portrait. Phones show a
            // single vertical list.
            var numOfItems = Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape ? 3 : 2;
            // The cast gives both branches the common type LinearLayoutManager, which
            // GridLayoutManager derives from.
            var layoutManager = isTablet ? (LinearLayoutManager) new GridLayoutManager(context, numOfItems) : new LinearLayoutManager(context);

            ThemesList.SetLayoutManager(layoutManager);
            prefs = new ProfilePreferences();

            SaveButton.Click += SaveButtonClicked;
            // The context must be an Activity, since the cast result is used directly.
            ExitButton.Click += (sender, e) =>
            {
                (context as Android.App.Activity).OnBackPressed();
            };

            var sizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            SettingsText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Title);
            ChooseText.SetTextSize(ComplexUnitType.Sp, sizingConfig.SubTitle);
        }

        /// <summary>
        /// Clears any earlier unsaved preview, so the view starts from the theme passed in. The
        /// adapter must exist before SetTheme runs, because SetTheme calls into it.
        /// </summary>
        public void SetParams(ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;
            LocalThemeHelper = null;
            _themeSettingsAdapter = new ThemeSettingsAdapter(_context, ThemeHelper);
            ThemesList.SetAdapter(_themeSettingsAdapter);
            _themeSettingsAdapter.parentDelegate = this;
            _themeSettingsAdapter.SetSelectedValue(GetPosition());

            SetTheme();
        }

        void SetTheme()
        {
            // A preview pick takes priority over the theme passed in, so the screen reflects the
            // choice before it is saved.
            var themeHelper = LocalThemeHelper != null ? LocalThemeHelper : ThemeHelper;
            var logoImageFilterColor = new Color(themeHelper.GetDefaultLogoImageFilterColor());
            var textColor = new Color(themeHelper.GetTextColor());
            var modalBackgroundColor = new Color(themeHelper.GetModalBackgroundColor());
            ChooseText.SetTextColor(textColor);
            SettingsText.SetTextColor(textColor);
            Logo.SetColorFilter(textColor);
            ExitButton.SetColorFilter(textColor);
            Container.SetBackgroundColor(modalBackgroundColor);
            SaveButton.SetColorFilter(new Color(themeHelper.GetThemeColor()));
            _themeSettingsAdapter.SetThemeHelper(themeHelper);
        }

        /// <summary>
        /// Positions 0 to 4 follow the adapter's order of names. Any other position leaves
        /// LocalThemeHelper unchanged, but the theme is still reapplied. For example, if the
        /// current theme is LightBlue and the user taps position 3, the view previews LightPink.
        /// </summary>
        public void OnThemeSelected(int position)
        {
            switch (position)
            {
                case 0:
                    LocalThemeHelper = new ThemeHelper(_context, ThemeColor.LightBlue);
                    break;

                case 1:
                    LocalThemeHelper = new ThemeHelper(_context, ThemeColor.LightOrange);
                    break;

                case 2:
                    LocalThemeHelper = new ThemeHelper(_context, ThemeColor.LightGreen);
                    break;

                case 3:
                    LocalThemeHelper = new ThemeHelper(_context, ThemeColor.LightPink);
                    break;
                case 4:
                    LocalThemeHelper = new ThemeHelper(_context, ThemeColor.Dark);
                    break;
            }

            SetTheme();
        }

        /// <summary>
        /// Nothing is stored until a theme has been picked. Continuing the example, saving
        /// LightPink stores it. Because it differs from LightBlue, ReloadAsync runs, but only when
        /// the context is an AutomationActivity.
        /// </summary>
        public void SaveButtonClicked(object sender, EventArgs e)
        {
            if (LocalThemeHelper != null && prefs != null)
            {
                prefs.SaveTheme(LocalThemeHelper.GetThemeColorEnum());
            }

            if (LocalThemeHelper != null && ThemeHelper != null && LocalThemeHelper.GetThemeColorEnum() != ThemeHelper.GetThemeColorEnum())
            {
                ((_context as AutomationActivity))?.ReloadAsync();
            }
       
        }

        /// <summary>
        /// This is the inverse of OnThemeSelected. Any ThemeColor not listed falls back to position
        /// 0.
        /// </summary>
        private int GetPosition()
        {
            switch (ThemeHelper.GetThemeColorEnum())
            {
                case ThemeColor.LightBlue:
                    return 0;

                case ThemeColor.LightOrange:
                    return 1;

                case ThemeColor.LightGreen:
                    return 2;

                case ThemeColor.LightPink:
                    return 3;
                case ThemeColor.Dark:
                    return 4;
            }

            return 0;
        }
    }


}
