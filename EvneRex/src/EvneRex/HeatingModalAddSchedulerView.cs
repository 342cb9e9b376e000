/*
 * Shows a modal form for adding or editing one scheduled rule. It inflates a tablet or phone
 * layout and binds its controls. After SetParams it fills the mode list, seven day switches and a
 * 24-hour time picker, either from an existing Rule or with defaults. On save it reads one time,
 * rounded down to a five-minute step, and writes it into each enabled day's slot, with an empty
 * string for the others. It then maps the chosen mode to a type number for the current management
 * type and passes a SaveRule to the save or edit callback, then calls the exit callback. SetParams
 * has to run before any button click, because the callbacks, adapter and management type are only
 * assigned there.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using static EvneRex.Utils;

namespace EvneRex
{
    [Register("com.veltelio.ModalAddSchedulerView")]
    public class HeatingModalAddSchedulerView : RelativeLayout
    {
        /// <summary>
        /// Starts as the constructor's context and is replaced by the activity in SetParams. Every
        /// string lookup for mode titles, day names and the header goes through it.
        /// </summary>
        Context _context;
        bool _isTablet;

        System.EventHandler _onExitClick;
        System.EventHandler _onDeleteClick;
        System.EventHandler _onSaveClick;
        System.EventHandler _onEditClick;
        /// <summary>
        /// Null means add mode. When it is set, the header becomes the edit title, saving raises
        /// the edit callback, and the trash button also raises the delete callback.
        /// </summary>
        Rule _activeRule;

        ModalAddSchedulerModusesAdapter _adapter;
        /// <summary>
        /// Selects the mode set built in PopulateAdapter, how a stored rule type becomes a list
        /// position, and which converter turns the selection back into a type number on save.
        /// </summary>
        Views.ManagementType ManagementType;
        
        /// <summary>
        /// These three lists run in parallel, so the same index in each describes one mode button.
        /// They must be built together and keep equal length.
        /// </summary>
        List<string> _titles;
        List<int> _icons;
        List<Views.NonTouchableCircleButtonTypes> _types;

        [Bind(Resource.Id.Modal)]
        public ModalView Modal { get; private set; }

        [Bind(Resource.Id.TimePickerView)]
        public TimePicker TimePickerView { get; private set; }

        [Bind(Resource.Id.MondaySwitch)]
        public HeatingDaySwitchView MondaySwitch { get; private set; }

        [Bind(Resource.Id.TuesdaySwitch)]
        public HeatingDaySwitchView TuesdaySwitch { get; private set; }

        [Bind(Resource.Id.WednesdaySwitch)]
        public HeatingDaySwitchView WednesdaySwitch { get; private set; }

        [Bind(Resource.Id.ThursdaySwitch)]
        public HeatingDaySwitchView ThursdaySwitch { get; private set; }

        [Bind(Resource.Id.FridaySwitch)]
        public HeatingDaySwitchView FridaySwitch { get; private set; }

        [Bind(Resource.Id.SaturdaySwitch)]
        public HeatingDaySwitchView SaturdaySwitch { get; private set; }

        [Bind(Resource.Id.SundaySwitch)]
        public HeatingDaySwitchView SundaySwitch { get; private set; }

        [Bind(Resource.Id.TrashButton)]
        public ImageView TrashButton { get; private set; }

        [Bind(Resource.Id.SaveButton)]
        public ImageView SaveButton { get; private set; }

        [Bind(Resource.Id.Container)]
        public Android.Views.View Container { get; private set; }

        [Bind(Resource.Id.ModeText)]
        public TextView ModeText { get; private set; }

        [Bind(Resource.Id.TimeText)]
        public TextView TimeText { get; private set; }

        [Bind(Resource.Id.DaysText)]
        public TextView DaysText { get; private set; }

        [Bind(Resource.Id.modesList)]
        public RecyclerView ModesList { get; private set; }

        public HeatingModalAddSchedulerView(Context context) : base(context)
        {
            Initialize(context);
        }

        public HeatingModalAddSchedulerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HeatingModalAddSchedulerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            _isTablet = ScreenHelper.IsTablet;

            // Both layouts have to contain every id named in the Bind attributes, because the
            // bindings are resolved against whichever layout was inflated here.
            int resourceId = _isTablet ? Resource.Layout.heating_modal_add_scheduler_view : Resource.Layout.heating_modal_add_scheduler_view_mobile;
            Inflate(context, resourceId, this);
            _context = context;

            // This has to come after Inflate, otherwise the bound properties would find no views
            // to attach to.
            Utils.InitializeBindings(this);

            // With the 24-hour setting, the hour read on save is 0–23 and goes straight into the
            // "HH:mm" string.
            TimePickerView.SetIs24HourView(true);

            ModesList.SetLayoutManager(new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false));

            ScreenSizingConfig screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            DaysText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.SubTitle);
            TimeText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.SubTitle);
            ModeText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.SubTitle);
        }

        public void SetParams(EventHandler onExitClick, EventHandler onDeleteClick, EventHandler onSaveClick, EventHandler onEditClick, Activity activity, Rule rule, ThemeHelper ThemeHelper, Views.ManagementType ManagementType)
        {
            _onExitClick = onExitClick;
            _onDeleteClick = onDeleteClick;
            _onSaveClick = onSaveClick;
            _onEditClick = onEditClick;
            _activeRule = rule;
            this.ManagementType = ManagementType;

            // The activity replaces the constructor context before PopulateAdapter and the day
            // switches read strings through it.
            _context = activity;

            // This fills _titles, _icons and _types, which the adapter constructor on the next
            // line receives. The order of these two calls matters.
            PopulateAdapter(ManagementType);
            _adapter = new ModalAddSchedulerModusesAdapter(_context, _titles, _icons, _types, ThemeHelper);
            ModesList.SetAdapter(_adapter);

            MondaySwitch.SetParams(_context.GetString(Resource.String.monday), ThemeHelper);
            TuesdaySwitch.SetParams(_context.GetString(Resource.String.tuesday), ThemeHelper);
            WednesdaySwitch.SetParams(_context.GetString(Resource.String.wednesday), ThemeHelper);
            ThursdaySwitch.SetParams(_context.GetString(Resource.String.thursday), ThemeHelper);
            FridaySwitch.SetParams(_context.GetString(Resource.String.friday), ThemeHelper);
            SaturdaySwitch.SetParams(_context.GetString(Resource.String.saturday), ThemeHelper);
            SundaySwitch.SetParams(_context.GetString(Resource.String.sunday), ThemeHelper);

            string headerText = rule == null ? _context.GetString(Resource.String.add_new_title) : _context.GetString(Resource.String.edit_action_title);

            // The exit handler is passed to the modal as well, so the modal's own close control
            // ends the form in the same way as the trash and save buttons.
            Modal.SetParams(ThemeHelper, headerText, 0, onExitClick);

            Color blueColor = new Color(ThemeHelper.GetThemeColor());
            Color textColor = new Color(ThemeHelper.GetTextColor());

            TrashButton.SetColorFilter(blueColor);
            SaveButton.SetColorFilter(blueColor);

            Container.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundColor()));

            ModeText.SetTextColor(textColor);
            TimeText.SetTextColor(textColor);
            DaysText.SetTextColor(textColor);

            if (_activeRule != null)
            {
                // i walks rule.Days from Monday at 0 to Sunday at 6, the same order
                // OnSaveButtonClick uses to build slots. Days therefore needs at least seven
                // entries, or GetDay throws.
                int i = 0;
                // "10:00" is kept only when every day is blank. Each non-blank day overwrites
                // time, so the latest day in the week wins. For example, Monday "07:30" and Sunday
                // "09:15" turn both switches on and the picker shows 09:15.
                string time = "10:00";

                if (!string.IsNullOrWhiteSpace(GetDay(rule, i)))
                {
                    MondaySwitch.SetValue(true);
                    time = GetDay(rule, i);
                }
                i++;

                if (!string.IsNullOrWhiteSpace(GetDay(rule, i)))
                {
                    TuesdaySwitch.SetValue(true);
                    time = GetDay(rule, i);
                }
                i++;

                if (!string.IsNullOrWhiteSpace(GetDay(rule, i)))
                {
                    WednesdaySwitch.SetValue(true);
                    time = GetDay(rule, i);
                }
                i++;

                if (!string.IsNullOrWhiteSpace(GetDay(rule, i)))
                {
                    ThursdaySwitch.SetValue(true);
                    time = GetDay(rule, i);
                }
                i++;

                if (!string.IsNullOrWhiteSpace(GetDay(rule, i)))
                {
                    FridaySwitch.SetValue(true);
                    time = GetDay(rule, i);
                }
                i++;

                if (!string.IsNullOrWhiteSpace(GetDay(rule, i)))
                {
                    SaturdaySwitch.SetValue(true);
                    time = GetDay(rule, i);
                }
                i++;

                if (!string.IsNullOrWhiteSpace(GetDay(rule, i)))
                {
                    SundaySwitch.SetValue(true);
                    time = GetDay(rule, i);
                }
                i++;

                // The stored time must be two integers separated by a colon. Text without a colon
                // makes timeArray[1] throw, and non-numeric parts make int.Parse throw.
                string[] timeArray = time.Split(':');

                int hour = int.Parse(timeArray[0]);
                int minute = int.Parse(timeArray[1]);

                
                // Hour and Minute exist only from API 23 (M); older devices use CurrentHour and
                // CurrentMinute instead.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    TimePickerView.Hour = hour;
                    TimePickerView.Minute = minute;
                }
                else
                {
                    TimePickerView.CurrentHour = hour;
                    TimePickerView.CurrentMinute = minute;
                }

                // Each light rule type maps to the index of its button in PopulateAdapter's light
                // list, so the two orders must stay aligned. A type outside these six leaves the
                // selection as the adapter set it.
                if (ManagementType == Views.ManagementType.Lights)
                {
                    if (rule.Type == (int)Veltelio.RoomLightModusType.Normal)
                    {
                        _adapter.SetSelectedValue(0);
                    }
                    else if (rule.Type == (int)Veltelio.RoomLightModusType.Dimmed)
                    {
                        _adapter.SetSelectedValue(1);
                    }
                    else if (rule.Type == (int)Veltelio.RoomLightModusType.Night)
                    {
                        _adapter.SetSelectedValue(2);
                    }
                    else if (rule.Type == (int)Veltelio.RoomLightModusType.Away)
                    {
                        _adapter.SetSelectedValue(3);
                    }
                    else if (rule.Type == (int)Veltelio.RoomLightModusType.AllOn)
                    {
                        _adapter.SetSelectedValue(4);
                    }
                    else if (rule.Type == (int)Veltelio.RoomLightModusType.AllOff)
                    {
                        _adapter.SetSelectedValue(5);
                    }
                }
                else if (ManagementType == Views.ManagementType.Blinds)
                {
                    // Blind rules map type 0 to the first button and type 1 to the second. Any
                    // other value leaves the selection unchanged.
                    if (rule.Type == 0)
                    {
                        _adapter.SetSelectedValue(0);
                    }
                    else if (rule.Type == 1)
                    {
                        _adapter.SetSelectedValue(1);
                    }
                }
                else
                {
                    // This branch covers the thermostat and any other type that is neither lights
                    // nor blinds. Only a thermostat rule of type 1 selects the first button; every
                    // other case selects the second.
                    if (ManagementType == Views.ManagementType.Thermostat && rule.Type == 1)
                    {
                        _adapter.SetSelectedValue(0);
                    }
                    else
                    {
                        _adapter.SetSelectedValue(1);
                    }
                }
            }
            else
            {
                // A new rule defaults to every day enabled, 10:00, and the first mode button.
                MondaySwitch.SetValue(true);
                TuesdaySwitch.SetValue(true);
                WednesdaySwitch.SetValue(true);
                ThursdaySwitch.SetValue(true);
                FridaySwitch.SetValue(true);
                SaturdaySwitch.SetValue(true);
                SundaySwitch.SetValue(true);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    TimePickerView.Hour = 10;
                    TimePickerView.Minute = 0;
                }
                else
                {
                    TimePickerView.CurrentHour = 10;
                    TimePickerView.CurrentMinute = 0;
                }

                _adapter.SetSelectedValue(0);
            }
        }

        /// <summary>
        /// Returns the raw slot for day i. A null or whitespace value means that day is off.
        /// </summary>
        private string GetDay(Rule rule, int i)
        {
            return rule.Days[i];
        }

        /// <summary>
        /// In edit mode this raises the delete callback and then closes; in add mode it only
        /// closes. The exit handler is invoked without a null check, so SetParams must have
        /// supplied one.
        /// </summary>
        [Bind(Resource.Id.TrashButton)]
        public void OnTrashButtonClick(object sender, EventArgs e)
        {
            if (_activeRule != null) {
                _onDeleteClick?.Invoke(null, new EventArgs());
            }
            _onExitClick.Invoke(null, new EventArgs());
        }

        [Bind(Resource.Id.SaveButton)]
        public void OnSaveButtonClick(object sender, EventArgs e)
        {
            string time;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                int currentMinute = TimePickerView.Minute;
                // Rounds the minute down to a multiple of five. A minute of 37 becomes 35, and 40
                // stays 40.
                currentMinute -= currentMinute % 5;

                // The "00" format pads both parts, so hour 9 and minute 5 give "09:05", the same
                // shape that SetParams splits on ':'.
                time = TimePickerView.Hour.ToString("00") + ":" +
                    currentMinute.ToString("00");
            }
            else
            {
                int currentMinute = (int)TimePickerView.CurrentMinute;
                currentMinute -= currentMinute % 5;

                time = ((int)TimePickerView.CurrentHour).ToString("00") + ":" +
                    currentMinute.ToString("00"); ;
            }

            // Builds seven slots from Monday to Sunday, matching the order in which SetParams
            // reads rule.Days. Enabled days get the time and disabled days get an empty string.
            var times = new List<string>() {
                MondaySwitch.GetSwitchValue() ? time : "",
                TuesdaySwitch.GetSwitchValue() ? time : "",
                WednesdaySwitch.GetSwitchValue() ? time : "",
                ThursdaySwitch.GetSwitchValue() ? time : "",
                FridaySwitch.GetSwitchValue() ? time : "",
                SaturdaySwitch.GetSwitchValue() ? time : "",
                SundaySwitch.GetSwitchValue() ? time : ""
            };

            if (_activeRule != null)
            {
                SaveExistingRule(time, times);
            }
            else
            {
                SaveNewRule(time, times);
            }
            
            // Exit runs after the save or edit callback has received the rule.
            _onExitClick.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// Converts the adapter's selected button type with the HeatHelper converter that matches
        /// the management type. The resulting SaveRule keeps its default index of -1 and
        /// interactionToServer set to true, and it is passed as the sender to the save callback.
        /// </summary>
        void SaveNewRule(string time, List<string> slots)
        {
            SaveRule saveRule;
            if (ManagementType == Views.ManagementType.Thermostat)
            {
                saveRule = new SaveRule((int)HeatHelper.ConvertToThermostatModusType(_adapter.GetSelectedValueType()), slots);
            }
            else if (ManagementType == Views.ManagementType.Blinds)
            {
                saveRule = new SaveRule((int)HeatHelper.ConvertToBlindsModusType(_adapter.GetSelectedValueType()), slots);
            }
            else
            {
                saveRule = new SaveRule((int)HeatHelper.ConvertToRoomLightModusType(_adapter.GetSelectedValueType()), slots);
            }

            _onSaveClick?.Invoke(saveRule, new EventArgs());
        }

        /// <summary>
        /// Builds the same SaveRule as SaveNewRule but raises it through the edit callback. The
        /// receiver can tell an edit from an add only by which handler fires.
        /// </summary>
        void SaveExistingRule(string time, List<string> slots)
        {
            SaveRule saveRule;
            if (ManagementType == Views.ManagementType.Thermostat)
            {
                saveRule = new SaveRule((int)HeatHelper.ConvertToThermostatModusType(_adapter.GetSelectedValueType()), slots);
            }
            else if (ManagementType == Views.ManagementType.Blinds)
            {
                saveRule = new SaveRule((int)HeatHelper.ConvertToBlindsModusType(_adapter.GetSelectedValueType()), slots);
            }
            else
            {
                saveRule = new SaveRule((int)HeatHelper.ConvertToRoomLightModusType(_adapter.GetSelectedValueType()), slots);
            }

            _onEditClick?.Invoke(saveRule, new EventArgs());
        }

        /// <summary>
        /// Lights get six modes and blinds get two. Any other management type, the thermostat
        /// included, gets the two-entry cold and comfort set. Positions here must match the indexes
        /// chosen in SetParams.
        /// </summary>
        private void PopulateAdapter(Views.ManagementType managementType)
        {
            if (managementType == Views.ManagementType.Lights)
            {
                _titles = new List<string>() { _context.GetString(Resource.String.room_light_comfort_modus), _context.GetString(Resource.String.room_light_energy_saving_modus),
            _context.GetString(Resource.String.room_light_cold_modus), _context.GetString(Resource.String.room_light_cold_rgb_modus),
             _context.GetString(Resource.String.room_light_rgb_modus), _context.GetString(Resource.String.room_light_decoration_modus)};

                _icons = new List<int>() { Resource.Drawable.room_light_warm_full_white_icon, Resource.Drawable.room_light_warm_full_white_08_icon,
                Resource.Drawable.room_light_slider_cold_white_icon, Resource.Drawable.room_light_slider_cold_white_rgb_icon,
                     Resource.Drawable.room_light_slider_rgb_icon, Resource.Drawable.room_light_decoration_icon };

                _types = new List<Views.NonTouchableCircleButtonTypes>() { Views.NonTouchableCircleButtonTypes.Green, Views.NonTouchableCircleButtonTypes.Purple,
                    Views.NonTouchableCircleButtonTypes.Blue, Views.NonTouchableCircleButtonTypes.Red,
                    Views.NonTouchableCircleButtonTypes.Orange, Views.NonTouchableCircleButtonTypes.Grey
                };
            }
            else if (managementType == Views.ManagementType.Blinds)
            {
                _titles = new List<string>() { _context.GetString(Resource.String.blinds_close_button), _context.GetString(Resource.String.blinds_open_button) };
                _icons = new List<int>() { Resource.Drawable.blinds_close_grey_icon, Resource.Drawable.blinds_open_grey_icon };
                _types = new List<Views.NonTouchableCircleButtonTypes>() { Views.NonTouchableCircleButtonTypes.Blue, Views.NonTouchableCircleButtonTypes.Orange };
            }
            else
            {
                _titles = new List<string>() { _context.GetString(Resource.String.cold_button), _context.GetString(Resource.String.comfort_button) };
                _icons = new List<int>() { Resource.Drawable.cs_icon, Resource.Drawable.h_icon };
                _types = new List<Views.NonTouchableCircleButtonTypes>() { Views.NonTouchableCircleButtonTypes.Green, Views.NonTouchableCircleButtonTypes.Orange };
            }

        }
    }

    /// <summary>
    /// Carries a rule from the form to its callbacks as the event sender. slots holds the same list
    /// object passed to the constructor, index defaults to -1, and interactionToServer defaults to
    /// true.
    /// </summary>
    public class SaveRule
    {
        public SaveRule(int type, List<string> slots, int index = -1, bool interactionToServer = true)
        {
            this.type = type;
            this.slots = slots;
            this.index = index;
            this.interactionToServer = interactionToServer;
        }

        public int type { get; set; }
        public List<string> slots { get; set; }
        public int index { get; set; }
        public bool interactionToServer { get; set; }
    }
}
