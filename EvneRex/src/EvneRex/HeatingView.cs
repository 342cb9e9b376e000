/*
 * Shows the heating tile for one heating house group: the current temperature, the wished
 * temperature, an optional zone warning banner and a row of mode buttons. Initialize inflates and
 * binds the layout once. SetParams must then be given the group; it colours the tile and, on the
 * view's message queue, builds the HeatingAdapter. For each object that is present, it also shows
 * the current state, subscribes to that object's Update event and asks the client to register it.
 * Update handlers redraw on the UI thread, button clicks come back through OnHeatingClick to send
 * mode commands, and OnDestroyView removes the same subscriptions.
 */
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using A = Android;
using Android.Runtime;
using Java.Lang;
using Android.Graphics;
using AndroidX.Core.Content;
using Android.Graphics.Drawables;
using Android.App;
using System.Threading.Tasks;
using Android.Util;
using Bumptech.Glide;

namespace EvneRex
{

    public class HeatingView : RelativeLayout, IHeatingAdapter, IDestroyable
    {
        /// <summary>
        /// Set in SetParams; the zone warning handler takes its default banner colour from it.
        /// </summary>
        ThemeHelper _themeHelper;
        Activity _context;
        HeatingAdapter _heatingAdapter;
        LinearLayoutManager _linearManager;
        bool _isTablet;
        CellConfig _config;

        /// <summary>
        /// Set by SetParams; every handler and OnDestroyView read it, so they expect SetParams to
        /// have run first.
        /// </summary>
        Veltelio.HeatingHouseGroup _heatingHouseGroup;
        internal IHeatingView ParentDelegate;
        [Bind(Resource.Id.settingsCard)]
        public CardView Card { get; private set; }
        [Bind(Resource.Id.heatingList)]
        public RecyclerView HeatingList { get; private set; }
        [Bind(Resource.Id.temperature)]
        public TextView Temperature { get; private set; }
        [Bind(Resource.Id.temperatureAfterPoint)]
        public TextView TemperatureAfterPoint { get; private set; }
        [Bind(Resource.Id.wishedTemperature)]
        public TextView WishedTemperature { get; private set; }
        [Bind(Resource.Id.warningContainer)]
        public View WarningContainer { get; private set; }
        [Bind(Resource.Id.temperatureContainer)]
        public View TemperatureContainer { get; private set; }
        [Bind(Resource.Id.warningImage)]
        public ImageView WarningImage { get; private set; }
        [Bind(Resource.Id.warningText)]
        public TextView WarningText { get; private set; }
        [Bind(Resource.Id.container)]
        public View Container { get; private set; }
        [Bind(Resource.Id.wishedTitle)]
        public TextView WishedTitle { get; private set; }

        public HeatingView(Context context) : base(context)
        {
            Initialize(context);
        }

        public HeatingView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HeatingView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.heating_view, this);
            Utils.InitializeBindings(this);

            // Null when the context is not an Activity; the update handlers call RunOnUiThread on
            // it.
            _context = context as Activity;
            // Horizontal and not reversed, so the actions appear left to right in list order.
            _linearManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
            HeatingList.SetLayoutManager(_linearManager);
            _config = ScreenHelper.PopulateCellConfig(context as Activity);

            _isTablet = ScreenHelper.IsTablet;
            if (!_isTablet)
            {
                // On phones the warning banner starts collapsed to 1 px; OnUpdateZoneWarning grows
                // it when a warning arrives and HideWarningContainer collapses it again.
                WarningContainer.LayoutParameters.Height = 1;
                WarningContainer.RequestLayout();
            }
            ScreenSizingConfig screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            WarningText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            WishedTitle.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.SubTitle);
        }

        public void SetParams(Veltelio.HeatingHouseGroup heatingHouseGroup, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper)
        {
            _heatingHouseGroup = heatingHouseGroup;
            _themeHelper = ThemeHelper;

            SetBackgroundColor(new A.Graphics.Color(ThemeHelper.GetTileBackgroundColor()));
            var textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            WarningText.SetTextColor(textColor);
            WishedTemperature.SetTextColor(textColor);
            WishedTitle.SetTextColor(textColor);
            TemperatureAfterPoint.SetTextColor(textColor);
            Temperature.SetTextColor(textColor);

            // The settings gear is wired only when the group has a thermostat mode object. When
            // that object reports a saving function, the temperature block is taken out of the
            // layout entirely.
            if (_heatingHouseGroup.ThermostatModus != null)
            {
                Card.SetSettings(OnSettingsClick);
                if (_heatingHouseGroup.ThermostatModus.IsSavingFunction)
                {
                    TemperatureContainer.Visibility = ViewStates.Gone;
                }
            }
            Card.SetParams(_context.GetString(Resource.String.heizung), ThemeHelper, Resource.Drawable.chevron_close_states);

            // The tile starts with no banner; the zone warning handler below shows one if a
            // warning is active.
            HideWarningContainer();

            // The adapter and subscriptions are created in a posted action, which runs later from
            // the UI thread's queue rather than inside this call.
            Post(() =>
            {
                // The adapter must exist before OnUpdateThermostatModus runs below, since that
                // handler calls SetSelectedValue on it.
                _heatingAdapter = new HeatingAdapter(_context, _heatingHouseGroup.Actions, ThemeHelper);
                _heatingAdapter.parentDelegate = this;
                HeatingList.SetAdapter(_heatingAdapter);
                // Uses the same margin the adapter subtracted when sizing items, so the padded row
                // of items fills the cell width.
                int margin = ScreenHelper.GetButtonMargin(_config, _context, 3);
                HeatingList.SetPadding(margin, 0, margin, 0);

                if (_heatingHouseGroup.ThermostatModus != null)
                {
                    // Called once directly, so the current mode is highlighted before the first
                    // Update event; the handler ignores the null sender and the empty args.
                    OnUpdateThermostatModus(null, new Veltelio.UpdateEventArgs());
                    _heatingHouseGroup.ThermostatModus.Update += OnUpdateThermostatModus;
                    // The registration task is not awaited, so the posted action carries on at
                    // once.
                    client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.ThermostatModus).ConfigureAwait(false);
                }
                if (_heatingHouseGroup.Thermostat != null)
                {
                    OnUpdateThermostat(null, new Veltelio.UpdateEventArgs());
                    _heatingHouseGroup.Thermostat.Update += OnUpdateThermostat;
                    client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.Thermostat).ConfigureAwait(false);
                    // The KNX sub-object drives the same handler, so a change on either the
                    // thermostat or its KNX part redraws both temperature fields.
                    if (_heatingHouseGroup.Thermostat.Knx != null)
                    {
                        OnUpdateThermostat(null, new Veltelio.UpdateEventArgs());
                        _heatingHouseGroup.Thermostat.Knx.Update += OnUpdateThermostat;
                        client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.Thermostat.Knx, true).ConfigureAwait(false);
                    }
                }
                if (_heatingHouseGroup.ZoneWarning != null)
                {
                    OnUpdateZoneWarning(null, new Veltelio.UpdateEventArgs());
                    _heatingHouseGroup.ZoneWarning.Update += OnUpdateZoneWarning;
                    client?.RegisterAndSubscribeToObjectAsync(_heatingHouseGroup.ZoneWarning).ConfigureAwait(false);
                }
            });
        }

        public int GetAdditionalTileHeight()
        {
            // Returns the expanded tile height as a share of the cell height: with a height of
            // 400, that is 364 px while a warning is active and 308 px otherwise.
            if (_heatingHouseGroup.ZoneWarning != null && _heatingHouseGroup.ZoneWarning.Value != 0)
            {
                return (int)(_config.Height * 0.91);
            }
            else
            {
                return (int)(_config.Height * 0.77);
            }
        }

        public void OnHeatingClick(string title)
        {
            // Matches the untranslated action string case-insensitively, e.g. "FrostProtection"
            // becomes "frostprotection"; any other title sends nothing. The command task is not
            // awaited. The adapter has already highlighted the pressed button, and
            // OnUpdateThermostatModus later sets the highlight from the reported mode.
            switch (title.ToLower())
            {
                case "comfort":
                    _heatingHouseGroup.ThermostatModus.ComfortAsync().ConfigureAwait(false);
                    break;
                case "saving":
                    _heatingHouseGroup.ThermostatModus.SavingAsync().ConfigureAwait(false);
                    break;
                case "frostprotection":
                    _heatingHouseGroup.ThermostatModus.FrostProtectionAsync().ConfigureAwait(false);
                    break;
            }
        }

        public void OnSettingsClick(object sender, EventArgs e)
        {
            ParentDelegate?.OnHeatingSettingsClick(_heatingHouseGroup);
        }

        private void OnUpdateThermostatModus(object sender, Veltelio.UpdateEventArgs e)
        {
            // The status is read on the event's thread, and its ToString must equal an action
            // string exactly. Otherwise FindIndex gives -1 and no button is highlighted.
            var modus = _heatingHouseGroup.ThermostatModus.ImmediateStatus;
            int actionIndex = _heatingHouseGroup.Actions.FindIndex(x => x == modus.ToString());
            // Only the adapter update is marshalled to the UI thread.
            _context.RunOnUiThread(() =>
            {
                _heatingAdapter.SetSelectedValue(actionIndex);
            });
        }

        private void OnUpdateThermostat(object sender, Veltelio.UpdateEventArgs e)
        {
            _context.RunOnUiThread(() =>
            {
                // A NaN temperature leaves the previous text in place.
                if (!double.IsNaN(_heatingHouseGroup.Thermostat.Temperature))
                {
                    // Splits the value into a whole-number field and a one-digit decimal after a
                    // comma. For example, 21.46 rounds to 21.5, giving "21" and ",5°C"; 21.97
                    // rounds to 22.0, giving "22" and ",0°C".
                    var temperatureRounded = System.Math.Round(_heatingHouseGroup.Thermostat.Temperature, 1);
                    var afterPoint = temperatureRounded - System.Math.Floor(temperatureRounded);
                    if (afterPoint > 0.95)
                    {
                        temperatureRounded += 1;
                    }
                    Temperature.Text = $"{System.Math.Floor(temperatureRounded)}";
                    TemperatureAfterPoint.Text = $",{System.Math.Round(afterPoint, 1) * 10}°C";
                }

                // KNX thermostats show SetRxTemperature and others show TargetTemperature. The
                // "0.##" format drops trailing zeros, so 21.5 shows "21.5°C" and 21 shows "21°C";
                // NaN shows "--°C".
                if (_heatingHouseGroup.Thermostat.IsKnxType == true)
                {
                    if (!double.IsNaN(_heatingHouseGroup.Thermostat.SetRxTemperature))
                    {
                        string setRxTemperature = string.Format("{0:0.##}", _heatingHouseGroup.Thermostat.SetRxTemperature);
                        WishedTemperature.Text = setRxTemperature + "°C";
                    }
                    else
                    {
                        WishedTemperature.Text = "--°C";
                    }
                }
                else
                {
                    if (!double.IsNaN(_heatingHouseGroup.Thermostat.TargetTemperature))
                    {
                        string targetTemperature = string.Format("{0:0.##}", _heatingHouseGroup.Thermostat.TargetTemperature);
                        WishedTemperature.Text = targetTemperature + "°C";
                    }
                    else
                    {
                        WishedTemperature.Text = "--°C";
                    }
                }
            });
        }

        private void OnUpdateZoneWarning(object sender, Veltelio.UpdateEventArgs e)
        {
            // Does nothing when the context was not an Activity.
            _context?.RunOnUiThread(() =>
            {
                // A Value of 0, or a missing warning object, hides the banner instead.
                if (_heatingHouseGroup.ZoneWarning != null && _heatingHouseGroup.ZoneWarning.Value != 0)
                {
                    if (!_isTablet)
                    {
                        var deviceDensity = Context.Resources.DisplayMetrics.Density;
                        // Converts 50 dp to pixels with rounding: a density of 2.75 gives
                        // (int)(137.5 + 0.5) = 138 px.
                        WarningContainer.LayoutParameters.Height = (int)(50 * deviceDensity + 0.5f);
                        WarningContainer.RequestLayout();
                    }
                    WarningContainer.Visibility = ViewStates.Visible;
                    var warningText = "";
                    // The theme colour and info icon are the defaults that cases 2, 4 and 5 keep.
                    // Cases 1 and 3 switch to orange with their own icons. Any other value keeps
                    // the defaults with empty text.
                    Color warningColor = new A.Graphics.Color(_themeHelper.GetThemeColor());
                    int warningImage = Resource.Drawable.info;
                    switch (_heatingHouseGroup.ZoneWarning.Value)
                    {
                        case 1:
                            warningText = _context.GetString(Resource.String.zone_warning_silent_opening);
                            warningColor = new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.orange));
                            warningImage = Resource.Drawable.windowsWarning;
                            break;
                        case 2:
                            warningText = _context.GetString(Resource.String.zone_warning_open);
                            break;
                        case 3:
                            warningText = _context.GetString(Resource.String.zone_warning_open_out);
                            warningColor = new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.orange));
                            warningImage = Resource.Drawable.chat_info;
                            break;
                        case 4:
                            warningText = _context.GetString(Resource.String.zone_warning_solar);
                            break;
                        case 5:
                            warningText = _context.GetString(Resource.String.zone_warning_wait);
                            break;
                    }
                    // The %zone% placeholder is replaced by the zone name, or removed when there
                    // is no name.
                    WarningText.Text = warningText.Replace("%zone%", _heatingHouseGroup.ZoneWarning?.ZoneName ?? ""); 
                    WarningImage.SetColorFilter(warningColor);
                    // Glide is asked to load the icon only when Utils.IsFinishingOrDestroyed
                    // reports false for the activity.
                    if (!Utils.IsFinishingOrDestroyed(_context))
                    {
                        Glide.With(_context).Load(warningImage).Into(WarningImage);
                    }
                }
                else
                {
                    HideWarningContainer();
                }
            });
        }

        /// <summary>
        /// Invisible keeps the banner's space, so on phones its height is also cut to 1 px; on
        /// tablets the space stays reserved.
        /// </summary>
        private void HideWarningContainer()
        {
            if (!_isTablet)
            {
                WarningContainer.LayoutParameters.Height = 1;
                WarningContainer.RequestLayout();
            }
            WarningContainer.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Removes exactly the handlers SetParams added, using the same null checks; this includes
        /// the shared handler on the KNX sub-object.
        /// </summary>
        public void OnDestroyView()
        {
            if (_heatingHouseGroup.ThermostatModus != null)
            {
                _heatingHouseGroup.ThermostatModus.Update -= OnUpdateThermostatModus;
            }
            if (_heatingHouseGroup.Thermostat != null)
            {
                _heatingHouseGroup.Thermostat.Update -= OnUpdateThermostat;
                if (_heatingHouseGroup.Thermostat.Knx != null)
                {
                    _heatingHouseGroup.Thermostat.Knx.Update -= OnUpdateThermostat;
                }
            }
            if (_heatingHouseGroup.ZoneWarning != null)
            {
                _heatingHouseGroup.ZoneWarning.Update -= OnUpdateZoneWarning;
            }
        }
    }
}
