/*
 * Shows the house mode tile: a row of mode buttons and, on tablets only, a large icon with a
 * "current mode" line. Initialize inflates and binds the layout and wires the settings card.
 * SetParams then builds the HousemodusAdapter on the view's message queue, shows the current mode,
 * subscribes to the HouseModus Update event and asks the client to register it. Clicks come back
 * through OnHousemodusClick, which sends the matching command, and OnDestroyView removes the
 * subscription.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using A = Android;

namespace EvneRex
{
    using Veltelio;

    public class HousemodusView : RelativeLayout, IHousemodusAdapter, IDestroyable
    {
        Android.App.Activity _context;
        HousemodusAdapter _housemodusAdapter;
        LinearLayoutManager _linearManager;
        HouseModus _houseModus;
        /// <summary>
        /// Icons for the mode buttons and the tablet image, paired with _actions by index.
        /// </summary>
        List<int> _icons;
        bool _isTablet;

        /// <summary>
        /// Starts empty so lookups work before SetParams, which replaces it with the caller's list.
        /// </summary>
        List<string> _actions = new List<string>();
        internal IHousemodusView ParentDelegate;

        [Bind(Resource.Id.settingsCard)]
        public CardView Card { get; private set; }
        [Bind(Resource.Id.imageContainer)]
        public LinearLayout ImageContainer { get; private set; }
        [Bind(Resource.Id.mainImage)]
        public ImageView MainImage { get; private set; }
        [Bind(Resource.Id.modusText)]
        public TextView ModusText { get; private set; }
        [Bind(Resource.Id.housemodusList)]
        public RecyclerView HousemodusList { get; private set; }

        public HousemodusView(Context context) : base(context)
        {
            Initialize(context);
        }

        public HousemodusView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HousemodusView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.housemodus_view, this);
            Utils.InitializeBindings(this);
            Card.SetSettings(OnSettingsClick);
            _linearManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
            HousemodusList.SetLayoutManager(_linearManager);

            _context = context as Android.App.Activity;
            _icons = new List<int>() { Resource.Drawable.check, Resource.Drawable.director, Resource.Drawable.palmtree, Resource.Drawable.bed };

            _isTablet = ScreenHelper.IsTablet;
            // On phones the image container is removed from the layout. On tablets the image gets
            // a fixed tint, which SetParams later replaces with the theme colour.
            if (!_isTablet)
            {
                ImageContainer.Visibility = ViewStates.Gone;
            }
            else
            {
                MainImage.SetColorFilter(new A.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_context, Resource.Color.flgBlue1)));
            }
            ScreenSizingConfig screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            ModusText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.SubTitle);
        }

        public void SetParams(List<string> actions, HouseModus houseModus, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper)
        {
            _actions = actions;
            _houseModus = houseModus;
            Card.SetParams(_context.GetString(Resource.String.hausmodus), ThemeHelper, Resource.Drawable.modus);
            SetBackgroundColor(new A.Graphics.Color(ThemeHelper.GetTileBackgroundColor()));

            // Deferred to the UI queue; the adapter is created before OnUpdateHouseModus is
            // called, since that handler selects a row on it.
            Post(() =>
            {
                var color = new Android.Graphics.Color(ThemeHelper.GetThemeColor());
                MainImage.SetColorFilter(color);
                ModusText.SetTextColor(color);

                _housemodusAdapter = new HousemodusAdapter(_context, actions, _icons, ThemeHelper);
                _housemodusAdapter.parentDelegate = this;
                HousemodusList.SetAdapter(_housemodusAdapter);

                var config = ScreenHelper.PopulateCellConfig(_context);
                var margin = ScreenHelper.GetButtonMargin(config, _context, 4);
                // Uses the same margin the adapter subtracted when sizing items, so the padded row
                // fills the cell width.
                HousemodusList.SetPadding(margin, 0, margin, 0);

                OnUpdateHouseModus(null, new Veltelio.UpdateEventArgs());
                _houseModus.Update += OnUpdateHouseModus;
                client?.RegisterAndSubscribeToObjectAsync(_houseModus).ConfigureAwait(false);
            });
        }

        public void OnSettingsClick(object sender, EventArgs e)
        {
            ParentDelegate?.OnHousemodusSettingsClick(_houseModus);
        }

        private void OnUpdateHouseModus(object sender, Veltelio.UpdateEventArgs e)
        {
            // A status whose text is "in", in any letter case, is mapped to "Home"; any other
            // status keeps its text. FindIndex then needs an exact, case-sensitive match, and a
            // result of -1 clears the highlight and leaves the tablet image unchanged.
            var modus = _houseModus.ImmediateStatus.ToString().ToLower() == "in" ? "Home" : _houseModus.ImmediateStatus.ToString();
            int actionIndex = _actions.FindIndex(x => x == modus);
            _context.RunOnUiThread(() => {
                if (_isTablet)
                {
                    if(actionIndex != -1)
                        MainImage.SetImageResource(_icons[actionIndex]);
                    // The string resource named after the lowercased mode replaces %mode% in the
                    // current_modus text.
                    var localeId = _context.Resources.GetIdentifier(modus.ToLower(), "string", _context.PackageName);
                    var modeText = _context.Resources.GetString(localeId);
                    var text = _context.GetString(Resource.String.current_modus).Replace("%mode%", modeText);
                    ModusText.Text = text;
                }
                _housemodusAdapter.SetSelectedValue(actionIndex);
            });
        }

        public void OnHousemodusClick(string title)
        {
            // Matches the action string case-insensitively; an unknown title sends no command. The
            // command tasks are not awaited.
            switch (title.ToLower())
            {
                case "home":
                    _houseModus.InAsync().ConfigureAwait(false);
                    break;
                case "out":
                    _houseModus.OutAsync().ConfigureAwait(false);
                    break;
                case "away":
                    _houseModus.AwayAsync().ConfigureAwait(false);
                    break;
                case "night":
                    _houseModus.NightAsync().ConfigureAwait(false);
                    break;
                case "vacation":
                    _houseModus.VacationAsync().ConfigureAwait(false);
                    break;
            }
            // On tablets the image and text are set straight away from the pressed title, without
            // waiting for the Update event, which later sets them again from the reported status.
            if (_isTablet)
            {
                int actionIndex = _actions.FindIndex(x => x.ToLower() == title.ToLower());
                if (actionIndex != -1)
                    MainImage.SetImageResource(_icons[actionIndex]);
                var localeId = _context.Resources.GetIdentifier(title.ToLower(), "string", _context.PackageName);
                var modeText = _context.Resources.GetString(localeId);
                var text = _context.GetString(Resource.String.current_modus).Replace("%mode%", modeText);
                ModusText.Text = text;
            }

        }

        /// <summary>
        /// Undoes the single Update subscription made in SetParams; the null check covers a view
        /// destroyed before SetParams ran.
        /// </summary>
        public void OnDestroyView()
        {
            if (_houseModus != null)
            {
                _houseModus.Update -= OnUpdateHouseModus;
            }
        }
    }
}
