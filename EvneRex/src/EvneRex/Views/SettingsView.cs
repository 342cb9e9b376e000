/*
 * Presents a settings panel inflated from a layout, loads the current values into its switches,
 * sliders and spinner, and writes them back when Save is tapped. Construction inflates and binds
 * the views, and hides every intercom control when no SIP device exists. SetParams must then be
 * called with a theme helper, because it fills every control, disables Save and applies the colors
 * that later steps read from that helper. User changes go through handlers that enable Save and
 * record per-setting changed flags, while programmatic updates detach those handlers first. On
 * save, application preferences are written directly, and a logging or adaptive-heating change is
 * sent through the activity as a project update.
 */
using System;
using System.Threading.Tasks;
using static Veltelio.ProjectData;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Color = Android.Graphics.Color;
using Debug = System.Diagnostics.Debug;
using Intent = Android.Content.Intent;
using RelativeLayout = Android.Widget.RelativeLayout;

namespace EvneRex.Views
{
    /// <summary>
    /// Exposed to Java under the registered name. The class also acts as the listener for the
    /// logging-disable confirmation dialog through OnClick.
    /// </summary>
    [Register("com.veltelio.SettingsView")]
    public class SettingsView : RelativeLayout, IDialogInterfaceOnClickListener
    {
        /// <summary>
        /// Set only by SetParams and null before then. SetTheme, SetSaveButtonEnabled and
        /// CreateSpannableString all read it, so SetParams has to run before the view is shown or
        /// touched.
        /// </summary>
        ThemeHelper                 _themeHelper;
        ProfilePreferences          _prefs;
        /// <summary>
        /// Holds the value loaded from the project preferences in SetParams. The matching Changed
        /// flag is true while the switch differs from that loaded value. OnSaveClick sends a
        /// project update when either the logging flag or the adaptive-heating flag is set.
        /// </summary>
        bool                        _loggingEnabled;
        bool                        _loggingEnabledChanged;
        bool                        _adaptiveHeatingEnabled;
        bool                        _adaptiveHeatingEnabledChanged;
        /// <summary>
        /// Fixed at construction from the SIP device check. It guards every intercom control and
        /// every use of _audioManager.
        /// </summary>
        bool                        _intercomEnabled;
        /// <summary>
        /// SwitchClicked compares the email, SMS and push switches against these fields to set the
        /// matching Changed flags. The rows holding those switches are hidden by
        /// CheckIfUserIsOwner.
        /// </summary>
        bool                        _emailNotificationEnabled;
        bool                        _emailNotificationEnabledChanged;
        bool                        _smsNotificationEnabled;
        bool                        _smsNotificationEnabledChanged;
        bool                        _pushNotificationEnabled;
        bool                        _pushNotificationEnabledChanged;

        /// <summary>
        /// Obtained only when intercom is enabled. It reads and sets the system stream volume
        /// behind SystemVolumeSlider.
        /// </summary>
        AudioManager                _audioManager;

        #region ViewBinding
        /// <summary>
        /// Each bound property names the resource id of its view. InitializeBindings runs right
        /// after inflation, so these are set before any other code uses them.
        /// </summary>
        [Bind(Resource.Id.exit_settings_button)]        public ImageView        ExitButton                  { get; private set; }
        [Bind(Resource.Id.jvc_settings_logo)]           public ImageView        Logo                        { get; private set; }
        [Bind(Resource.Id.settings_jvc_container)]      public View             Container                   { get; private set; }
        [Bind(Resource.Id.settings_text)]               public TextView         SettingsText                { get; private set; }
        
        [Bind(Resource.Id.data_storage_caption_subview)]public LinearLayout     DataStorageCaptionLayout    { get; private set; }
        [Bind(Resource.Id.data_storage_caption_divider_bar)] 
                                                        public View             DataStorageCaptionDividerView { get; private set; }
        [Bind(Resource.Id.data_storage_caption_text)]   public TextView         DataStorageCaptionText      { get; private set; }
        [Bind(Resource.Id.wall_panel_caption_text)]     public TextView         WallPanelCaptionText        { get; private set; }
        [Bind(Resource.Id.wall_panel_caption_divider_bar)] 
                                                        public View             WallPanelCaptionDividerView { get; private set; }
        
        [Bind(Resource.Id.energy_consumption_switch)]   public Android.Widget.Switch EnergyConsumptionSwitch { get; private set; }
        [Bind(Resource.Id.energy_consumption_text)]     public TextView         EnergyConsumptionText       { get; private set; }
        [Bind(Resource.Id.energy_consumption_details_text)]  
                                                        public TextView         EnergyConsumptionDetailsText { get; private set; }
        [Bind(Resource.Id.energy_consumption_subview)]  public RelativeLayout   EnergyConsumptionLayout     { get; private set; }
        
        [Bind(Resource.Id.adaptive_heating_subview)]    public RelativeLayout   AdaptiveHeatingLayout       { get; private set; }
        [Bind(Resource.Id.adaptive_heating_switch)]     public Android.Widget.Switch   AdaptiveHeatingSwitch { get; private set; }
        [Bind(Resource.Id.adaptive_heating_text)]       public TextView         AdaptiveHeatingText         { get; private set; }
        [Bind(Resource.Id.adaptive_heating_details_text)]  
                                                        public TextView         AdaptiveHeatingDetailsText  { get; private set; }

        [Bind(Resource.Id.back_to_home_text)]           public TextView         BackToHomeText              { get; private set; }
        [Bind(Resource.Id.back_to_home_details_text)]   public TextView         BackToHomeDetailsText       { get; private set; }
        [Bind(Resource.Id.back_to_home_switch)]         public Android.Widget.Switch   BackToHomeSwitch     { get; private set; }
        
        [Bind(Resource.Id.background_text)]             public TextView         BackgroundText              { get; private set; }
        [Bind(Resource.Id.background_switch)]           public Android.Widget.Switch   BackgroundSwitch     { get; private set; }
        [Bind(Resource.Id.background_details_text)]     public TextView         BackgroundDetailsText       { get; private set; }
        [Bind(Resource.Id.kiosk_text)]                  public TextView         KioskText                   { get; private set; }
        [Bind(Resource.Id.kiosk_switch)]                public Android.Widget.Switch   KioskSwitch          { get; private set; }
        [Bind(Resource.Id.kiosk_details_text)]          public TextView         KioskDetailsText            { get; private set; }

        [Bind(Resource.Id.intercom_caption_subview)]    public LinearLayout     IntercomCaptionLayout       { get; private set; }
        [Bind(Resource.Id.intercom_caption_text)]       public TextView         IntercomCaptionText         { get; private set; }
        [Bind(Resource.Id.call_volume_slider_container)]public RelativeLayout   CallVolumeSliderContainer   { get; private set; }
        [Bind(Resource.Id.call_volume_slider_title)]    public TextView         CallVolumeSliderTitle       { get; private set; }
        [Bind(Resource.Id.call_volume_slider_percentage)] public TextView       CallVolumeSliderPercentage  { get; private set; }
        [Bind(Resource.Id.call_volume_slider)]          public SeekBar          CallVolumeSlider            { get; private set; }
        [Bind(Resource.Id.system_volume_slider_container)]public RelativeLayout SystemVolumeSliderContainer { get; private set; }
        [Bind(Resource.Id.system_volume_slider_title)]  public TextView         SystemVolumeSliderTitle     { get; private set; }
        [Bind(Resource.Id.system_volume_slider_percentage)] public TextView     SystemVolumeSliderPercentage { get; private set; }
        [Bind(Resource.Id.system_volume_slider)]        public SeekBar          SystemVolumeSlider            { get; private set; }
        [Bind(Resource.Id.dnd_switch_container)]        public RelativeLayout   DndSwitchContainer          { get; private set; }
        [Bind(Resource.Id.dnd_switch)]                  public Android.Widget.Switch    DndSwitch           { get; private set; }
        [Bind(Resource.Id.dnd_text)]                    public TextView         DndText                     { get; private set; }
        [Bind(Resource.Id.dnd_details_text)]            public TextView         DndDetailsText              { get; private set; }
        [Bind(Resource.Id.call_sound_subview)]          public RelativeLayout   CallSoundContainer          { get; private set; }
        [Bind(Resource.Id.call_sound_spinner)]          public Spinner          CallSoundSpinner            { get; private set; }
        [Bind(Resource.Id.call_sound_text)]             public TextView         CallSoundText               { get; private set; }
        [Bind(Resource.Id.call_sound_looping_details_text)] public TextView     CallSoundLoopingDetailsText { get; private set; }
        [Bind(Resource.Id.call_sound_looping_subview)]  public RelativeLayout   CallSoundLoopingContainer   { get; private set; }
        [Bind(Resource.Id.call_sound_looping_switch)]   public Android.Widget.Switch   CallSoundLoopingSwitch { get; private set; }
        [Bind(Resource.Id.call_sound_looping_text)]     public TextView         CallSoundLoopingText        { get; private set; }
        [Bind(Resource.Id.call_sound_details_text)]     public TextView         CallSoundDetailsText        { get; private set; }
        
        [Bind(Resource.Id.save_settings_button)]        public ImageView        SaveButton                  { get; private set; }

        [Bind(Resource.Id.notifications_caption_subview)]public LinearLayout    NotificationsCaptionLayout  { get; private set; }
        [Bind(Resource.Id.notifications_caption_text)]  public TextView         NotificationsCaptionText    { get; private set; }
        [Bind(Resource.Id.notifications_details_text)]  public TextView         NotificationsDetailsText    { get; private set; }
        [Bind(Resource.Id.email_notification_switch_container)]           
                                                        public RelativeLayout   EmailNotificationSwitchContainer { get; private set; }
        [Bind(Resource.Id.email_notification_switch)]   public Android.Widget.Switch EmailNotificationSwitch{ get; private set; }
        [Bind(Resource.Id.email_notification_text)]    public TextView         EmailNotificationText       { get; private set; }
        [Bind(Resource.Id.sms_notification_switch_container)]           
                                                        public RelativeLayout   SmsNotificationSwitchContainer { get; private set; }
        [Bind(Resource.Id.sms_notification_switch)]     public Android.Widget.Switch SmsNotificationSwitch { get; private set; }
        [Bind(Resource.Id.sms_notification_text)]       public TextView         SmsNotificationText         { get; private set; }
        [Bind(Resource.Id.push_notification_switch_container)]           
                                                        public RelativeLayout   PushNotificationSwitchContainer { get; private set; }
        [Bind(Resource.Id.push_notification_switch)]    public Android.Widget.Switch PushNotificationSwitch { get; private set; }
        [Bind(Resource.Id.push_notification_text)]      public TextView         PushNotificationText        { get; private set; }
        #endregion

        /// <summary>
        /// Taken from the constructor's context with an `as` cast, so it is null when that context
        /// is not an AutomationActivity. Exit, save, the owner check and the dialogs all go through
        /// it.
        /// </summary>
        public AutomationActivity Activity { get; private set; }

        /// <summary>
        /// All three constructors funnel into Initialize, so the view is set up the same way
        /// whether it is created in code or inflated from a layout.
        /// </summary>
        public SettingsView(Context context)
          : base(context)
        {
            Initialize(context);
        }

        public SettingsView(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
            Initialize(context);
        }

        public SettingsView(Context context, IAttributeSet attrs, int defStyle)
          : base(context, attrs, defStyle)
        {
            Initialize(context);
        }
        
        void Initialize(Context context)
        {
            // Bindings can only be resolved after the layout has been inflated into this view, so
            // these two calls must stay in this order.
            Inflate(context, Resource.Layout.AutomationSettingsView, this);
            this.InitializeBindings();

            Activity = context as AutomationActivity;

            _prefs = new ProfilePreferences();

            // Exit only delegates to the activity's back handling. Unsaved changes are not
            // written.
            ExitButton.Click += (sender, args) =>
            {
                Activity.OnBackPressed();
            };

            // Title text gets the config's Title size and every row label gets its Body size, all
            // in sp.
            ScreenSizingConfig config = ScreenHelper.PopulateScreenSizingConfig(context);
            SettingsText.SetTextSize(ComplexUnitType.Sp, config.Title);
            BackToHomeText.SetTextSize(ComplexUnitType.Sp, config.Body);
            BackgroundText.SetTextSize(ComplexUnitType.Sp, config.Body);
            KioskText.SetTextSize(ComplexUnitType.Sp, config.Body);
            EnergyConsumptionText.SetTextSize(ComplexUnitType.Sp, config.Body);
            AdaptiveHeatingText.SetTextSize(ComplexUnitType.Sp, config.Body);
            DataStorageCaptionText.SetTextSize(ComplexUnitType.Sp, config.Body);
            WallPanelCaptionText.SetTextSize(ComplexUnitType.Sp, config.Body);

            // The SIP device check decides once whether the intercom section exists at all.
            _intercomEnabled = _prefs.IsSipDeviceExists();
            if (_intercomEnabled)
            {
                IntercomCaptionText.SetTextSize(ComplexUnitType.Sp, config.Body);
                DndText.SetTextSize(ComplexUnitType.Sp, config.Body);
                SystemVolumeSliderTitle.SetTextSize(ComplexUnitType.Sp, config.Body);
                SystemVolumeSliderPercentage.SetTextSize(ComplexUnitType.Sp, config.Body);
                CallVolumeSliderTitle.SetTextSize(ComplexUnitType.Sp, config.Body);
                CallVolumeSliderPercentage.SetTextSize(ComplexUnitType.Sp, config.Body);
                CallSoundText.SetTextSize(ComplexUnitType.Sp, config.Body);
                CallSoundLoopingText.SetTextSize(ComplexUnitType.Sp, config.Body);

                // The audio manager is fetched only here, and every later use sits behind the same
                // _intercomEnabled check.
                _audioManager = (AudioManager)Context.GetSystemService(Context.AudioService);
            }
            else
            {
                // The chained assignment hides the intercom caption and all five intercom rows in
                // one statement.
                IntercomCaptionLayout.Visibility = DndSwitchContainer.Visibility =
                    SystemVolumeSliderContainer.Visibility = CallVolumeSliderContainer.Visibility =
                    CallSoundContainer.Visibility = CallSoundLoopingContainer.Visibility = ViewStates.Gone;
            }
        }
        
        /// <summary>
        /// Loads every control from stored state, then disables Save and re-applies spans and
        /// theme. OnSaveClick calls it again after a plain save, so the controls show the stored
        /// values and Save greys out again.
        /// </summary>
        public void SetParams(ThemeHelper ThemeHelper)
        {
            _themeHelper = ThemeHelper;

            // Only these two flags are reset here. The email, SMS and push Changed flags keep
            // whatever value they had.
            _loggingEnabledChanged = _adaptiveHeatingEnabledChanged = false;

            // The owner check runs in the background. Its visibility changes arrive later on the
            // UI thread, after this method has returned.
            Task.Run(() => CheckIfUserIsOwner());

            // When there is no project or it has no preferences, both project-level switches show
            // as off.
            if (Global.Project?.Preferences == null)
            {
                _loggingEnabled = false;
                _adaptiveHeatingEnabled = false;
            }
            else
            {
                _loggingEnabled = Global.Project.Preferences.LoggingEnabled;
                _adaptiveHeatingEnabled = Global.Project.Preferences.AdaptiveHeatingEnabled;
            }

            SetSwitchCheckedValue(BackToHomeSwitch, ApplicationPreferences.GetBackToHome());
            SetSwitchCheckedValue(KioskSwitch, ApplicationPreferences.GetKioskMode());
            // The background switch shows as on whenever a background image is stored.
            SetSwitchCheckedValue(BackgroundSwitch, ApplicationPreferences.GetBackgroundImage() != null);
            SetSwitchCheckedValue(EnergyConsumptionSwitch, _loggingEnabled);
            SetSwitchCheckedValue(AdaptiveHeatingSwitch, _adaptiveHeatingEnabled);

            if (_intercomEnabled)
            {
                SetSwitchCheckedValue(DndSwitch, ApplicationPreferences.DoNotDisturb);

                // Detaching before setting Max and Progress keeps the initial load from firing the
                // handler and enabling Save.
                CallVolumeSlider.ProgressChanged -= OnCallVolumeSliderProgressChanged;
                CallVolumeSlider.Max = 100;
                // Call volume is stored as a fraction and shown as 0–100. For example, 0.75
                // becomes 75, and 0.755 also becomes 75 because the cast truncates.
                CallVolumeSlider.Progress = (int)(ApplicationPreferences.CallVolume * 100);
                CallVolumeSlider.ProgressChanged += OnCallVolumeSliderProgressChanged;
                SetSliderPercentageText(CallVolumeSliderPercentage, CallVolumeSlider);

                SystemVolumeSlider.ProgressChanged -= OnSystemVolumeSliderProgressChanged;
                // This slider uses the device's own stream range, so its Progress is a raw volume
                // step, not a percentage. SetSliderPercentageText converts it for display.
                SystemVolumeSlider.Max = _audioManager.GetStreamMaxVolume(Stream.System);
                SystemVolumeSlider.Progress = _audioManager.GetStreamVolume(Stream.System);
                SystemVolumeSlider.ProgressChanged += OnSystemVolumeSliderProgressChanged;
                SetSliderPercentageText(SystemVolumeSliderPercentage, SystemVolumeSlider);

                CallSoundSpinner.ItemSelected -= OnCallSoundSelected;
                // The spinner shows CallSoundNames, but save maps the selected position into
                // CallSoundValues, so both lists must be in the same order.
                PopulateSpinner(CallSoundSpinner, MediaHelper.CallSoundNames, CallSoundPosition);
                CallSoundSpinner.ItemSelected += OnCallSoundSelected;

                SetSwitchCheckedValue(CallSoundLoopingSwitch, ApplicationPreferences.CallSoundLooping);
            }

            // Save starts disabled after a load, so only a later user change can enable it.
            SetSaveButtonEnabled(false);

            PopulateSettingsSpans();
            SetTheme();
        }

        /// <summary>
        /// Colors come from the theme helper. Intercom rows are colored only when they exist, and
        /// the notification labels are colored even though CheckIfUserIsOwner hides them.
        /// </summary>
        void SetTheme()
        {
            Color logoImageFilter = new Color(_themeHelper.GetDefaultLogoImageFilterColor());
            Color mainTextColor = new Color(_themeHelper.GetTextColor());
            Color secondaryTextColor = new Color(_themeHelper.GetTextSecondaryColor());
            Color modalBackgroundColor = new Color(_themeHelper.GetModalBackgroundColor());

            DataStorageCaptionDividerView.SetBackgroundColor(mainTextColor);
            WallPanelCaptionDividerView.SetBackgroundColor(mainTextColor);
            BackToHomeText.SetTextColor(mainTextColor);
            KioskText.SetTextColor(mainTextColor);
            BackgroundText.SetTextColor(mainTextColor);
            SettingsText.SetTextColor(mainTextColor);
            EnergyConsumptionText.SetTextColor(mainTextColor);
            AdaptiveHeatingText.SetTextColor(mainTextColor);
            ExitButton.SetColorFilter(mainTextColor);
            Logo.SetColorFilter(mainTextColor);
            Container.SetBackgroundColor(modalBackgroundColor);
            BackToHomeDetailsText.SetTextColor(secondaryTextColor);
            EnergyConsumptionDetailsText.SetTextColor(secondaryTextColor);
            AdaptiveHeatingDetailsText.SetTextColor(secondaryTextColor);
            BackgroundDetailsText.SetTextColor(secondaryTextColor);
            KioskDetailsText.SetTextColor(secondaryTextColor);

            if (_intercomEnabled)
            {
                DndText.SetTextColor(mainTextColor);
                DndDetailsText.SetTextColor(secondaryTextColor);

                Drawable callVolumeSliderHandle = ContextCompat.GetDrawable(Context, Resource.Drawable.Thumb);
                // SrcIn keeps the thumb drawable's shape but replaces its color with the theme's
                // main color. Each slider loads and tints its own thumb.
                callVolumeSliderHandle.SetColorFilter(new PorterDuffColorFilter(_themeHelper.MainColor, PorterDuff.Mode.SrcIn));
                CallVolumeSlider.SetThumb(callVolumeSliderHandle);

                CallVolumeSliderTitle.SetTextColor(mainTextColor);
                CallVolumeSliderPercentage.SetTextColor(mainTextColor);

                Drawable systemVolumeSliderHandle = ContextCompat.GetDrawable(Context, Resource.Drawable.Thumb);
                systemVolumeSliderHandle.SetColorFilter(new PorterDuffColorFilter(_themeHelper.MainColor, PorterDuff.Mode.SrcIn));
                SystemVolumeSlider.SetThumb(systemVolumeSliderHandle);

                SystemVolumeSliderTitle.SetTextColor(mainTextColor);
                SystemVolumeSliderPercentage.SetTextColor(mainTextColor);

                CallSoundText.SetTextColor(mainTextColor);
                CallSoundLoopingText.SetTextColor(mainTextColor);
                CallSoundDetailsText.SetTextColor(secondaryTextColor);
                CallSoundLoopingDetailsText.SetTextColor(secondaryTextColor);
            }

            NotificationsDetailsText.SetTextColor(secondaryTextColor);
            EmailNotificationText.SetTextColor(mainTextColor);
            SmsNotificationText.SetTextColor(mainTextColor);
            PushNotificationText.SetTextColor(mainTextColor);
        }
        
        /// <summary>
        /// The energy-consumption detail text gets an embedded clickable link. LinkMovementMethod
        /// is what lets taps on the TextView reach the clickable span.
        /// </summary>
        void PopulateSettingsSpans()
        {
            // The marker tokens are removed, and the text between them becomes the link. Its click
            // calls Activity.LinkClick, and the ?. skips the call when there is no activity.
            SpannableString privacySpans = CreateSpannableString(Context.GetString(Resource.String.privacy_and_data_subtext),
                                                                 "%privacystart%", "%privacyend%",
                                                                 () => { Activity?.LinkClick("company.example/personvernpolicy/"); });

            EnergyConsumptionDetailsText.TextFormatted = privacySpans;
            EnergyConsumptionDetailsText.MovementMethod = new LinkMovementMethod();
            
            AdaptiveHeatingDetailsText.Text = Context.GetString(Resource.String.adaptive_heating_sub_text);
        }
        
        /// <summary>
        /// Expects each marker once, with the start marker before the end marker. For example,
        /// "Read %privacystart%here%privacyend% now" gives textStart 5 and end-marker index 23.
        /// Then 23 − 14 = 9, so on "Read here now" the span 5..9 covers "here".
        /// </summary>
        SpannableString CreateSpannableString(string text, string startText, string endText, Action clickAction)
        {
            int textStart = text.IndexOf(startText);
            // The start marker's length is subtracted because removing that marker shifts
            // everything after it left by that many characters.
            int textEnd = text.IndexOf(endText) - startText.Length;

            text = text.Replace(startText, string.Empty)
                       .Replace(endText, string.Empty);

            var spans = new SpannableString(text);

            // Underline, main-color text and the click handler all cover the same range.
            spans.SetSpan(new UnderlineSpan(), textStart, textEnd, 0);
            spans.SetSpan(new ForegroundColorSpan(_themeHelper.MainColor), textStart, textEnd, Android.Text.SpanTypes.ExclusiveExclusive);

            var newSpan = new SmartHouseClickableSpan();
            newSpan.Click += (v) =>
            {
                clickAction.Invoke();
            };
            spans.SetSpan(newSpan, textStart, textEnd, Android.Text.SpanTypes.ExclusiveExclusive);

            return spans;
        }

        /// <summary>
        /// Detach, set, then re-attach, so a programmatic change never enables Save, requests a
        /// permission or opens the logging dialog. Removing before adding also keeps exactly one
        /// handler attached, however often this runs.
        /// </summary>
        public void SetSwitchCheckedValue(Android.Widget.Switch sender, bool value)
        {
            sender.CheckedChange -= SwitchClicked;
            sender.Checked = value;
            sender.CheckedChange += SwitchClicked;
        }
        
        /// <summary>
        /// Handles CheckedChange for every switch. Each user toggle enables Save, including one
        /// that the logging dialog later reverts.
        /// </summary>
        public void SwitchClicked(object sender, EventArgs e)
        {
            SwitchClicked(sender, (sender as Android.Widget.Switch).Checked);
            SetSaveButtonEnabled(true);
        }

        /// <summary>
        /// Dispatches on the identity of the switch that changed. Switches not listed here, such as
        /// back-to-home, kiosk, DND and looping, need no extra work because save reads their
        /// Checked state directly.
        /// </summary>
        public void SwitchClicked(object sender, bool on)
        {
            // Turning the background on only asks for the storage permission. Picking the image
            // waits until save, and nothing is asked when the permission is already granted or the
            // switch is turned off.
            if (sender.Equals(BackgroundSwitch)) // Asking for permission to read storage for Background Image
            {
                if (ContextCompat.CheckSelfPermission(Context, Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(Activity, new string[] { Android.Manifest.Permission.ReadExternalStorage }, PERMISSIONS_REQUEST_EXTERNAL_STORAGE);
                }
            }
            else if (sender.Equals(EnergyConsumptionSwitch))
            {
                // Compared with the loaded value, so toggling back clears the flag. With logging
                // loaded as true, switching off sets the flag, and switching on again clears it.
                _loggingEnabledChanged = _loggingEnabled != on;
                // Switching logging off asks for confirmation. This view handles both dialog
                // buttons in OnClick.
                if (!on)
                {
                    Utils.ShowAlert(Activity, Context.GetString(Resource.String.logging_disable_confirm_header), Context.GetString(Resource.String.logging_disable_confirm_subtext),
                                    Context.GetString(Resource.String.general_yes), this, Context.GetString(Resource.String.general_no), this, false);
                }
            }
            else if (sender.Equals(AdaptiveHeatingSwitch))
            {
                _adaptiveHeatingEnabledChanged = _adaptiveHeatingEnabled != on;
            }
            else if (sender.Equals(EmailNotificationSwitch))
            {
                _emailNotificationEnabledChanged = _emailNotificationEnabled != on;
            }
            else if (sender.Equals(SmsNotificationSwitch))
            {
                _smsNotificationEnabledChanged = _smsNotificationEnabled != on;
            }
            else if (sender.Equals(PushNotificationSwitch))
            {
                _pushNotificationEnabledChanged = _pushNotificationEnabled != on;
            }
        }

        void OnCallSoundSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Comparing with the stored position keeps a selection event that reports the already
            // stored sound from enabling Save.
            if (e.Position != CallSoundPosition)
            {
                SetSaveButtonEnabled(true);
            }
        }

        /// <summary>
        /// Index of the stored call sound in CallSoundValues. A stored value that is not in the
        /// list (IndexOf returns -1) falls back to the first entry.
        /// </summary>
        int CallSoundPosition
        {
            get
            {
                int position = Array.IndexOf(MediaHelper.CallSoundValues, ApplicationPreferences.CallSound);
                if (position == -1)
                {
                    position = 0;
                }
                return position;
            }
        }

        /// <summary>
        /// Builds a new adapter on each call, so repeated SetParams calls replace the list instead
        /// of appending to it. It then selects the given position.
        /// </summary>
        void PopulateSpinner(Spinner spinner, System.Collections.IList list, int selectedPosition)
        {
            var adapter = new ArrayAdapter(Context, Android.Resource.Layout.SimpleSpinnerItem, list);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinner.Adapter = adapter;
            spinner.SetSelection(selectedPosition);
        }

        /// <summary>
        /// Acts only when the state actually changes. Save is tinted with the main color when
        /// enabled and with the grey when disabled.
        /// </summary>
        void SetSaveButtonEnabled(bool enabled)
        {
            if (SaveButton.Enabled != enabled)
            {
                SaveButton.SetColorFilter(enabled ? _themeHelper.MainColor : _themeHelper.VeltelioCoolHeatGrey2);
                SaveButton.Enabled = enabled;
            }
        }
        
        async Task CheckIfUserIsOwner()
        {
            // ConfigureAwait(false) lets the continuation run off the UI thread, which is why the
            // view changes are posted through RunOnUiThread.
            await Activity.LoadUserRoles().ConfigureAwait(false);

            Activity?.RunOnUiThread(() =>
            {
                // The data-storage caption, energy-consumption row and adaptive-heating row are
                // visible only to the owner.
                EnergyConsumptionLayout.Visibility = AdaptiveHeatingLayout.Visibility = DataStorageCaptionLayout.Visibility = Activity.UserIsOwner ? ViewStates.Visible : ViewStates.Gone;
                // All notification sections are hidden regardless of the owner result.
                NotificationsCaptionLayout.Visibility = EmailNotificationSwitchContainer.Visibility = SmsNotificationSwitchContainer.Visibility = PushNotificationSwitchContainer.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// Sends both project flags through the activity. On the UI thread it then shows either the
        /// update-failed state or the downloading-changes state of the rehashing view.
        /// </summary>
        async Task UpdateProjectPreferencesAsync(bool isLoggingEnabled, bool isAdaptiveHeatingEnabled)
        {
            bool updateResult = await Activity.UpdateProjectPreferencesAsync(isLoggingEnabled, isAdaptiveHeatingEnabled).ConfigureAwait(false);

            Activity?.RunOnUiThread(() =>
            {
                if (!updateResult)
                {
                    Activity.ShowRehashingView(RehashingViewState.ProjectUpdateFail);
                    return;
                }
                else
                {
                    Activity.ShowRehashingView(RehashingViewState.DownloadingChanges);
                }
            });
        }

        /// <summary>
        /// Picks the feedback first: the rehashing view for a project change, otherwise a progress
        /// message. It then writes each local setting, and finishes with either the project update
        /// or a reload of the controls.
        /// </summary>
        [Bind(Resource.Id.save_settings_button)]
        public async void OnSaveClick(object sender, EventArgs e)
        {
            // Captured before anything is written. It decides both the first feedback shown and
            // the final branch.
            bool projectPreferencesChanged = _loggingEnabledChanged || _adaptiveHeatingEnabledChanged;
            if (projectPreferencesChanged)
            {
                Activity.ShowRehashingView(RehashingViewState.ProjectUpdating);
            }
            else
            {
                Activity.OnProgress(Context.GetString(Resource.String.saving_settings_header_text));
            }

            ApplicationPreferences.SaveBackToHome(BackToHomeSwitch.Checked);
            // Back-to-home starts or stops the zones fragment's return-to-home loop to match the
            // switch. The ?. skips this when there is no fragment.
            if (BackToHomeSwitch.Checked) { Activity.ZonesFragment?.StartReturnToHomeIterate(); }
            else { Activity.ZonesFragment?.StopReturnToHomeIterate(); }

            ApplicationPreferences.SaveKioskMode(KioskSwitch.Checked);

            // Kiosk mode is saved, then the screen is locked or unlocked to match.
            if (!KioskSwitch.Checked)
            {
                ScreenHelper.UnlockScreen();
            }
            else
            {
                ScreenHelper.LockScreen(Context);
            }
            
            // With the background on and the permission granted, an image chooser opens. Without
            // the permission nothing happens here, and turning the background off removes the
            // stored image and clears it from the activity.
            if (BackgroundSwitch.Checked)
            {
                if (ContextCompat.CheckSelfPermission(Context, Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                {
                    Intent getImageIntent = new Intent();
                    getImageIntent.SetType("image/*");
                    getImageIntent.SetAction(Intent.ActionGetContent);
                    // The chosen image comes back to the activity's result callback tagged with
                    // BackgroundImageRequestCode.
                    Activity.StartActivityForResult(Intent.CreateChooser(getImageIntent, Context.GetString(Resource.String.background_image_options_title)), BackgroundImageRequestCode);
                }
            }
            else
            {
                ApplicationPreferences.RemoveBackgroundImage();
                Activity.SetBackgroundImage(null);
            }

            if (_intercomEnabled)
            {
                ApplicationPreferences.DoNotDisturb = DndSwitch.Checked;
                // The float cast before dividing keeps the fraction. For example, 75 becomes 0.75
                // rather than 0.
                ApplicationPreferences.CallVolume = (float)CallVolumeSlider.Progress / 100;
                // SelectedItemPosition indexes CallSoundValues, relying on the same order as the
                // names shown in the spinner.
                ApplicationPreferences.CallSound = MediaHelper.CallSoundValues[CallSoundSpinner.SelectedItemPosition];
                ApplicationPreferences.CallSoundLooping = CallSoundLoopingSwitch.Checked;

                try
                {
                    // Flags 0 asks for none of the optional behaviors, such as showing the volume
                    // UI. Any exception is written to the console, and the rest of the save
                    // continues.
                    _audioManager.SetStreamVolume(Stream.System, SystemVolumeSlider.Progress, 0);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
            
            if (projectPreferencesChanged)
            {
                // Both waiting flags are set before the update starts. The rehashing view then
                // takes over, and this view does not reload its controls.
                Global.HasToWaitForNewProfile = true;
                AppData.Global.IsAwaitingRehash = true;
                await UpdateProjectPreferencesAsync(EnergyConsumptionSwitch.Checked, AdaptiveHeatingSwitch.Checked);
            }
            else
            {
                // For a plain save, the two-second delay keeps the progress message visible.
                // SetParams then reloads the controls on the UI thread, which also greys Save out
                // again.
                await Task.Delay(2000);
                Activity.RunOnUiThread(() =>
                {
                    SetParams(_themeHelper);
                });
                Activity.DismissProgress();
            }
        }

        /// <summary>
        /// Integer division truncates. For example, progress 7 with Max 15 gives 700 / 15 = 46,
        /// shown as "46%".
        /// </summary>
        private static void SetSliderPercentageText(TextView textView, SeekBar seekBar)
        { 
            textView.Text = Convert.ToInt32(seekBar.Progress * 100 / seekBar.Max) + "%";
        }

        /// <summary>
        /// Each slider move updates its percentage label and enables Save.
        /// </summary>
        void OnCallVolumeSliderProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            SetSliderPercentageText(CallVolumeSliderPercentage, CallVolumeSlider);
            SetSaveButtonEnabled(true);
        }

        void OnSystemVolumeSliderProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            SetSliderPercentageText(SystemVolumeSliderPercentage, SystemVolumeSlider);
            SetSaveButtonEnabled(true);
        }

        /// <summary>
        /// Called for both buttons of the logging-disable dialog. Any button other than positive
        /// clears the logging Changed flag and turns the switch back on without firing its handler.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
            if (which != (int)DialogButtonType.Positive)
            {
                _loggingEnabledChanged = false;
                SetSwitchCheckedValue(EnergyConsumptionSwitch, true);
            }
        }

        /// <summary>
        /// Request codes that tell the permission result and the image-chooser result apart when
        /// they return to the activity.
        /// </summary>
        public const int    PERMISSIONS_REQUEST_EXTERNAL_STORAGE = 2002;
        public const int    BackgroundImageRequestCode          = 1001;
    }
}
