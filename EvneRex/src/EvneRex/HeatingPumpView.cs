/*
 * Shows one heating pump as a card with three tabs: operating mode (comfort, saving, off), fan
 * speed (low, auto, high), a heat/cool choice, and a circular slider for the target temperature.
 * SetParams stores the client and the pump, then after a short delay DoLoad themes the controls
 * and calls Subscribe. Subscribe paints the current state of the pump and of its fan, cool/heat
 * and thermostat parts, attaches Update handlers and registers each part with the client. Taps
 * send the matching async command and select the button at once, and later Update events repaint
 * from each part's ImmediateStatus on the UI thread. OnDestroyView detaches the handlers that
 * Subscribe attached.
 */
using System;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Util;
using AndroidX.Core.Content;
using Android.Graphics;

using Veltelio;
using static Veltelio.Zone;
using Android.OS;

namespace EvneRex
{
    public class HeatingPumpView : RelativeLayout, IDestroyable, ICircularSeekBar
    {
        ThemeHelper ThemeHelper;
        private Activity _context;
        private MultiplexingControllerClientManager _client;
        private HeatingPump _heatingPump;

        [Bind(Resource.Id.heating_pump_card)]
        public CardView Card { get; private set; }
        [Bind(Resource.Id.heating_pump_settings_button)]
        public ImageView SettingsButton { get; private set; }
        [Bind(Resource.Id.heating_pump_temperature_button)]
        public ImageView TemperatureButton { get; private set; }
        [Bind(Resource.Id.heating_pump_pump_button)]
        public ImageView PumpButton { get; private set; }

        [Bind(Resource.Id.heating_pump_settings_container)]
        public View SettingsContainer { get; private set; }
        [Bind(Resource.Id.heating_pump_temperature_container)]
        public View TemperatureContainer { get; private set; }
        [Bind(Resource.Id.heating_pump_pump_container)]
        public View PumpContainer { get; private set; }

        [Bind(Resource.Id.heating_pump_comfort_button)]
        public VerticalButtonView ComfortButton { get; private set; }
        [Bind(Resource.Id.heating_pump_saving_button)]
        public VerticalButtonView SavingButton { get; private set; }
        [Bind(Resource.Id.heating_pump_off_button)]
        public VerticalButtonView OffButton { get; private set; }

        [Bind(Resource.Id.heating_pump_low_button)]
        public VerticalButtonView LowButton { get; private set; }
        [Bind(Resource.Id.heating_pump_auto_button)]
        public VerticalButtonView AutoButton { get; private set; }
        [Bind(Resource.Id.heating_pump_high_button)]
        public VerticalButtonView HighButton { get; private set; }

        [Bind(Resource.Id.heating_pump_heating_title)]
        public TextView HeatingTitle { get; private set; }
        [Bind(Resource.Id.heating_pump_heating_image)]
        public ImageView HeatingImage { get; private set; }

        [Bind(Resource.Id.heating_pump_cooling_title)]
        public TextView CoolingTitle { get; private set; }
        [Bind(Resource.Id.heating_pump_cooling_image)]
        public ImageView CoolingImage { get; private set; }

        [Bind(Resource.Id.automation_heating_seekbar)]
        public CircularSeekBar CircularSlider { get; private set; }
        [Bind(Resource.Id.automation_heating_temperature)]
        public TextView Temperature { get; private set; }

        /// <summary>
        /// Receives the expand request from the card's settings action; it may stay null, and then
        /// that tap does nothing.
        /// </summary>
        public IHeatingPumpView ParentDelegate;

        /// <summary>
        /// All three Android constructors lead into Initialize, so inflating from XML and creating
        /// the view in code give the same bound child views.
        /// </summary>
        public HeatingPumpView(Context context) : base(context)
        {
            Initialize(context);
        }

        public HeatingPumpView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HeatingPumpView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.heating_pump_view, this);
            Utils.InitializeBindings(this);

            // The context must be an Activity: otherwise the cast throws InvalidCastException.
            // Later code needs the Activity for RunOnUiThread and for resource lookups.
            _context = (Activity)context;
            var screenSizing = ScreenHelper.PopulateScreenSizingConfig(context);
            this.HeatingTitle.SetTextSize(ComplexUnitType.Dip, screenSizing.Body);
            this.CoolingTitle.SetTextSize(ComplexUnitType.Dip, screenSizing.Body);
        }

        /// <summary>
        /// Must be called before the view is used: until it runs, ThemeHelper, _client and
        /// _heatingPump are null, and DoLoad, SelectButton and the update handlers all depend on
        /// them.
        /// </summary>
        public void SetParams(MultiplexingControllerClientManager client, HeatingPump heatingPump, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;
            _client = client;
            _heatingPump = heatingPump;

            Card.SetSettings(OnTopSettingsClick);
            Card.SetParams(_context.GetString(Resource.String.heating_pump_title), this.ThemeHelper, Resource.Drawable.heating_pump_icon);

            this.SetBackgroundColor(new Color(this.ThemeHelper.GetTileBackgroundColor()));

            // DoLoad runs 150 ms later through the view's message queue on the UI thread, not
            // inside this call. Callers therefore cannot rely on the buttons being themed or the
            // subscriptions being made when SetParams returns.
            PostDelayed(() =>
            {
                DoLoad();
            }, 150);
        }

        public void DoLoad()
        {
            HeatingImage.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.theme_darker_gray)));
            CoolingImage.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.theme_darker_gray)));
            Temperature.SetTextColor(new Color(ThemeHelper.GetThemeColor()));

            CircularSlider.SetBackgroundResource(this.ThemeHelper.GetCircleSliderBackground());
            // The slider starts with an empty range; OnUpdateHPThermostat sets the real maximum
            // once the thermostat reports both limits.
            CircularSlider.setMax(0);
            CircularSlider.setProgress(0);
            // Makes this view receive OnProgressChanged and OnProgressEnded from the slider
            // through ICircularSeekBar.
            CircularSlider.parentDelegate = this;

            ComfortButton.SetParams(_context.Resources.GetString(Resource.String.common_subject_comfort), this.ThemeHelper, Resource.Drawable.heating_pump_comfort_mode);
            SavingButton.SetParams(_context.Resources.GetString(Resource.String.pump_mode_saving), this.ThemeHelper, Resource.Drawable.heating_pump_eco_saving_mode);
            OffButton.SetParams(_context.Resources.GetString(Resource.String.common_subject_off), this.ThemeHelper, Resource.Drawable.automation_off);
            LowButton.SetParams(_context.Resources.GetString(Resource.String.pump_fan_low), this.ThemeHelper, Resource.Drawable.heating_pump_speed_low);
            AutoButton.SetParams(_context.Resources.GetString(Resource.String.pump_fan_auto), this.ThemeHelper, Resource.Drawable.heating_pump_speed_auto);
            HighButton.SetParams(_context.Resources.GetString(Resource.String.pump_fan_high), this.ThemeHelper, Resource.Drawable.heating_pump_speed_high);

            // Must come after the buttons receive their ThemeHelper above, because Subscribe's
            // first direct calls to the update handlers select and recolour those buttons
            // immediately.
            Subscribe();

            SettingsButton.Visibility = ViewStates.Visible;
            PumpButton.Visibility = ViewStates.Visible;
            TemperatureButton.Visibility = ViewStates.Visible;
            // The settings tab is the one shown first.
            SelectButton(SettingsButton, SettingsContainer);
        }

        #region Circular seekbar
        /// <summary>
        /// Last slider position written to the Temperature label; it is used to skip redrawing the
        /// text when the position has not changed.
        /// </summary>
        int lastProgressValue;
        /// <summary>
        /// Thermostat minimum in degrees. Slider positions are offsets from it, so position 0 means
        /// the minimum.
        /// </summary>
        double _minimumValue;

        /// <summary>
        /// Turns a slider offset into degrees for display. With a minimum of 16 and progress 5, the
        /// label reads "21°", because the format shows a whole number with no fraction.
        /// </summary>
        public void OnProgressChanged(int progress)
        {
            if (lastProgressValue != progress)
            {
                lastProgressValue = progress;
                Temperature.Text = string.Format("{0:0.}°", progress + _minimumValue);
            }
        }

        /// <summary>
        /// Runs when the user lets go of the slider and sends the absolute temperature, offset plus
        /// minimum, to the thermostat. The task from SetAsync is not awaited, and the slider stays
        /// where the user left it until a thermostat Update repaints it.
        /// </summary>
        public void OnProgressEnded()
        {
            var desiredTemperature = CircularSlider.getProgress() + _minimumValue;

            _heatingPump.HeatingPumpThermostat.SetAsync(desiredTemperature);
        }
        #endregion

        /// <summary>
        /// Last mode known to the view, written by the mode buttons and by OnUpdateHPSettings. The
        /// switch in that handler reads this field when its UI-thread action runs, not when the
        /// event fired.
        /// </summary>
        private HeatingPumpSceneType _heatingPumpType;
        public void OnTopSettingsClick(object sender, EventArgs e)
        {
            ParentDelegate?.OnHeatingPumpExpandClick(_heatingPump);
        }

        /// <summary>
        /// Makes the three tab icons and containers one exclusive group. Every icon is greyed and
        /// every container hidden, and then only the chosen container is shown and its icon tinted
        /// with the theme colour.
        /// </summary>
        private void SelectButton(ImageView button, View container)
        {
            SettingsButton.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.theme_darker_gray)));
            TemperatureButton.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.theme_darker_gray)));
            PumpButton.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.theme_darker_gray)));

            SettingsContainer.Visibility = ViewStates.Gone;
            TemperatureContainer.Visibility = ViewStates.Gone;
            PumpContainer.Visibility = ViewStates.Gone;

            container.Visibility = ViewStates.Visible;
            button.SetColorFilter(new Color(this.ThemeHelper.GetThemeColor()));            
        }

        [Bind(Resource.Id.heating_pump_settings_button)]
        public void OnSettingsClick(object sender, EventArgs e)
        {
            SelectButton(SettingsButton, SettingsContainer);
        }

        [Bind(Resource.Id.heating_pump_temperature_button)]
        public void OnTemperatureClick(object sender, EventArgs e)
        {
            SelectButton(TemperatureButton, TemperatureContainer);
        }

        [Bind(Resource.Id.heating_pump_pump_button)]
        public void OnPumpClick(object sender, EventArgs e)
        {
            SelectButton(PumpButton, PumpContainer);
        }

        [Bind(Resource.Id.heating_pump_comfort_button)]
        public void OnComfortButtonClick(object sender, EventArgs e)
        {
            // The command is sent only when a pump is set, yet the button is selected either way.
            // The next pump Update reselects whatever ImmediateStatus reports.
            _heatingPump?.ComfortAsync();

            _heatingPumpType = HeatingPumpSceneType.Comfort;
            SelectSettingsButton(ComfortButton);
        }

        [Bind(Resource.Id.heating_pump_saving_button)]
        public void OnSavingButtonClick(object sender, EventArgs e)
        {
            _heatingPump?.SavingAsync();

            _heatingPumpType = HeatingPumpSceneType.Saving;
            SelectSettingsButton(SavingButton);
        }

        [Bind(Resource.Id.heating_pump_off_button)]
        public void OnOffButtonClick(object sender, EventArgs e)
        {
            _heatingPump?.OffAsync();

            _heatingPumpType = HeatingPumpSceneType.Off;
            SelectSettingsButton(OffButton);
        }

        /// <summary>
        /// Radio-style selection among the mode buttons: each is cleared, then Unselect(true) marks
        /// the chosen one as selected.
        /// </summary>
        private void SelectSettingsButton(VerticalButtonView selectedButton)
        {
            SavingButton.Unselect();
            OffButton.Unselect();
            ComfortButton.Unselect();

            selectedButton.Unselect(true);
        }

        [Bind(Resource.Id.heating_pump_low_button)]
        public void OnLowButtonClick(object sender, EventArgs e)
        {
            // Either the pump or its fan part may be null; then no command is sent, but LowButton
            // is still shown as selected.
            _heatingPump?.HeatingPumpFan?.LowAsync();

            SelectFanButton(LowButton);
        }

        [Bind(Resource.Id.heating_pump_auto_button)]
        public void OnAutoButtonClick(object sender, EventArgs e)
        {
            _heatingPump?.HeatingPumpFan?.AutoAsync();

            SelectFanButton(AutoButton);
        }

        [Bind(Resource.Id.heating_pump_high_button)]
        public void OnHighButtonClick(object sender, EventArgs e)
        {
            _heatingPump?.HeatingPumpFan?.HighAsync();

            SelectFanButton(HighButton);
        }

        /// <summary>
        /// Same exclusive pattern as SelectSettingsButton, applied to the three fan buttons.
        /// </summary>
        private void SelectFanButton(VerticalButtonView selectedButton)
        {
            LowButton.Unselect();
            AutoButton.Unselect();
            HighButton.Unselect();

            selectedButton.Unselect(true);
        }

        [Bind(Resource.Id.heating_pump_cooling_container)]
        public void OnCoolingContainerClick(object sender, EventArgs e)
        {
            // The colours switch to cooling before the command is sent, and they stay that way
            // even when the pump or its cool/heat part is null.
            SelectCoolButton(true);
            this._heatingPump?.HeatingPumpCoolHeat?.CoolAsync();
        }

        [Bind(Resource.Id.heating_pump_heating_container)]
        public void OnHeatingContainerClick(object sender, EventArgs e)
        {
            SelectCoolButton(false);
            this._heatingPump?.HeatingPumpCoolHeat?.HeatAsync();
        }

        /// <summary>
        /// Two-state highlight: true tints the cooling image and title with the theme colour and
        /// greys the heating pair; false does the reverse.
        /// </summary>
        private void SelectCoolButton(bool isCool)
        {
            if (isCool == true)
            {
                 HeatingImage.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.theme_darker_gray)));
                 HeatingTitle.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.theme_darker_gray)));

                CoolingImage.SetColorFilter(new Color(this.ThemeHelper.GetThemeColor()));
                CoolingTitle.SetTextColor(new Color(this.ThemeHelper.GetThemeColor()));
            }
            else
            {
                CoolingImage.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.theme_darker_gray)));
                CoolingTitle.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.theme_darker_gray)));

                HeatingImage.SetColorFilter(new Color(this.ThemeHelper.GetThemeColor()));
                HeatingTitle.SetTextColor(new Color(this.ThemeHelper.GetThemeColor()));
            }    
        }

        /// <summary>
        /// Detaches each Update handler that Subscribe attached, checking each part for null the
        /// same way Subscribe does. Client registrations made in Subscribe are left as they are.
        /// </summary>
        public void OnDestroyView()
        {
            if (_heatingPump != null)
                _heatingPump.Update -= OnUpdateHPSettings;
            if (_heatingPump?.HeatingPumpFan != null)
                _heatingPump.HeatingPumpFan.Update -= OnUpdateHPFan;
            if (_heatingPump?.HeatingPumpCoolHeat != null)
                _heatingPump.HeatingPumpCoolHeat.Update -= OnUpdateHPCoolHeat;
            if (_heatingPump?.HeatingPumpThermostat != null)
                _heatingPump.HeatingPumpThermostat.Update -= OnUpdateHPThermostat;

            // Resets the slider to an empty range.
            CircularSlider.setMax(0);
            CircularSlider.setProgress(0);
        }

        /// <summary>
        /// Handles the pump and each of its three parts that is present in turn. For each, it runs
        /// the handler once to paint the current state, then attaches that handler to Update, then
        /// asks the client to register and subscribe the object. The returned tasks are not
        /// awaited.
        /// </summary>
        public void Subscribe()
        {
            // Without a client, which SetParams provides, nothing is painted or subscribed and the
            // buttons keep their default look.
            if (_client == null)
                return;

            if (_heatingPump != null)
            {
                // Called directly with a null sender; the handlers read state from _heatingPump,
                // not from their arguments.
                OnUpdateHPSettings(null, new UpdateEventArgs());
                _heatingPump.Update += OnUpdateHPSettings;
                _client?.RegisterAndSubscribeToObjectAsync(_heatingPump, false);
            }

            if (_heatingPump?.HeatingPumpFan != null)
            {
                OnUpdateHPFan(null, new UpdateEventArgs());
                _heatingPump.HeatingPumpFan.Update += OnUpdateHPFan;

                _client?.RegisterAndSubscribeToObjectAsync(_heatingPump.HeatingPumpFan, false);
            }

            if (_heatingPump?.HeatingPumpCoolHeat != null)
            {
                OnUpdateHPCoolHeat(null, new UpdateEventArgs());
                _heatingPump.HeatingPumpCoolHeat.Update += OnUpdateHPCoolHeat;

                _client?.RegisterAndSubscribeToObjectAsync(_heatingPump.HeatingPumpCoolHeat, false);
            }

            if (_heatingPump?.HeatingPumpThermostat != null)
            {
                OnUpdateHPThermostat(null, new UpdateEventArgs());
                _heatingPump.HeatingPumpThermostat.Update += OnUpdateHPThermostat;

                _client?.RegisterAndSubscribeToObjectAsync(_heatingPump.HeatingPumpThermostat, false);
            }
        }

        /// <summary>
        /// Reads the status on whichever thread raised Update, then moves the button change to the
        /// UI thread, since views may only be changed there. A status other than the three handled
        /// values leaves the current selection unchanged.
        /// </summary>
        private void OnUpdateHPSettings(object sender, UpdateEventArgs e)
        {
            _heatingPumpType = _heatingPump.ImmediateStatus;
            _context.RunOnUiThread(() => {
                //Set comfort settings
                switch (_heatingPumpType)
                {
                    case HeatingPumpSceneType.Comfort:
                        SelectSettingsButton(ComfortButton);
                        break;
                    case HeatingPumpSceneType.Saving:
                        SelectSettingsButton(SavingButton);
                        break;
                    case HeatingPumpSceneType.Off:
                        SelectSettingsButton(OffButton);
                        break;
                    default:
                        break;
                }
            });
        }

        private void OnUpdateHPFan(object sender, UpdateEventArgs e)
        {
            // Unlike the mode handler, this copies the fan status into a local, so the UI-thread
            // action shows the value read when the event fired.
            HeatingPumpFanType fanSetting = _heatingPump.HeatingPumpFan.ImmediateStatus;
            _context.RunOnUiThread(() => {
                //Set fan settings    
                switch (fanSetting)
                {
                    case HeatingPumpFanType.Low:
                        SelectFanButton(LowButton);
                        break;
                    case HeatingPumpFanType.Auto:
                        SelectFanButton(AutoButton);
                        break;
                    case HeatingPumpFanType.High:
                        SelectFanButton(HighButton);
                        break;
                    default:
                        break;
                }
            });
        }

        private void OnUpdateHPCoolHeat(object sender, UpdateEventArgs e)
        {
            // Only Heat selects the heating look; every other status selects cooling.
            var status = _heatingPump.HeatingPumpCoolHeat.ImmediateStatus;
            _context.RunOnUiThread(() => {                
                //Set cool settings    
                if (status == HeatingPumpCoolHeatType.Heat)
                    SelectCoolButton(false);
                else
                    SelectCoolButton(true);
            });
        }

        /// <summary>
        /// Maps the thermostat range onto the integer slider. For example, min 16, max 30 and
        /// temperature 21.4 give a slider maximum of 14, an offset of round(21.4) − 16 = 5, and a
        /// label of "21°".
        /// </summary>
        private void OnUpdateHPThermostat(object sender, UpdateEventArgs e)
        {
            var thermostat = _heatingPump.HeatingPumpThermostat;
            _context.RunOnUiThread(() => {
                //Set temperatures
                if (!double.IsNaN(thermostat.MinTemperature) && !double.IsNaN(thermostat.MaxTemperature))
                {
                    _minimumValue = thermostat.MinTemperature;
                    CircularSlider.setMax((int)Math.Round(thermostat.MaxTemperature - thermostat.MinTemperature));
                    // Rounds the temperature before subtracting the minimum; the cast to int then
                    // drops any fraction left by a minimum that is not a whole number.
                    double temp = Math.Round(thermostat.Temperature) - thermostat.MinTemperature;
                    OnProgressChanged((int)temp);

                    // Stored after OnProgressChanged, so that call still compares against the
                    // previous value and redraws the label.
                    this.lastProgressValue = (int)temp;
                    CircularSlider.setProgress(this.lastProgressValue);
                }

            });
        }
    }
}
