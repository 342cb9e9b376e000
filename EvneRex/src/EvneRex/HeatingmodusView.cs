/*
 * Renders the heating mode tile: a card with a row of mode buttons, a check mark when no zone
 * reports a warning, and otherwise a swipeable pager of zone warnings with up and down arrows.
 * SetParams stores the data and uses Post to defer adapter creation and subscriptions until the
 * view is laid out. The house thermostat mode object decides which button is highlighted, and a
 * button tap sends the matching mode back through that same object. ZoneWarning updates rebuild
 * the warnings pager, and OnDestroyView removes the handlers SetParams added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using static Android.Util.TypedValue;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using EvneRex.Adapters;
using EvneRex.Interfaces;
using EvneRex.Views;
using Button = Android.Widget.Button;
using Environment = System.Environment;
using Orientation = Android.Widget.Orientation;
using Veltelio;
using Android.Graphics.Drawables.Shapes;

namespace EvneRex
{
    public class HeatingmodusView : RelativeLayout, IHeatingAdapter, IDestroyable
    {

        private ThemeHelper ThemeHelper;

        Activity _context;
        bool _isTablet;
        internal IHeatingmodusView ParentDelegate;

        [Bind(Resource.Id.card_container)]
        public CardView Card { get; private set; }
        [Bind(Resource.Id.heatingmodi_list)]
        public RecyclerView HeatingList { get; private set; }
        [Bind(Resource.Id.check_image)]
        public ImageView CheckImage { get; private set; }
        [Bind(Resource.Id.check_container)]
        public LinearLayout CheckContainer { get; private set; }
        [Bind(Resource.Id.warnings_container)]
        public LinearLayout WarningsContainer { get; private set; }
        [Bind(Resource.Id.warnings_recycler_view)]
        public RecyclerView WarningsRecyclerView { get; private set; }
        [Bind(Resource.Id.arrow_up)]
        public ImageView ArrowUp { get; private set; }
        [Bind(Resource.Id.arrow_down)]
        public ImageView ArrowDown { get; private set; }
        [Bind(Resource.Id.all_ok)]
        public TextView AllOk { get; private set; }

        /// <summary>
        /// Mode names shown as buttons; OnHeatingClick compares them lowercased.
        /// </summary>
        List<string> _actions = new List<string>();
        LinearLayoutManager _linearManager;
        /// <summary>
        /// Only groups that have a ZoneWarning; filled in SetParams and used to show, update and
        /// unsubscribe warnings.
        /// </summary>
        List<HeatingHouseGroup> _zoneWarningHeatingHouses  = new List<HeatingHouseGroup>();

        CellConfig _config;
        HeatingmodusAdapter _heatingAdapter;
        HeatingHouseModus _heatingHouseModus;

        public HeatingmodusView(Context context) : base(context) { this.Initialize(context); }
        public HeatingmodusView(Context context, IAttributeSet attrs) : base(context, attrs) { this.Initialize(context); }
        public HeatingmodusView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { this.Initialize(context); }

        void Initialize(Context context)
        {
            _isTablet = ScreenHelper.IsTablet;

            Inflate(context, Resource.Layout.component_heating_mode, this);
            Utils.InitializeBindings(this);
            // Kept as an Activity because later steps call RunOnUiThread and GetString on it.
            _context = context as Activity;

            // The card's settings action opens the expanded modal through OnExpandClick.
            Card.SetSettings(OnExpandClick);

            this._linearManager = new LinearLayoutManager(context, AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal, false);
            HeatingList.SetLayoutManager(_linearManager);

            this._config = ScreenHelper.PopulateCellConfig(context as Activity);

            CheckImage.SetColorFilter(new Color(ContextCompat.GetColor(context, Resource.Color.success)));
            // On tablets the check area stacks vertically with a larger icon.
            if (_isTablet)
            {
                SetLayoutParametersForLandscape(_context, CheckContainer, CheckImage);
            }

            WarningsRecyclerView.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
            // Makes each swipe settle on exactly one warning.
            var pagerSnapHelper = new PagerSnapHelper();
            pagerSnapHelper.AttachToRecyclerView(WarningsRecyclerView);

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            AllOk.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.SubTitle);
        }

        internal static void SetLayoutParametersForLandscape(Context context, LinearLayout container, ImageView imageView)
        {
            container.Orientation = Orientation.Vertical;
            // 80 dp converted to pixels for the current density, e.g. 240 px at density 3.
            var size = (int) ApplyDimension(ComplexUnitType.Dip, 80, context.Resources.DisplayMetrics);

            var layoutParams = new LinearLayout.LayoutParams(size, size)
            {
                TopMargin = (int) ApplyDimension(ComplexUnitType.Dip, 5, context.Resources.DisplayMetrics),
                Gravity = GravityFlags.CenterHorizontal,
            };

            imageView.LayoutParameters = layoutParams;
        }

        public void SetParams(HeatingHouseModus heatingHouseModus, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper)
        {
            _actions = heatingHouseModus.Actions ?? new List<string>();
            _heatingHouseModus = heatingHouseModus;
            this.ThemeHelper = ThemeHelper;

            // Arrows stay hidden until the delayed setup in PopulateWarnings or a scroll of the
            // warnings pager shows them.
            ArrowDown.Visibility = ViewStates.Invisible;
            ArrowUp.Visibility = ViewStates.Invisible;

            Card.SetParams(_context.GetString(Resource.String.heating_mode), ThemeHelper, Resource.Drawable.icon_heating_mode_large);

            this.SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));

            // Deferred until after layout, so the list has a measured width when
            // HeatingmodusAdapter sizes its buttons.
            Post(() =>
            {
                var color = new Color(ThemeHelper.GetTextColor());
                var _color = new Color(ThemeHelper.GetThemeColor());
                this.ArrowUp.SetColorFilter(color);
                this.ArrowDown.SetColorFilter(color);
                this.AllOk.SetTextColor(color);

                this._heatingAdapter = new HeatingmodusAdapter(_context, this._actions, ThemeHelper)
                {
                    parentDelegate = this
                };
                HeatingList.SetAdapter(_heatingAdapter);

                var margin = ScreenHelper.GetButtonMargin(this._config, _context, 3);

                // HeatingmodusAdapter subtracts this same margin twice from the list width, so
                // buttons and padding together fill the row.
                HeatingList.SetPadding(margin, 0, margin, 0);

                if (heatingHouseModus.HouseThermostatModus != null)
                {
                    // Highlights the current mode before the first event arrives.
                    this.OnUpdateThermostatModus(null, new UpdateEventArgs());
                    heatingHouseModus.HouseThermostatModus.Update += this.OnUpdateThermostatModus;
                    _ = client?.RegisterAndSubscribeToObjectAsync(heatingHouseModus.HouseThermostatModus);
                }

                // Groups without a ZoneWarning never affect the warnings area.
                _zoneWarningHeatingHouses = heatingHouseModus.ThermostatGroups.Where(arg => arg.ZoneWarning != null).ToList();
                if (_zoneWarningHeatingHouses.Any())
                {
                    _zoneWarningHeatingHouses.ForEach(obj =>
                    {
                        obj.ZoneWarning.Update += OnUpdateZoneWarning;
                        _ = client?.RegisterAndSubscribeToObjectAsync(obj.ZoneWarning);
                    });
                }
                else
                {
                    // With no warnings to watch the check is shown at once; otherwise the area is
                    // first set up when a ZoneWarning raises Update.
                    this.PopulateWarnings(false);
                }
            });
        }

        void OnUpdateZoneWarning(object sender, UpdateEventArgs e)
        {
            this._context.RunOnUiThread(() =>
            {
                this.PopulateWarnings(false);
            });
        }

        private void PopulateWarnings(bool firstLoad)
        {
            if (_zoneWarningHeatingHouses.Any())
            {
                // A warning counts as active when its Value differs from the type's default.
                var warnings =
                    _zoneWarningHeatingHouses.Where(arg => arg.ZoneWarning.Value != default).Select(arg => arg.ZoneWarning).ToList();

                // No active warning: show the check and drop the scroll listeners so the arrows
                // stop updating.
                if (_zoneWarningHeatingHouses.All(arg => arg.ZoneWarning.Value == default))
                {
                    this.WarningsRecyclerView.ClearOnScrollListeners();
                    this.WarningsContainer.Visibility = ViewStates.Gone;
                    this.CheckContainer.Visibility = ViewStates.Visible;
                    return;
                }

                // At least one ZoneWarning is true.
                var zoneWarnings = warnings
                    .ToList();

                if (zoneWarnings.Count > 0)
                {
                    this.CheckContainer.Visibility = ViewStates.Gone;
                    this.WarningsContainer.Visibility = ViewStates.Visible;

                    // OrderBy on a boolean puts false first and keeps the order of equal keys, so
                    // warnings whose Value is not 1 come first, e.g. values 1, 2, 1 become 2, 1,
                    // 1.
                    this.WarningsRecyclerView.SetAdapter(new ZoneWarningsAdapter(this._context,
                        zoneWarnings.OrderBy(arg => arg.Value == 1).ToList(), this.ThemeHelper));

                    // Scroll through all the warnings if there are more than one, only after the first load.
                    if (zoneWarnings.Count > 1 && firstLoad == false)
                    {
                        // After two seconds, if the pager is still shown, sets the arrows for the
                        // current page and keeps them updated on each scroll.
                        PostDelayed(() =>
                        {
                            if (WarningsContainer.Visibility == ViewStates.Visible)
                            {
                                OnWarningsRecyclerViewScrolled();
                                var listener = new RecyclerViewOnScrollListener(() =>
                                {
                                    OnWarningsRecyclerViewScrolled();
                                });
                                WarningsRecyclerView.AddOnScrollListener(listener);
                            }
                        }, 2 * 1000);
                    }
                }
            }
            else
            {
                // No group has a ZoneWarning at all, so the tile shows the all-clear state.
                this.WarningsRecyclerView.ClearOnScrollListeners();
                this.WarningsContainer.Visibility = ViewStates.Gone;
                this.CheckContainer.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Up arrow hidden on the first page, down arrow hidden on the last; e.g. with three
        /// warnings, page 0 shows only down, page 1 both, page 2 only up.
        /// </summary>
        private void OnWarningsRecyclerViewScrolled()
        {
            var itemCount = this.WarningsRecyclerView.GetAdapter().ItemCount;
            var firstVisibleItemPosition =
                ((LinearLayoutManager)this.WarningsRecyclerView.GetLayoutManager()).FindFirstVisibleItemPosition();

            if (firstVisibleItemPosition == 0)
            {
                this.ArrowUp.Visibility = ViewStates.Invisible;
                this.ArrowDown.Visibility = ViewStates.Visible;
            }
            else
            {
                this.ArrowUp.Visibility = ViewStates.Visible;

                if (firstVisibleItemPosition == itemCount - 1)
                {
                    this.ArrowDown.Visibility = ViewStates.Invisible;
                }
                else
                {
                    this.ArrowDown.Visibility = ViewStates.Visible;
                }
            }
        }

        void OnUpdateThermostatModus(object sender, UpdateEventArgs e)
        {
            // Indices match button positions; any other status leaves -1, so no button is
            // highlighted.
            var value = _heatingHouseModus.HouseThermostatModus.ImmediateStatus;
            int index = -1;
            switch (value)
            {
                case HouseThermostatModusType.Comfort:
                    index = 0;
                    break;
                case HouseThermostatModusType.Saving:
                    index = 1;
                    break;
                case HouseThermostatModusType.FrostProtection:
                    index = 2;
                    break;
            }
            // Posted to the UI thread because SetSelectedValue redraws the list and the event may
            // come from another thread.
            _context.RunOnUiThread(() =>
            {
                _heatingAdapter.SetSelectedValue(index);
            });
        }

        public void OnHeatingClick(string title)
        {
            // Matches the raw action strings passed by HeatingmodusAdapter, lowercased; any other
            // title is ignored.
            switch (title.ToLower())
            {
                case "comfort":
                    // The adapter has already highlighted the tapped button; the next Update from
                    // the mode object brings it back in line with the reported status.
                    _ = _heatingHouseModus.HouseThermostatModus.SetComfortAsync();
                    break;
                case "saving":
                    _ = _heatingHouseModus.HouseThermostatModus.SetSavingAsync();
                    break;
                case "frostprotection":
                    _ = _heatingHouseModus.HouseThermostatModus.SetFrostProtectionAsync();
                    break;
            }
        }

        public void OnExpandClick(object sender, EventArgs e)
        {
            // Hands the whole heating data to the owner to open the expanded modal.
            this.ParentDelegate?.OnHeatingmodusExpandClick(_heatingHouseModus);
        }

        public void OnDestroyView()
        {
            // Removes the handlers added in the block SetParams posted.
            if (_heatingHouseModus.HouseThermostatModus != null)
            {
                _heatingHouseModus.HouseThermostatModus.Update -= OnUpdateThermostatModus;
            }
            
            if (_zoneWarningHeatingHouses.Any())
            {
                _zoneWarningHeatingHouses.ForEach(obj => obj.ZoneWarning.Update -= OnUpdateZoneWarning);
            }
        }
    }
}
