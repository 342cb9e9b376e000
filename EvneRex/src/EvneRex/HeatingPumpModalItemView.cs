/*
 * Shows and edits one heating pump's settings for a comfort scene and a saving scene: a
 * temperature slider, three fan-speed buttons and a cooling/heating choice. setParams must run
 * first. It stores the client and pump, caches theme colours, then calls OnUpdateHPSettings, which
 * picks the scene header from the pump's immediate status and refreshes the three controls through
 * UpdateInfo. Subscribe hooks the pump's and its scene memories' Update events to those same
 * handlers, and OnDestroyView detaches them. The save button writes the slider, fan and mode
 * selections back for the scene chosen in _heatingPumpType.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Veltelio;

namespace EvneRex
{
    /// <summary>
    /// Register exposes the view under this Java class name, so layout XML can create it through
    /// one of the constructors below.
    /// </summary>
    [Register("com.veltelio.HeatingPumpModalItemView")]
    public class HeatingPumpModalItemView : RelativeLayout
    {
        /// <summary>
        /// Set only in setParams; UnselectHeaderContainer and SelectHeaderContainer read it, so
        /// neither may run before setParams.
        /// </summary>
        private ThemeHelper ThemeHelper;
        /// <summary>
        /// Cached from ThemeHelper in setParams. themeColor marks the selected header, the chosen
        /// mode, the slider thumb and the temperature; textColor is used for unselected phone
        /// headers and tablet labels.
        /// </summary>
        private Color textColor;
        private Color themeColor;

        /// <summary>
        /// Filled by casting the constructor's context, so the view must be created with an
        /// Activity context or Initialize throws; used for resources and RunOnUiThread.
        /// </summary>
        private Activity _context;
        private MultiplexingControllerClientManager _client;
        private HeatingPump _heatingPump;
        /// <summary>
        /// Thermostat minimum; slider progress is stored as an offset from it, so the shown
        /// temperature is progress plus this value.
        /// </summary>
        private double _minimumValue;
        private bool _isTablet;

        /// <summary>
        /// Scene being shown and saved; GetRawValueFromHeatingPumpSettingsSceneType turns it into
        /// the index read from each scene memory's Values array.
        /// </summary>
        private HeatingPumpSettingsSceneType _heatingPumpType;
        /// <summary>
        /// Updated by the button handlers, whether the user clicked or a remote update mirrored a
        /// stored value; read only when saving.
        /// </summary>
        private HeatingPumpFanType _selectedFanType;
        private HeatingPumpCoolHeatType _selectedCoolHeatType;

        /// <summary>
        /// Bound properties are filled by Utils.InitializeBindings after inflation. Both the tablet
        /// layout and the phone layout must supply every ID that is used without a null check.
        /// </summary>
        [Bind(Resource.Id.heating_title)]
        public TextView HeatingTitle { get; private set; }

        [Bind(Resource.Id.heating_image)]
        public ImageView HeatingImage { get; private set; }

        [Bind(Resource.Id.cooling_title)]
        public TextView CoolingTitle { get; private set; }

        [Bind(Resource.Id.cooling_image)]
        public ImageView CoolingImage { get; private set; }

        [Bind(Resource.Id.temperature_slider)]
        public SeekBar TemperatureSlider { get; private set; }

        [Bind(Resource.Id.temperature)]
        public TextView Temperature { get; private set; }

        [Bind(Resource.Id.low_button)]
        public VerticalButtonView LowButton { get; private set; }

        [Bind(Resource.Id.auto_button)]
        public VerticalButtonView AutoButton { get; private set; }

        [Bind(Resource.Id.high_button)]
        public VerticalButtonView HighButton { get; private set; }

        [Bind(Resource.Id.header_line_1)]
        public View HeaderLine1 { get; private set; }

        [Bind(Resource.Id.header_line_2)]
        public View HeaderLine2 { get; private set; }

        [Bind(Resource.Id.comfort_header_container)]
        public View ComfortHeaderContainer { get; private set; }

        [Bind(Resource.Id.saving_header_container)]
        public View SavingHeaderContainer { get; private set; }

        [Bind(Resource.Id.comfort_header_image)]
        public ImageView ComfortHeaderImage { get; private set; }

        [Bind(Resource.Id.saving_header_image)]
        public ImageView SavingHeaderImage { get; private set; }

        [Bind(Resource.Id.comfort_header_title)]
        public TextView ComfortHeaderTitle { get; private set; }

        [Bind(Resource.Id.saving_header_title)]
        public TextView SavingHeaderTitle { get; private set; }

        /// <summary>
        /// These three labels are accessed with ?. in Initialize and are used only on tablets in
        /// setParams, so the phone layout may omit them.
        /// </summary>
        [Bind(Resource.Id.fan_txt)]
        public TextView FanText { get; private set; }

        [Bind(Resource.Id.temperature_txt)]
        public TextView TemperatureText { get; private set; }

        [Bind(Resource.Id.cooling_heating_txt)]
        public TextView CoolingHeatingText { get; private set; }

        [Bind(Resource.Id.save_button)]
        public ImageView SaveButton { get; private set; }

        /// <summary>
        /// Recoloured only on phones, in setParams.
        /// </summary>
        [Bind(Resource.Id.item_background)]
        public View ItemBackground { get; private set; }

        public HeatingPumpModalItemView(Context context) : base(context)
        {
            // Every constructor funnels into Initialize, so inflation and bindings are the same
            // however Android creates the view.
            Initialize(context);
        }

        public HeatingPumpModalItemView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HeatingPumpModalItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            _isTablet = ScreenHelper.IsTablet;

            // Chooses the tablet layout or the phone layout; _isTablet also chooses the styling
            // branches throughout the class.
            int resource = _isTablet ? Resource.Layout.HeatingPumpModalItemView : Resource.Layout.HeatingPumpPhoneModalItemView;

            Inflate(context, resource, this);

            // Must follow Inflate, because the bound IDs exist only once the layout has been added
            // to this view.
            Utils.InitializeBindings(this);

            _context = (Activity)context;

            // Both mode icons start white, so neither cooling nor heating looks selected until an
            // update picks one.
            HeatingImage.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.white)));
            CoolingImage.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.white)));

            // A maximum of 0 pins the slider until OnUpdateHPThermostat sets the real range from
            // the thermostat.
            TemperatureSlider.Max = 0;
            TemperatureSlider.Progress = 0;

            TemperatureSlider.ProgressChanged += OnProgressChanged;
            TemperatureSlider.StopTrackingTouch += OnProgressEnded;

            ComfortHeaderContainer.Click += ComfortHeaderContainer_Click;
            SavingHeaderContainer.Click += SavingHeaderContainer_Click;

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(_context);

            HeatingTitle.SetTextSize(ComplexUnitType.Sp, (float)screenSizingConfig.Body);
            CoolingTitle.SetTextSize(ComplexUnitType.Sp, (float)screenSizingConfig.Body);
            ComfortHeaderTitle.SetTextSize(ComplexUnitType.Sp, (float)screenSizingConfig.SubTitle);
            SavingHeaderTitle.SetTextSize(ComplexUnitType.Sp, (float)screenSizingConfig.SubTitle);

            // Null-conditional because the phone layout may not contain these labels.
            FanText?.SetTextSize(ComplexUnitType.Sp, (float)screenSizingConfig.Body);
            TemperatureText?.SetTextSize(ComplexUnitType.Sp, (float)screenSizingConfig.Body);
            CoolingHeatingText?.SetTextSize(ComplexUnitType.Sp, (float)screenSizingConfig.Body);
        }

        /// <summary>
        /// The order matters. Colours are cached before the header methods use them, and _client
        /// and _heatingPump are stored before OnUpdateHPSettings dereferences the pump.
        /// </summary>
        public void setParams(MultiplexingControllerClientManager client, HeatingPump heatingPump, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;

            LowButton.SetModalTheme();
            AutoButton.SetModalTheme();
            HighButton.SetModalTheme();

            LowButton.SetParams(_context.Resources.GetString(Resource.String.fan_speed_low), ThemeHelper, Resource.Drawable.ic_fan_low, _isTablet, false);
            AutoButton.SetParams(_context.Resources.GetString(Resource.String.generic_auto_mode), ThemeHelper, Resource.Drawable.ic_schedule, _isTablet, false);
            HighButton.SetParams(_context.Resources.GetString(Resource.String.fan_speed_high), ThemeHelper, Resource.Drawable.ic_lightning, _isTablet, false);

            textColor = new Color(ThemeHelper.GetTextColor());
            themeColor = new Color(ThemeHelper.GetThemeColor());

            SaveButton.SetColorFilter(themeColor);

            Temperature.SetTextColor(themeColor);

            var thumb = ContextCompat.GetDrawable(_context, Resource.Drawable.slider_progress);
            // SrcIn tints the thumb with the theme colour while keeping the drawable's own shape.
            thumb.SetColorFilter(new PorterDuffColorFilter(themeColor, PorterDuff.Mode.SrcIn));
            TemperatureSlider.SetThumb(thumb);

            // On tablets the labels take the theme text colour; phones recolour the item
            // background instead.
            if (_isTablet)
            {
                CoolingHeatingText.SetTextColor(textColor);
                FanText.SetTextColor(textColor);
                TemperatureText.SetTextColor(textColor);
            }
            else
            {
                ItemBackground.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundSecondaryColor()));
            }

            _client = client;
            _heatingPump = heatingPump;

            // Clears any header highlight before the update below selects one from the pump's
            // status.
            UnselectHeaderContainer();

            // Fills the controls from the pump's current state straight away instead of waiting
            // for an Update event.
            OnUpdateHPSettings(null, new UpdateEventArgs());
        }

        /// <summary>
        /// Paints both scene headers in their unselected style. Tablets use the header text colour
        /// and the unselected background resource, and show both divider lines. Phones use
        /// textColor, with a background resource in the light theme and a flat tile colour in the
        /// dark theme. Alpha is not changed here, so phone dimming keeps whatever
        /// SelectHeaderContainer last set.
        /// </summary>
        private void UnselectHeaderContainer()
        {
            if (_isTablet)
            {
                var titleColor = new Color(ThemeHelper.GetHeatingItemHeaderTextColor());
                ComfortHeaderImage.SetColorFilter(titleColor);
                SavingHeaderImage.SetColorFilter(titleColor);
                ComfortHeaderTitle.SetTextColor(titleColor);
                SavingHeaderTitle.SetTextColor(titleColor);
                // Because this branch runs only on tablets, the argument reduces to IsDarkTheme().
                ComfortHeaderContainer.SetBackgroundResource(ThemeHelper.GetHeatingPumpItemUnselectedHeaderBackground(ThemeHelper.IsDarkTheme() && _isTablet));
                SavingHeaderContainer.SetBackgroundResource(ThemeHelper.GetHeatingPumpItemUnselectedHeaderBackground(ThemeHelper.IsDarkTheme() && _isTablet));
                HeaderLine1.Visibility = ViewStates.Visible;
                HeaderLine2.Visibility = ViewStates.Visible;
                return;
            }

            ComfortHeaderImage.SetColorFilter(textColor);
            SavingHeaderImage.SetColorFilter(textColor);
            ComfortHeaderTitle.SetTextColor(textColor);
            SavingHeaderTitle.SetTextColor(textColor);

            // Light theme on phones: passes _isTablet, which is false here, to get the phone
            // background resource.
            if (!ThemeHelper.IsDarkTheme())
            {
                ComfortHeaderContainer.SetBackgroundResource(ThemeHelper.GetHeatingPumpItemUnselectedHeaderBackground(_isTablet));
                SavingHeaderContainer.SetBackgroundResource(ThemeHelper.GetHeatingPumpItemUnselectedHeaderBackground(_isTablet));
                return;
            }

            // Dark theme on phones: a plain tile colour replaces the background resource.
            ComfortHeaderContainer.SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));
            SavingHeaderContainer.SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));
        }

        /// <summary>
        /// Highlights the header and sets the scene before UpdateInfo, because the update handlers
        /// read _heatingPumpType to pick which stored value to show.
        /// </summary>
        private void ComfortHeaderContainer_Click(object sender, EventArgs e)
        {
            SelectHeaderContainer(false);
            _heatingPumpType = HeatingPumpSettingsSceneType.Comfort;
            UpdateInfo();
        }

        private void SavingHeaderContainer_Click(object sender, EventArgs e)
        {
            SelectHeaderContainer(true);
            _heatingPumpType = HeatingPumpSettingsSceneType.Saving;
            UpdateInfo();
        }

        /// <summary>
        /// Runs the three update handlers directly, with null arguments that none of them reads.
        /// The thermostat runs first, so the slider range is set before its progress.
        /// </summary>
        private void UpdateInfo()
        {
            OnUpdateHPThermostat(this, null);
            OnUpdateHPFan(this, null);
            OnUpdateHPCoolHeat(this, null);
        }

        /// <summary>
        /// Resets both headers, then highlights one. On tablets the chosen header takes themeColor
        /// and the selected background, and the divider beside it is hidden: HeaderLine2 for
        /// saving, HeaderLine1 for comfort. On phones the chosen header is fully opaque and the
        /// other is dimmed to 0.7.
        /// </summary>
        private void SelectHeaderContainer(bool isSaving)
        {
            UnselectHeaderContainer();

            if (isSaving)
            {
                if (_isTablet)
                {
                    SavingHeaderImage.SetColorFilter(themeColor);
                    SavingHeaderTitle.SetTextColor(themeColor);
                    SavingHeaderContainer.SetBackgroundResource(ThemeHelper.GetHeatingPumpItemHeaderBackground(_isTablet));
                    HeaderLine2.Visibility = ViewStates.Gone;
                }
                else {
                    SavingHeaderContainer.Alpha = 1.0f;
                    ComfortHeaderContainer.Alpha = 0.7f;
                }
            }
            else
            {
                if (_isTablet)
                {
                    ComfortHeaderImage.SetColorFilter(themeColor);
                    ComfortHeaderTitle.SetTextColor(themeColor);
                    ComfortHeaderContainer.SetBackgroundResource(ThemeHelper.GetHeatingPumpItemHeaderBackground(_isTablet));
                    HeaderLine1.Visibility = ViewStates.Gone;
                }
                else {
                    ComfortHeaderContainer.Alpha = 1.0f;
                    SavingHeaderContainer.Alpha = 0.7f;
                }
            }
        }

		/// <summary>
		/// Refreshes the controls once, then attaches Update handlers and registers objects with
		/// the client. The fan, cool/heat and thermostat objects are only registered. The three
		/// scene memories also get handlers, which redraw the matching control. Each call attaches
		/// the handlers again, so pair each call with one OnDestroyView.
		/// </summary>
		public void Subscribe()
		{
			if (_heatingPump != null)
			{
				OnUpdateHPSettings(null, new UpdateEventArgs());
				_heatingPump.Update += OnUpdateHPSettings;

				// The returned task is not awaited, so registration finishes in the background.
				// The handlers hop to the UI thread themselves, because Update may be raised on
				// another thread.
				_client?.RegisterAndSubscribeToObjectAsync(_heatingPump, false);
			}

			if (_heatingPump?.HeatingPumpFan != null)
			{
				_client?.RegisterAndSubscribeToObjectAsync(_heatingPump.HeatingPumpFan, false);
			}

			if (_heatingPump?.HeatingPumpCoolHeat != null)
			{
				_client?.RegisterAndSubscribeToObjectAsync(_heatingPump.HeatingPumpCoolHeat, false);
			}

			if (_heatingPump?.HeatingPumpThermostat != null)
			{
				_client?.RegisterAndSubscribeToObjectAsync(_heatingPump.HeatingPumpThermostat, false);
			}

			if (_heatingPump?.HpFanScMemory != null)
			{
				_heatingPump.HpFanScMemory.Update += OnUpdateHPFan;

				_client?.RegisterAndSubscribeToObjectAsync(_heatingPump.HpFanScMemory, false);
			}

			if (_heatingPump?.HpTempScMemory != null)
			{
				_heatingPump.HpTempScMemory.Update += OnUpdateHPThermostat;

				_client?.RegisterAndSubscribeToObjectAsync(_heatingPump.HpTempScMemory, false);
			}

			if (_heatingPump?.HpCoolHeatScMemory != null)
			{
				_heatingPump.HpCoolHeatScMemory.Update += OnUpdateHPCoolHeat;

				_client?.RegisterAndSubscribeToObjectAsync(_heatingPump.HpCoolHeatScMemory, false);
			}
		}

		/// <summary>
		/// Removes the four Update handlers that Subscribe attached; nothing is unregistered from
		/// the client here.
		/// </summary>
		public void OnDestroyView()
        {
            if (_heatingPump != null)
            {
                _heatingPump.Update -= OnUpdateHPSettings;
            }

            if (_heatingPump?.HpFanScMemory != null)
            {
                _heatingPump.HpFanScMemory.Update -= OnUpdateHPFan;
            }

            if (_heatingPump?.HpCoolHeatScMemory != null)
            {
                _heatingPump.HpCoolHeatScMemory.Update -= OnUpdateHPCoolHeat;
            }

            if (_heatingPump?.HpTempScMemory != null)
            {
                _heatingPump.HpTempScMemory.Update -= OnUpdateHPThermostat;
            }
        }

        [Bind(Resource.Id.low_button)]
        public void OnLowButtonClick(object sender, EventArgs e)
        {
            _selectedFanType = HeatingPumpFanType.Low;
            SelectFanButton(LowButton);
        }

        [Bind(Resource.Id.auto_button)]
        public void OnAutoButtonClick(object sender, EventArgs e)
        {
            _selectedFanType = HeatingPumpFanType.Auto;
            SelectFanButton(AutoButton);
        }

        [Bind(Resource.Id.high_button)]
        public void OnHighButtonClick(object sender, EventArgs e)
        {
            _selectedFanType = HeatingPumpFanType.High;
            SelectFanButton(HighButton);
        }

        /// <summary>
        /// Calls Unselect(false) on all three buttons, then Unselect(true) on the chosen one, so
        /// exactly one button ends up with the true state.
        /// </summary>
        private void SelectFanButton(VerticalButtonView selectedButton)
        {
            LowButton.Unselect(false);
            AutoButton.Unselect(false);
            HighButton.Unselect(false);
            selectedButton.Unselect(true);
        }

        [Bind(Resource.Id.cooling_container)]
        public void OnCoolingContainerClick(object sender, EventArgs e)
        {
            SelectCoolButton(true);
            _selectedCoolHeatType = HeatingPumpCoolHeatType.Cool;
        }

        [Bind(Resource.Id.heating_container)]
        public void OnHeatingContainerClick(object sender, EventArgs e)
        {
            SelectCoolButton(false);
            _selectedCoolHeatType = HeatingPumpCoolHeatType.Heat;
        }

        /// <summary>
        /// Gives the chosen mode's icon and title the theme colour and turns the other mode white
        /// again.
        /// </summary>
        private void SelectCoolButton(bool isCool)
        {
            if (isCool)
            {
                HeatingImage.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.white)));
                HeatingTitle.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.white)));
                CoolingImage.SetColorFilter(themeColor);
                CoolingTitle.SetTextColor(themeColor);
            }
            else {
                CoolingImage.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.white)));
                CoolingTitle.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.white)));
                HeatingImage.SetColorFilter(themeColor);
                HeatingTitle.SetTextColor(themeColor);
            }
        }

        [Bind(Resource.Id.save_button)]
        public void OnSaveButtonClick(object sender, EventArgs e)
        {
            // Rebuilds the absolute temperature from the slider offset. For example, with a
            // minimum of 16 and progress 5, the temperature sent is 21.
            double temp = (double)TemperatureSlider.Progress + _heatingPump.HeatingPumpThermostat.MinTemperature;
            int fan = HeatingPump.GetRawValueFromHeatingPumpFanType(_selectedFanType);
            int coolHeat = HeatingPump.GetRawValueFromHeatingPumpCoolHeatType(_selectedCoolHeatType);

            _heatingPump?.SetHpTempScActionAsync(_heatingPumpType, temp);
            _heatingPump?.SetHpFanScActionAsync(_heatingPumpType, fan);
            _heatingPump?.SetHpCoolHeatScActionAsync(_heatingPumpType, coolHeat);

            // The toast appears as soon as the three unawaited writes start, not after they
            // complete.
            Utils.ShowToast(_context, Resource.String.heating_pump_settings_saved);
        }

        /// <summary>
        /// Reads ImmediateStatus on the calling thread, then on the UI thread maps Comfort or
        /// Saving to a header and scene. Any other status unselects both headers and leaves
        /// _heatingPumpType unchanged, so UpdateInfo still shows the scene chosen before, or the
        /// enum default.
        /// </summary>
        private void OnUpdateHPSettings(object sender, UpdateEventArgs e)
        {
            var hpScene = _heatingPump.ImmediateStatus;
            _context.RunOnUiThread(() =>
            {
                if (hpScene == HeatingPumpSceneType.Comfort)
                {
                    SelectHeaderContainer(false);
                    _heatingPumpType = HeatingPumpSettingsSceneType.Comfort;

                }
                else if (hpScene == HeatingPumpSceneType.Saving)
                {
                    SelectHeaderContainer(true);
                    _heatingPumpType = HeatingPumpSettingsSceneType.Saving;
                }
                else {
                    UnselectHeaderContainer();
                }

                UpdateInfo();
            });
        }

        /// <summary>
        /// Looks up the stored fan value for the current scene and replays the matching button
        /// handler. The index is computed before the UI-thread hop, so it reflects the scene at
        /// call time. Missing Values, an index past the end, or a fan type other than Auto, Low or
        /// High leaves the buttons unchanged.
        /// </summary>
        private void OnUpdateHPFan(object sender, UpdateEventArgs e)
        {
            var position = HeatingPump.GetRawValueFromHeatingPumpSettingsSceneType(_heatingPumpType);
            _context.RunOnUiThread(() =>
             {
                 if (_heatingPump?.HpFanScMemory?.Values != null && position < _heatingPump.HpFanScMemory.Values.Count())
                 {
                     switch(HeatingPumpFan.GetHeatingPumpFanTypeFromRawValue(Convert.ToInt32(_heatingPump.HpFanScMemory.Values[position])))
                     {
                         case HeatingPumpFanType.Auto:
                             OnAutoButtonClick(null, new EventArgs());
                             break;
                         case HeatingPumpFanType.Low:
                             OnLowButtonClick(null, new EventArgs());
                             break;
                         case HeatingPumpFanType.High:
                             OnHighButtonClick(null, new EventArgs());
                             break;
                     }
                 }
             });
        }

        /// <summary>
        /// Works like OnUpdateHPFan for the cool/heat memory. Only Cool and Heat change the
        /// selection; other types or a missing entry leave the mode display as it was.
        /// </summary>
        private void OnUpdateHPCoolHeat(object sender, UpdateEventArgs e)
        {
            var position = HeatingPump.GetRawValueFromHeatingPumpSettingsSceneType(_heatingPumpType);
            _context.RunOnUiThread(() =>
            {
                if (_heatingPump?.HpCoolHeatScMemory?.Values != null && position < _heatingPump.HpCoolHeatScMemory.Values.Count())
                {
                    switch (HeatingPumpCoolHeat.GetHeatingPumpCoolHeatTypeFromRawValue(Convert.ToInt32(_heatingPump.HpCoolHeatScMemory.Values[position])))
                    {
                        case HeatingPumpCoolHeatType.Cool:
                            OnCoolingContainerClick(null, new EventArgs());
                            break;
                        case HeatingPumpCoolHeatType.Heat:
                            OnHeatingContainerClick(null, new EventArgs());
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Updates the slider range and the label from the thermostat limits, then sets the
        /// position from the scene's stored temperature when one exists.
        /// </summary>
        private void OnUpdateHPThermostat(object sender, UpdateEventArgs e)
        {
            var thermostat = _heatingPump.HeatingPumpThermostat;
            _context.RunOnUiThread(() =>
            {
                _minimumValue = thermostat.MinTemperature;
                // The range is the span between the limits. For example, a minimum of 16 and a
                // maximum of 30 give Max 14, so every integer step is one degree.
                TemperatureSlider.Max = (int)Math.Round(thermostat.MaxTemperature - thermostat.MinTemperature);

                var position = HeatingPump.GetRawValueFromHeatingPumpSettingsSceneType(_heatingPumpType);
                if (_heatingPump?.HpTempScMemory?.Values != null && position < _heatingPump.HpTempScMemory.Values.Count())
                {
                   // The stored value is rounded, then the minimum is subtracted and the result
                   // truncated. For example, a stored 21.4 with a minimum of 16.5 gives 21 - 16.5
                   // = 4.5, so progress is 4. SeekBar clamps values outside 0..Max.
                   TemperatureSlider.Progress = (int)(Math.Round(Convert.ToDouble(_heatingPump.HpTempScMemory.Values[position])) - _heatingPump.HeatingPumpThermostat.MinTemperature);
                }

                // Refreshes the label after _minimumValue has changed, even when the progress is
                // unchanged.
                OnProgressChanged(null, new SeekBar.ProgressChangedEventArgs(TemperatureSlider, TemperatureSlider.Progress, false));
            });
        }

        /// <summary>
        /// The "0." format prints the absolute temperature with no decimals. For example, progress
        /// 5 plus a minimum of 16 shows "21°".
        /// </summary>
        public void OnProgressChanged(object sender, SeekBar.ProgressChangedEventArgs args)
        {
            Temperature.Text = $"{TemperatureSlider.Progress + _minimumValue:0.}°";
        }

        public void OnProgressEnded(object sender, SeekBar.StopTrackingTouchEventArgs args)
        {
        }
    }
}
