/*
 * Runs a heating control modal for one heating house group, inflating a tablet or phone layout and
 * binding its child views by id. SetParams must run after construction and before anything else:
 * it stores the group, builds the menu from the parts the group has, and hooks every data object's
 * Update event. Each data object is handled the same way: the handler is called once to show the
 * current state, then subscribed, then registered with the client. The menu position picks which
 * of three panels is visible: mode settings, planning, or the min/max slider. User actions send
 * async commands without awaiting them, and OnDestroyView unhooks the handlers that SetParams
 * added.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.Core.Text;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using EvneRex.Interfaces;
using EvneRex.Views;

namespace EvneRex
{
    /// <summary>
    /// The Register name is the Java class name Android uses for this view, so layout XML can refer
    /// to it by that name.
    /// </summary>
    [Register("com.veltelio.HeatingModalView")]
    public class HeatingModalView : RelativeLayout, IHeatingModalMenuAdapter, IHeatingModalSettingsAdapter, IDoubleSliderView, IManagementView
    {
        private ThemeHelper _themeHelper;
        /// <summary>
        /// Holds the context cast to Activity, which is null for any other context. It is used for
        /// strings and for RunOnUiThread, so the view needs an Activity context.
        /// </summary>
        private Activity _context;
        private ModalMenuAdapter _heatingAdapter;
        private HeatingModalSettingsAdapter _heatingSettingsAdapter;
        private LinearLayoutManager _settingsLayoutManager;
        private MultiplexingControllerClientManager _client;
        /// <summary>
        /// Read once in Initialize. It decides the layout, the menu orientation and which panels
        /// get which colours in SetParams.
        /// </summary>
        private bool _isTablet;
        /// <summary>
        /// Built in SetParams from the group's ThermostatScheduler. It is shared with
        /// ManagementView and passed up in OnTimelineClick.
        /// </summary>
        private Scheduler scheduler;
        /// <summary>
        /// Null until SetParams runs. Every handler dereferences it, so no callback may fire before
        /// SetParams.
        /// </summary>
        private Veltelio.HeatingHouseGroup _heatingHouseGroup;
        /// <summary>
        /// Receives timeline clicks. It may be null, and the call to it is null-conditional.
        /// </summary>
        internal IHeatingModalView parentDelegate;

        /// <summary>
        /// The bound properties are filled by Utils.InitializeBindings from these ids after the
        /// layout is inflated, and which ids exist depends on the tablet or phone layout.
        /// </summary>
        [Bind(Resource.Id.thermostat_modal_layout)]
        public View Container { get;  private set; }

        [Bind(Resource.Id.thermostat_modal)]
        public ModalView Modal { get;  private set; }

        [Bind(Resource.Id.menu_list)]
        public RecyclerView MenuList { get;  private set; }

        [Bind(Resource.Id.heating_settings)]
        public NestedScrollView SettingsLayout { get;  private set; }

        [Bind(Resource.Id.actual_temp_2)]
        public TextView SettingsActualTemp { get;  private set; }

        [Bind(Resource.Id.c_text)]
        public TextView CText { get;  private set; }

        [Bind(Resource.Id.adjustment_text)]
        public TextView AdjustmentText { get;  private set; }

        [Bind(Resource.Id.consumption_text)]
        public TextView ConsumptionText { get;  private set; }

        [Bind(Resource.Id.comfort_btn)]
        public VerticalButtonView ComfortButton { get;  private set; }

        [Bind(Resource.Id.saving_btn)]
        public VerticalButtonView SavingButton { get;  private set; }

        [Bind(Resource.Id.frost_btn)]
        public VerticalButtonView FrostButton { get;  private set; }

        [Bind(Resource.Id.settings_list)]
        public RecyclerView SettingsList { get;  private set; }

        [Bind(Resource.Id.minmax_layout)]
        public ScrollView MinMaxLayout { get;  private set; }

        [Bind(Resource.Id.slider)]
        public Views.DoubleSliderView Slider { get;  private set; }

        [Bind(Resource.Id.actual_temp)]
        public TextView ActualTemp { get;  private set; }

        [Bind(Resource.Id.information_text)]
        public TextView InformationText { get;  private set; }

        [Bind(Resource.Id.minmax_text)]
        public TextView MinMaxText { get;  private set; }

        [Bind(Resource.Id.actual_temp_text)]
        public TextView ActualTempText { get;  private set; }

        [Bind(Resource.Id.actual_temp_c)]
        public TextView ActualTempC { get;  private set; }

        [Bind(Resource.Id.line)]
        public View Line { get;  private set; }

        [Bind(Resource.Id.management_view)]
        public ManagementView ManagementView { get;  private set; }


        #region Constructors

        /// <summary>
        /// All three constructors end in Initialize. The two that take attributes are the ones
        /// Android uses when the view is inflated from XML.
        /// </summary>
        public HeatingModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public HeatingModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HeatingModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            // The 'as' cast gives null rather than throwing when the context is not an Activity.
            _context = context as Activity;
            _isTablet = ScreenHelper.IsTablet;
            int layoutResource = _isTablet ? Resource.Layout.heating_modal : Resource.Layout.heating_modal_phone;
            // Inflating into 'this' makes the chosen layout the view's children. The bindings on
            // the next line look up ids among those children, so they must come after this call.
            Inflate(context, layoutResource, this);
            Utils.InitializeBindings(this);

            // The menu runs vertically on tablets and as a horizontal strip on phones.
            LinearLayoutManager menulayoutManager = _isTablet ? new LinearLayoutManager(context) : new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
            MenuList.SetLayoutManager(menulayoutManager);

            _settingsLayoutManager = new LinearLayoutManager(context);
            SettingsList.SetLayoutManager(_settingsLayoutManager);

            // Text sizes come from a per-screen config and are applied in sp, so they still follow
            // the user's font scale.
            ScreenSizingConfig screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            if (MinMaxText != null)
            {
                MinMaxText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.SubTitle);
            }
            AdjustmentText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            ConsumptionText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            ActualTempText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            ActualTempC.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            InformationText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            ActualTempC.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
        }
        #endregion

        #region Publics
        /// <summary>
        /// Stores the group, client and theme, then sets up the title, the planning view, colours,
        /// menu, subscriptions and mode buttons, and finally shows the first menu entry. The
        /// onExitClick handler goes only to the modal's header.
        /// </summary>
        public void SetParams(Veltelio.HeatingHouseGroup heatingHouseGroup, MultiplexingControllerClientManager client, ThemeHelper themeHelper, EventHandler onExitClick)
        {
            _heatingHouseGroup = heatingHouseGroup;
            _client = client;
            _themeHelper = themeHelper;

            // With Name "Living" the title becomes the heating string, then ": ", then "Living".
            // An empty or null name leaves only the heating string.
            string title = _context.GetString(Resource.String.global_heating) + (string.IsNullOrEmpty(_heatingHouseGroup.Name) ? string.Empty : ": ") + _heatingHouseGroup.Name;
            Modal.SetParams(themeHelper, title, Resource.Drawable.ic_heating_nav, onExitClick, null);

            // The scheduler must exist before ManagementView.SetParams, which receives it.
            scheduler = new Scheduler(ManagementType.Thermostat, _heatingHouseGroup.ThermostatScheduler);

            ManagementView.SetParams(client, scheduler, themeHelper);
            ManagementView.parentDelegate = this;
            ManagementView.OnResetView();

            Color textColor = new Color(themeHelper.GetTextColor());
            Color accentColor = new Color(themeHelper.GetThemeColor());
            Container.SetBackgroundColor(new Color(themeHelper.GetModalBackgroundColor()));
            MenuList.SetBackgroundColor(new Color(themeHelper.GetModalZoneBackgroundColor(!_isTablet)));
            CText.SetTextColor(textColor);
            AdjustmentText.SetTextColor(textColor);
            ConsumptionText.SetTextColor(textColor);
            SettingsActualTemp.SetTextColor(textColor);
            ActualTempText.SetTextColor(textColor);
            ActualTemp.SetTextColor(textColor);
            ActualTempC.SetTextColor(textColor);

            // Converts 2 dp to pixels for the icon gap; at a density of 2.0 this gives 4 px.
            int imagePadding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 2, Resources.DisplayMetrics);
            Drawable adjustmentIcon = ContextCompat.GetDrawable(Context, Resource.Drawable.settings_text_icon);
            // Wrapping the drawable lets DrawableCompat apply the tint on older API levels as
            // well. SrcIn then recolours the icon's opaque pixels to the text colour.
            adjustmentIcon = DrawableCompat.Wrap(adjustmentIcon);
            DrawableCompat.SetTint(adjustmentIcon, textColor);
            DrawableCompat.SetTintMode(adjustmentIcon, PorterDuff.Mode.SrcIn);
            AdjustmentText.SetCompoundDrawablesWithIntrinsicBounds(adjustmentIcon, null, null, null);
            AdjustmentText.CompoundDrawablePadding = imagePadding;

            Drawable consumptionIcon = ContextCompat.GetDrawable(Context, Resource.Drawable.ic_flash_small);
            consumptionIcon = DrawableCompat.Wrap(consumptionIcon);
            DrawableCompat.SetTint(consumptionIcon, textColor);
            DrawableCompat.SetTintMode(consumptionIcon, PorterDuff.Mode.SrcIn);
            ConsumptionText.SetCompoundDrawablesWithIntrinsicBounds(consumptionIcon, null, null, null);
            ConsumptionText.CompoundDrawablePadding = imagePadding;

            // On phones a dark theme replaces the container background set above with the dark
            // modal colour. The settings and min/max panels get the zone colour on phones only.
            if (!_isTablet)
            {
                if (themeHelper.IsDarkTheme())
                {
                    Container.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.darkModeModalBackgroundColor)));
                    Modal.SetDarkBackground();
                }

                SettingsLayout.SetBackgroundColor(new Color(themeHelper.GetModalZoneBackgroundColor(true)));
                MinMaxLayout.SetBackgroundColor(new Color(themeHelper.GetModalZoneBackgroundColor(true)));
            }
            else
            {
                Line.SetBackgroundColor(textColor);
                MinMaxText.SetTextColor(textColor);
            }

            // The menu order is settings, then planning, then min/max (added later by the
            // adapter). SelectMenuItem rebuilds the same order from the same null checks, so both
            // places must change together.
            List<string> menuElements = new List<string>();

            if (_heatingHouseGroup.Thermostat != null && _heatingHouseGroup.ThermostatModusSettings != null)
            {
                menuElements.Add(_context.GetString(Resource.String.modal_settings));
                // The settings adapter is created only when both Thermostat and
                // ThermostatModusSettings exist. Otherwise _heatingSettingsAdapter stays null.
                _heatingSettingsAdapter = new HeatingModalSettingsAdapter(_context, _heatingHouseGroup.ThermostatModusSettings, themeHelper, _heatingHouseGroup.Thermostat);
                _heatingSettingsAdapter.parentDelegate = this;
                SettingsList.SetAdapter(_heatingSettingsAdapter);
            }

            if (_heatingHouseGroup.ThermostatScheduler != null)
            {
                menuElements.Add(_context.GetString(Resource.String.modal_planning));
            }

            // The menu adapter also gets the screen width and calls back into OnMenuItemClicked
            // through parentDelegate.
            _heatingAdapter = new ModalMenuAdapter(_context, themeHelper, menuElements, ScreenHelper.GetScreenWidth(_context));
            _heatingAdapter.parentDelegate = this;
            MenuList.SetItemAnimator(null); //disables animation when data is changed, fixed indicator flickering
            MenuList.SetAdapter(_heatingAdapter);

            // Hooks the modus settings before the min/max section. OnMinMaxValueChanged depends on
            // those settings.
            Subscribe();

            // Each sensor part is removed with -= before it is added with +=. Calling SetParams
            // again therefore leaves a single subscription rather than stacking handlers.
            if (_heatingHouseGroup.MinMaxSensor != null)
            {
                Slider.SetParams(themeHelper);
                Slider.parentDelegate = this;
                // Called directly first so that the min/max menu entry and menu visibility reflect
                // the sensor's current state before any update arrives.
                OnMinMaxChangedChanged(null, new Veltelio.UpdateEventArgs());
                _heatingHouseGroup.MinMaxSensor.Update -= OnMinMaxChangedChanged;
                _heatingHouseGroup.MinMaxSensor.Update += OnMinMaxChangedChanged;
                client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.MinMaxSensor);

                // Shows "--" placeholders until OnMinMaxValueChanged can compute real values from
                // the minimum and the mode settings.
                PopulateInformationText("--", "--");
                if (_heatingHouseGroup.MinMaxSensor.ActualValue != null)
                {
                    OnActualValueChanged(null, new Veltelio.UpdateEventArgs());
                    _heatingHouseGroup.MinMaxSensor.ActualValue.Update -= OnActualValueChanged;
                    _heatingHouseGroup.MinMaxSensor.ActualValue.Update += OnActualValueChanged;
                    client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.MinMaxSensor.ActualValue);
                }
                if (_heatingHouseGroup.MinMaxSensor.MinValue != null)
                {
                    // Both the minimum and the maximum feed the same handler, because the slider
                    // needs both values together.
                    OnMinMaxValueChanged(null, new Veltelio.UpdateEventArgs());
                    _heatingHouseGroup.MinMaxSensor.MinValue.Update -= OnMinMaxValueChanged;
                    _heatingHouseGroup.MinMaxSensor.MinValue.Update += OnMinMaxValueChanged;
                    client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.MinMaxSensor.MinValue);
                }
                if (_heatingHouseGroup.MinMaxSensor.MaxValue != null)
                {
                    OnMinMaxValueChanged(null, new Veltelio.UpdateEventArgs());
                    _heatingHouseGroup.MinMaxSensor.MaxValue.Update -= OnMinMaxValueChanged;
                    _heatingHouseGroup.MinMaxSensor.MaxValue.Update += OnMinMaxValueChanged;
                    client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.MinMaxSensor.MaxValue);
                }
            }

            #region Buttons

            // The three mode buttons are set up with their labels, icons and theme. The current
            // mode is then selected from ThermostatModus further down.
            ComfortButton.SetParams(_context.Resources.GetString(Resource.String.button_modus_comfort), themeHelper, Resource.Drawable.ic_comfort_green, true);
            SavingButton.SetParams(_context.Resources.GetString(Resource.String.button_modus_eco), themeHelper, Resource.Drawable.ic_saving_green, true);
            FrostButton.SetParams(_context.Resources.GetString(Resource.String.button_modus_freeze), themeHelper, Resource.Drawable.ic_freezer_green, true);

            ComfortButton.SetHeatingType();
            SavingButton.SetHeatingType();
            FrostButton.SetHeatingType();

            // Knx and LastHourHeating updates reuse OnUpdateThermostat, so any of the three
            // objects refreshes all three thermostat texts.
            if (_heatingHouseGroup.Thermostat != null)
            {
                OnUpdateThermostat(null, new Veltelio.UpdateEventArgs());
                _heatingHouseGroup.Thermostat.Update -= OnUpdateThermostat;
                _heatingHouseGroup.Thermostat.Update += OnUpdateThermostat;
                client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.Thermostat);
                if (_heatingHouseGroup.Thermostat.Knx != null)
                {
                    _heatingHouseGroup.Thermostat.Knx.Update -= OnUpdateThermostat;
                    _heatingHouseGroup.Thermostat.Knx.Update += OnUpdateThermostat;
                    // The Knx object is registered with an extra true argument, unlike the other
                    // registrations here.
                    _client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.Thermostat.Knx, true);
                }
                if (_heatingHouseGroup.Thermostat.LastHourHeating != null)
                {
                    _heatingHouseGroup.Thermostat.LastHourHeating.Update -= OnUpdateThermostat;
                    _heatingHouseGroup.Thermostat.LastHourHeating.Update += OnUpdateThermostat;
                    client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.Thermostat.LastHourHeating);
                }
            }

            // Selects the button matching the current mode straight away, then follows later mode
            // changes.
            if (_heatingHouseGroup.ThermostatModus != null)
            {
                OnUpdateThermostatModus(null, new Veltelio.UpdateEventArgs());
                _heatingHouseGroup.ThermostatModus.Update -= OnUpdateThermostatModus;
                _heatingHouseGroup.ThermostatModus.Update += OnUpdateThermostatModus;
                client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.ThermostatModus);
            }

            #endregion

            // Turning off nested scrolling on Lollipop and later lets the settings list scroll as
            // part of the surrounding NestedScrollView instead of on its own.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) 
                SettingsList.NestedScrollingEnabled = false;
            // Passing initial=true skips the slider refresh, tooltip hiding and menu scroll that a
            // user click would trigger.
            SelectMenuItem(0, true);
        }

        /// <summary>
        /// Reads the status on the calling thread and changes the buttons on the UI thread. A
        /// status other than the three handled modes leaves the current selection as it is.
        /// </summary>
        private void OnUpdateThermostatModus(object sender, Veltelio.UpdateEventArgs e)
        {
            Veltelio.ThermostatModusType mode = _heatingHouseGroup.ThermostatModus.ImmediateStatus;
            _context.RunOnUiThread(() =>
            {
                switch(mode)
                {
                    case Veltelio.ThermostatModusType.Comfort:
                        SelectSettingsButton(ComfortButton);
                        break;
                    case Veltelio.ThermostatModusType.Saving:
                        SelectSettingsButton(SavingButton);
                        break;
                    case Veltelio.ThermostatModusType.FrostProtection:
                        SelectSettingsButton(FrostButton);
                        break;
                }
            });
        }

        /// <summary>
        /// Sends the mode change without awaiting it and selects the button at once. A later
        /// ThermostatModus update reselects according to the reported status. Nothing is sent when
        /// ThermostatModus is null, but the button is still selected.
        /// </summary>
        [Bind(Resource.Id.comfort_btn)]
        public void OnComfortButtonClick(object sender, EventArgs e)
        {
            _heatingHouseGroup.ThermostatModus?.ComfortAsync().ConfigureAwait(false);
            SelectSettingsButton(ComfortButton);
        }

        [Bind(Resource.Id.saving_btn)]
        public void OnSavingButtonClick(object sender, EventArgs e)
        {
            _heatingHouseGroup.ThermostatModus?.SavingAsync().ConfigureAwait(false);
            SelectSettingsButton(SavingButton);
        }

        [Bind(Resource.Id.frost_btn)]
        public void OnFrostButtonClick(object sender, EventArgs e)
        {
            _heatingHouseGroup.ThermostatModus?.FrostProtectionAsync().ConfigureAwait(false);
            SelectSettingsButton(FrostButton);
        }

        /// <summary>
        /// Resets all three buttons with Unselect(false) and then calls Unselect(true) on the
        /// chosen one. This way only one button ends up in the Unselect(true) state.
        /// </summary>
        private void SelectSettingsButton(VerticalButtonView selectedButton)
        {
            SavingButton.Unselect(false);
            FrostButton.Unselect(false);
            ComfortButton.Unselect(false);
            selectedButton.Unselect(true);
        }

        /// <summary>
        /// Redraws the planning view now and the slider one second later. The slider's lowest value
        /// is the thermostat's MinTemperature cast to int (5.7 gives 5) when a thermostat exists,
        /// otherwise the sensor's LowestMinValue.
        /// </summary>
        public void RedrawView()
        {
            ManagementView.RedrawView();
            if(_heatingHouseGroup.MinMaxSensor != null)
                PostDelayed(() => { Slider.SetMinMaxValues(_heatingHouseGroup.MinMaxSensor.MinValueStatus, _heatingHouseGroup.MinMaxSensor.MaxValueStatus, _heatingHouseGroup.Thermostat != null ? (int)_heatingHouseGroup.Thermostat.MinTemperature : _heatingHouseGroup.MinMaxSensor.LowestMinValue, true); }, 1000);
        }
        #endregion

        #region Handling

        /// <summary>
        /// Hides all three panels, then shows one. Position 0 is the settings panel when the
        /// thermostat and settings exist. The min/max panel is at the count of the entries before
        /// it; with settings and a scheduler that is 2, and with only a scheduler it is 1. Every
        /// other position shows the planning view.
        /// </summary>
        private void SelectMenuItem(int position, bool initial)
        {
            ManagementView.Visibility = ViewStates.Invisible;
            SettingsLayout.Visibility = ViewStates.Invisible;
            MinMaxLayout.Visibility = ViewStates.Invisible;

            if (position == 0 && _heatingHouseGroup.Thermostat != null && _heatingHouseGroup.ThermostatModusSettings != null)
            {
                SettingsLayout.Visibility = ViewStates.Visible;
            }
            else if (position == (_heatingHouseGroup.Thermostat != null && _heatingHouseGroup.ThermostatModusSettings != null ? 1 : 0) + (_heatingHouseGroup.ThermostatScheduler != null ? 1 : 0) && _heatingHouseGroup.MinMaxSensor != null)
            {
                MinMaxLayout.Visibility = ViewStates.Visible;
                if (!initial)
                {
                    // Refreshes the slider from the sensor whenever the user opens the min/max
                    // panel, so it shows the latest minimum and maximum.
                    Slider.SetMinMaxValues(_heatingHouseGroup.MinMaxSensor.MinValueStatus, _heatingHouseGroup.MinMaxSensor.MaxValueStatus, _heatingHouseGroup.MinMaxSensor.LowestMinValue, false);
                }
            }
            else
            {
                ManagementView.Visibility = ViewStates.Visible;
            }

            if (!initial)
            {
                ManagementView.HideTooltip();
                // On a user selection, any planning tooltip is hidden and the menu scrolls so the
                // chosen entry is in view.
                MenuList.SmoothScrollToPosition(position);
            }
        }

        /// <summary>
        /// Updates the settings panel's three readouts on the UI thread, reading the thermostat's
        /// values when the posted action runs.
        /// </summary>
        private void OnUpdateThermostat(object sender, Veltelio.UpdateEventArgs e)
        {
            if (_heatingHouseGroup.Thermostat == null) return;

            _context.RunOnUiThread(() => 
            {
                // Rounds to one decimal and always shows one digit: 21.46 gives "21.5", and 21
                // gives "21.0".
                SettingsActualTemp.Text = Math.Round(_heatingHouseGroup.Thermostat.Temperature, 1).ToString("0.0");

                string signal = "";
                // Only positive adjustments need the added "+", because negative values already
                // carry a minus from ToString. So 1.5 gives "+1.5 °C", -1 gives "-1 °C" and 0
                // gives "0 °C".
                if (_heatingHouseGroup.Thermostat.AdjustmentTemperature > 0)
                    signal = "+";
                AdjustmentText.Text = signal + _heatingHouseGroup.Thermostat.AdjustmentTemperature.ToString() + " °C";

                // A missing LastHourHeating or a NaN value shows "0 Wh".
                if(_heatingHouseGroup.Thermostat.LastHourHeating != null && !double.IsNaN(_heatingHouseGroup.Thermostat.LastHourHeating.Value))
                    ConsumptionText.Text = _heatingHouseGroup.Thermostat.LastHourHeating.Value.ToString() + " Wh";
                else
                    ConsumptionText.Text = "0 Wh";

            });
        }

        #endregion

        #region Menu Events

        /// <summary>
        /// Callback from the menu adapter. A tap runs the same selection as the initial one, but
        /// with the tablet-and-phone extras for a user click.
        /// </summary>
        public void OnMenuItemClicked(int position)
        {
            SelectMenuItem(position, false);
        }

        #endregion

        #region Minmax
        /// <summary>
        /// When the sensor reports a non-null IsEnabled, the adapter is asked to add the min/max
        /// entry. Both posted actions run on the UI thread in this order, so the visibility check
        /// sees the added entry.
        /// </summary>
        private void OnMinMaxChangedChanged(object sender, Veltelio.UpdateEventArgs e)
        {
            if(_heatingHouseGroup.MinMaxSensor != null)
            {
                if (_heatingHouseGroup.MinMaxSensor.IsEnabled != null)
                {
                    _context.RunOnUiThread(() => 
                    {
                        _heatingAdapter.AddMinMax();
                    });
                }
            }

            _context.RunOnUiThread(() => 
            {
                MenuList.Visibility = ViewStates.Visible;
                // A single menu entry leaves nothing to choose, so the menu is hidden. For
                // example, a group with only a scheduler and no min/max entry hides it.
                if(_heatingAdapter.ItemCount == 1)
                    MenuList.Visibility = ViewStates.Gone;
                _heatingAdapter.NotifyDataSetChanged();
            });
        }

        
        /// <summary>
        /// A status of -1 is treated as no reading, and the shown value stays unchanged. The value
        /// is read before posting, so the UI shows the value seen when the event arrived.
        /// </summary>
        private void OnActualValueChanged(object sender, Veltelio.UpdateEventArgs e)
        {
            if (_heatingHouseGroup.MinMaxSensor?.ActualValue == null) return;

            double value = _heatingHouseGroup.MinMaxSensor.ActualValueStatus;
            if(value != -1)
            {
                _context.RunOnUiThread(() =>
                {
                    ActualTemp.Text = value.ToString();
                    ActualTemp.PostInvalidate();
                });
            }
        }

        /// <summary>
        /// Needs both sensor bounds and all three mode temperatures. If any is missing it returns,
        /// so the slider is not updated from here either.
        /// </summary>
        private void OnMinMaxValueChanged(object sender, Veltelio.UpdateEventArgs e)
        {
            if (_heatingHouseGroup.MinMaxSensor?.MinValue == null || _heatingHouseGroup.MinMaxSensor?.MaxValue == null || _heatingHouseGroup.ThermostatModusSettings?.ComfortTemperature == null ||
                _heatingHouseGroup.ThermostatModusSettings?.SavingTemperature == null || _heatingHouseGroup.ThermostatModusSettings?.FrostProtectionTemperature == null) return;

            double minValue = _heatingHouseGroup.MinMaxSensor.MinValueStatus;
            if (minValue!= -1)
            {
                // The slider is refreshed only when both bounds are known, but the hint text below
                // needs only the minimum.
                if(_heatingHouseGroup.MinMaxSensor.MaxValueStatus != -1)
                {
                    _context.RunOnUiThread(() => 
                    {
                        int minTemp = _heatingHouseGroup.MinMaxSensor.LowestMinValue;
                        Slider.SetMinMaxValues(_heatingHouseGroup.MinMaxSensor.MinValueStatus, _heatingHouseGroup.MinMaxSensor.MaxValueStatus, minTemp, true);
                    });
                }

                // Shifts the minimum down by each mode's distance from comfort. With minimum 20,
                // comfort 21, saving 18 and frost 8, saving is 20-3=17 and freeze is 20-13=7.
                // Results under 3 are raised to 3, so a minimum of 10 gives freeze -3, which is
                // shown as 3.
                var comfort = _heatingHouseGroup.ThermostatModusSettings.ComfortTemperature.Value;
                var saving = minValue - (comfort - _heatingHouseGroup.ThermostatModusSettings.SavingTemperature.Value);
                var freeze = minValue - (comfort - _heatingHouseGroup.ThermostatModusSettings.FrostProtectionTemperature.Value);
                if (saving < 3.0)
                    saving = 3.0;
                if (freeze < 3.0)
                    freeze = 3.0;
                PopulateInformationText(saving.ToString("0"), freeze.ToString("0"));
            }
        }

        /// <summary>
        /// Fills the placeholders in the minmax_information template with the two values and the
        /// theme's accent and text colour strings. The result is then parsed as HTML on the UI
        /// thread, so any thread may call this.
        /// </summary>
        private void PopulateInformationText(string saving, string freeze)
        {
            string text = _context.GetString(Resource.String.minmax_information)
                .Replace("%saving%", saving)
                .Replace("%colorAccent%", _themeHelper.GetThemeColorString())
                .Replace("%textColor%", _themeHelper.GetTextColorString())
                .Replace("%freeze%", freeze);
            _context.RunOnUiThread(() =>
            {
                InformationText.TextFormatted = HtmlCompat.FromHtml(text, HtmlCompat.FromHtmlModeLegacy);
            });
        }
        #endregion


        #region Slider
        /// <summary>
        /// Slider callback during a drag. Only the minimum thumb changes the hint; moving the
        /// maximum thumb does nothing here.
        /// </summary>
        public void OnSliderSlided(bool isItMin, double temp)
        {
            if(isItMin)
            {
                // This is the same derivation as in OnMinMaxValueChanged, run live while the
                // minimum thumb moves, so the hint follows the drag before anything is sent. It
                // does nothing when any of the comfort, saving and frost settings is missing.
                if (_heatingHouseGroup.ThermostatModusSettings?.ComfortTemperature == null || _heatingHouseGroup.ThermostatModusSettings?.SavingTemperature == null || _heatingHouseGroup.ThermostatModusSettings?.FrostProtectionTemperature == null) return;
                // With temp 19, comfort 21 and saving 17, the saving hint is 19-4=15, and the same
                // 3-degree floor applies.
                var comfort = _heatingHouseGroup.ThermostatModusSettings.ComfortTemperature.Value;
                var saving = temp - (comfort - _heatingHouseGroup.ThermostatModusSettings.SavingTemperature.Value);
                var freeze = temp - (comfort - _heatingHouseGroup.ThermostatModusSettings.FrostProtectionTemperature.Value);
                if (saving < 3.0)
                    saving = 3.0;
                if (freeze < 3.0)
                    freeze = 3.0;
                PopulateInformationText(saving.ToString("0"), freeze.ToString("0"));
            }
        }

        /// <summary>
        /// While a thumb is held, the min/max ScrollView is told not to take over the touch, so
        /// vertical drift does not scroll the panel.
        /// </summary>
        public void OnDown()
        {
            MinMaxLayout.RequestDisallowInterceptTouchEvent(true);
        }

        /// <summary>
        /// Gives the touch back to the ScrollView first, even when no sensor exists. Only a
        /// released minimum thumb sends its value, without awaiting; releasing the maximum thumb
        /// sends nothing.
        /// </summary>
        public void OnUp(bool isItMin, double temp)
        {
            MinMaxLayout.RequestDisallowInterceptTouchEvent(false);
            if (_heatingHouseGroup.MinMaxSensor == null) return;

            if (isItMin)
            {
                _heatingHouseGroup.MinMaxSensor.SetMinValueAsync(temp).ConfigureAwait(false);
            }
        }
        #endregion

        #region Settings Events

        
        /// <summary>
        /// Refreshes the settings rows on the UI thread. The adapter is null-conditional because it
        /// exists only when a thermostat is present too.
        /// </summary>
        private void OnUpdateThermostatSettings(object sender, Veltelio.UpdateEventArgs e)
        {
            if (_heatingHouseGroup.ThermostatModusSettings == null) return;

            _context.RunOnUiThread(() => { _heatingSettingsAdapter?.NotifyDataSetChanged(); });
        }

        /// <summary>
        /// Forwards a planning timeline tap to the parent, adding this view's scheduler so the
        /// parent knows which schedule to edit.
        /// </summary>
        public void OnTimelineClick(EventHandler onSaveClick, Rule ActiveRule = null, EventHandler onDeleteClick = null, EventHandler onEditClick = null)
        {
            parentDelegate?.OnTimelineClick(scheduler, onSaveClick, ActiveRule, onDeleteClick, onEditClick);
        }
        #endregion

        /// <summary>
        /// Handlers added in SetParams are removed here so the data objects do not keep calling
        /// into a dismissed view. The min/max sensor handlers are among them.
        /// </summary>
        public void OnDestroyView()
        {
            if (_heatingHouseGroup.MinMaxSensor != null)
            {
                _heatingHouseGroup.MinMaxSensor.Update -= OnMinMaxChangedChanged;
                if (_heatingHouseGroup.MinMaxSensor.ActualValue != null)
                    _heatingHouseGroup.MinMaxSensor.ActualValue.Update -= OnActualValueChanged;
                if (_heatingHouseGroup.MinMaxSensor.MinValue != null)
                    _heatingHouseGroup.MinMaxSensor.MinValue.Update -= OnMinMaxValueChanged;
                if (_heatingHouseGroup.MinMaxSensor.MaxValue != null)
                    _heatingHouseGroup.MinMaxSensor.MaxValue.Update -= OnMinMaxValueChanged;
            }
            // This removes the handler that Subscribe added, since Subscribe is where the modus
            // settings are hooked.
            if (_heatingHouseGroup.ThermostatModusSettings != null)
            {
                _heatingHouseGroup.ThermostatModusSettings.Update -= OnUpdateThermostatSettings;
            }

            if (_heatingHouseGroup.Thermostat != null)
            {
                _heatingHouseGroup.Thermostat.Update -= OnUpdateThermostat;
                if (_heatingHouseGroup.Thermostat.Knx != null)
                {
                    _heatingHouseGroup.Thermostat.Knx.Update -= OnUpdateThermostat;
                }
                if (_heatingHouseGroup.Thermostat.LastHourHeating != null)
                {
                    _heatingHouseGroup.Thermostat.LastHourHeating.Update -= OnUpdateThermostat;
                }
            }

            if(_heatingHouseGroup.ThermostatModus != null)
                _heatingHouseGroup.ThermostatModus.Update -= OnUpdateThermostatModus;

            // The planning view is torn down last, after this view has dropped its own handlers.
            ManagementView?.OnDestroyView();
        }

        /// <summary>
        /// Uses the same call-then-subscribe-then-register pattern as SetParams for the modus
        /// settings, so the list shows current values at once.
        /// </summary>
        private void Subscribe()
        {
            if (_heatingHouseGroup.ThermostatModusSettings != null)
            {
                OnUpdateThermostatSettings(null, new Veltelio.UpdateEventArgs());
                _heatingHouseGroup.ThermostatModusSettings.Update -= OnUpdateThermostatSettings;
                _heatingHouseGroup.ThermostatModusSettings.Update += OnUpdateThermostatSettings;
                _client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.ThermostatModusSettings);
            }
        }

        /// <summary>
        /// Starts a settings-row temperature drag, pairing with StopTrackingTouch, which releases
        /// the touch and sends the value.
        /// </summary>
        public void StartTrackingTouch()
        {
            //If it's in a scroll view, disable pager scroll so the slider can be smooth
            SettingsLayout.RequestDisallowInterceptTouchEvent(true);
        }

        public void StopTrackingTouch(int position, double value)
        {
            //Enable pager scroll again so the app works as expected
            SettingsLayout.RequestDisallowInterceptTouchEvent(false);
            // HeatHelper maps the row position to a mode, and the dropped value is sent to that
            // mode's setter without awaiting. A position that maps to no handled mode sends
            // nothing.
            switch (HeatHelper.GetSettingsValue(position))
            {
                case Veltelio.ThermostatModusType.Comfort:
                {
                    _heatingHouseGroup.ThermostatModusSettings.SetComfortTemperatureAsync(value).ConfigureAwait(false);
                    break;
                }
                case Veltelio.ThermostatModusType.Saving:
                {
                    _heatingHouseGroup.ThermostatModusSettings.SetSavingTemperatureAsync(value).ConfigureAwait(false);
                    break;
                }
                case Veltelio.ThermostatModusType.FrostProtection:
                {
                    _heatingHouseGroup.ThermostatModusSettings.SetFrostProtectionTemperatureAsync(value).ConfigureAwait(false);
                    break;
                }
            }

        }
    }
}
