/*
 * Shows a modal that lists a set of blinds and, when those parts are given, a schedule page and a
 * light-sensor page, with a menu strip to switch between them. Initialize picks a tablet or phone
 * layout and sets the menu direction. SetParams fills the blinds list, subscribes every blind
 * through the client, builds the schedule view and builds a menu whose entries depend on which
 * optional parts were passed. OnMenuItemClicked shows one of the three pages at a time. The
 * light-sensor page reloads on sensor update events and sends switch changes and new light limits
 * back; OnDestroyView detaches those event handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Runtime;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Java.Lang;
using Veltelio;
using Newtonsoft.Json;
using EvneRex.Adapters;
using Xamarin.Essentials;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using Point = Android.Graphics.Point;
using Google.Android.Material.FloatingActionButton;
using Android;
using Android.Provider;
using System.Threading.Tasks;
using Debug = System.Diagnostics.Debug;
using Bumptech.Glide.Load.Resource.Drawable;
using Bumptech.Glide.Request.Target;
using Android.Views.InputMethods;
using Path = System.IO.Path;
using Color = Android.Graphics.Color;


namespace EvneRex.Views
{
    /// <summary>
    /// Register exposes the class to Java under this name, so layout XML can refer to it.
    /// </summary>
    [Register("com.veltelio.BlindsModalView")]
    public class BlindsModalView : RelativeLayout, IHeatingModalMenuAdapter, IManagementView
    {
        private List<Blinds> _blinds;
        private Context _context;
        private BlindsModalAdapter _blindsAdapter;
        /// <summary>
        /// Layout manager for the blinds list; RedrawView replaces it on every call.
        /// </summary>
        private LinearLayoutManager _linearManager;
        private ModalMenuAdapter _menuAdapter;

        /// <summary>
        /// Created in SetParams from the blinds scheduler. OnMenuItemClicked reads its
        /// blindScheduler to decide which page menu position 1 stands for.
        /// </summary>
        private Scheduler _scheduler;

        private BlindsLightSensor _lightSensor;

        /// <summary>
        /// Read once in Initialize; it fixes the layout, the menu direction and the grid choice for
        /// the life of the view.
        /// </summary>
        private bool _isTablet;
        private MultiplexingControllerClientManager _client;

        [Bind(Resource.Id.view_modal)]
        public ModalView Modal { get; private set; }
        [Bind(Resource.Id.circleBlindViewList)]
        public RecyclerView BlindViewList { get; private set; }
        [Bind(Resource.Id.cont)]
        public View Container { get; private set; }
        [Bind(Resource.Id.view_management)]
        public ManagementView ManagementView { get; private set; }
        [Bind(Resource.Id.menuList)]
        public RecyclerView MenuList { get; private set; }
        [Bind(Resource.Id.view_lightsensor)]
        public LinearLayout LightSensorView { get; private set; }
        [Bind(Resource.Id.view_lightsensor_switch_text)]
        public TextView LightSensorSwitchText { get; private set; }
        [Bind(Resource.Id.view_lightsensor_switch)]
        public SwitchCompat LightSensorSwitch { get; private set; }
        [Bind(Resource.Id.view_lightsensor_current_value_text)]
        public TextView LightSensorCurrentValueText { get; private set; }
        [Bind(Resource.Id.view_lightsensor_current_value)]
        public TextView LightSensorCurrentValue { get; private set; }
        [Bind(Resource.Id.view_lightsensor_current_limit_value_text)]
        public TextView LightSensorLightLimitValueText { get; private set; }
        [Bind(Resource.Id.view_lightsensor_current_limit_value)]
        public EditText LightSensorLightLimitValue { get; private set; }
        [Bind(Resource.Id.view_lightsensor_current_limit_save_btn)]
        public ImageView LightSensorLightLimitSaveButton { get; private set; }

        public BlindsModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public BlindsModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public BlindsModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            _isTablet = ScreenHelper.IsTablet;

            // Tablets get a separate layout. The menu below is vertical on tablets and horizontal
            // on phones.
            int layout = _isTablet ? Resource.Layout.modal_blinds_tablet : Resource.Layout.modal_blinds;

            Inflate(context, layout, this);
            _context = context;
            Utils.InitializeBindings(this);

            LinearLayoutManager linearManager = _isTablet ? new LinearLayoutManager(_context) :
                new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false);
            MenuList.SetLayoutManager(linearManager);
        }

        public void SetParams(EventHandler onExitClick, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper, List<Blinds> blinds, UBlindsScheduler blindsScheduler,
            BlindsLightSensor lightSensor, BlindsType blindsType)
        {
            // Runs first so the blinds list has a layout manager matching the current column count
            // before the adapter is set.
            RedrawView();

            // The title is the blinds string for Motorized and the bath blinds string for every
            // other type.
            Modal.SetParams(ThemeHelper, _context.GetString(blindsType == BlindsType.Motorized ? Resource.String.blinds : Resource.String.bath_blinds),
                Resource.Drawable.blinds_icon_click, onExitClick);

            _client = client;
            _blinds = blinds;

            _lightSensor = lightSensor;

            Container.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundColor()));
            MenuList.SetBackgroundColor(new Color(ThemeHelper.GetModalZoneBackgroundColor(!_isTablet)));

            _blindsAdapter = new BlindsModalAdapter(_context, ThemeHelper, blinds);
            BlindViewList.SetAdapter(_blindsAdapter);
            // Each blind is registered and subscribed when a client is given; the tasks are not
            // awaited, so the loop does not wait for any of them.
            blinds.ForEach(obj => { client?.RegisterAndSubscribeToObjectAsync(obj).ConfigureAwait(false); });

            // Only the blinds scheduler slot is filled. The schedule view gets this object, and
            // timeline clicks come back through parentDelegate set to this modal.
            _scheduler = new Scheduler(ManagementType.Blinds, null, null, blindsScheduler);
            ManagementView.SetParams(client, _scheduler, ThemeHelper);
            ManagementView.parentDelegate = this;
            ManagementView.OnResetView();

            // The menu order fixes what positions mean in OnMenuItemClicked: 0 is blinds, 1 is
            // activities, and 2 is the light sensor when that entry is added.
            var menu = new List<string>
            {
                _context.GetString(Resource.String.view_blinds_title),
                _context.GetString(Resource.String.activities_title)
            };

            // The light sensor entry, its text colors, its first values and its live updates are
            // set up only when a sensor is given.
            if (_lightSensor != null)
            {
                menu.Add(_context.GetString(Resource.String.common_lightSensor));

                LightSensorSwitchText.SetTextColor(ThemeHelper.TextColor);
                LightSensorCurrentValueText.SetTextColor(ThemeHelper.TextColor);
                LightSensorCurrentValue.SetTextColor(ThemeHelper.TextColor);
                LightSensorLightLimitValueText.SetTextColor(ThemeHelper.TextColor);
                LightSensorLightLimitSaveButton.SetColorFilter(ThemeHelper.MainColor);

                LightSensorLoadData();
                LightSensorStartAutoUpdate();
            }

            _menuAdapter = new ModalMenuAdapter(_context, ThemeHelper, menu, ScreenHelper.GetScreenWidth(_context));
            _menuAdapter.parentDelegate = this;
            MenuList.SetItemAnimator(null);
            MenuList.SetAdapter(_menuAdapter);

            // Every call starts on the blinds page with the other two pages hidden.
            ManagementView.Visibility = ViewStates.Gone;
            BlindViewList.Visibility = ViewStates.Visible;
            LightSensorView.Visibility = ViewStates.Gone;

            // Without a blinds scheduler the adapter hides the activities entry, which is why
            // OnMenuItemClicked treats position 1 as the light sensor in that case.
            if (blindsScheduler == null)
            {
                _menuAdapter.HideScheduler();
            }
            MenuList.Visibility = ViewStates.Visible;
            // With neither a scheduler nor a sensor only the blinds entry would remain, so the
            // whole menu strip is hidden.
            if (blindsScheduler == null && lightSensor == null)
            {
                MenuList.Visibility = ViewStates.Gone;
            }
            _menuAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Copies the sensor state into the page. The same method runs again on every sensor update
        /// event.
        /// </summary>
        private void LightSensorLoadData()
        {
            if (_lightSensor != null)
            {
                // An Unknown status disables the switch and leaves its checked state as it was; On
                // and Off set the switch to match.
                LightSensorSwitch.Enabled = _lightSensor.EnableSensorStatus != LightSensorState.Unknown;
                // The handler is detached while Checked is set in code, so loading the state does
                // not send an enable or disable action back to the sensor.
                LightSensorSwitch.CheckedChange -= OnLightSensorSwitchCheckedChange;
                if (_lightSensor.EnableSensorStatus == LightSensorState.On)
                {
                    LightSensorSwitch.Checked = true;
                }
                else if (_lightSensor.EnableSensorStatus == LightSensorState.Off)
                {
                    LightSensorSwitch.Checked = false;
                }
                LightSensorSwitch.CheckedChange += OnLightSensorSwitchCheckedChange;

                // A missing reading shows "--", and a missing limit clears the limit field.
                if (_lightSensor.Value != null)
                {
                    LightSensorCurrentValue.Text = _lightSensor.Value.ToString();
                }
                else
                {
                    LightSensorCurrentValue.Text = "--";
                }
                LightSensorLightLimitValue.Text = _lightSensor.LightLimitValue == null ? null : _lightSensor.LightLimitValue.ToString();
            }
            else
            {
                LightSensorSwitch.Enabled = false;
                LightSensorCurrentValue.Text = "--";
            }
        }

        /// <summary>
        /// Attaches the update handler to the sensor and to its limit and enable objects when they
        /// exist. Each one is also registered through the client, without awaiting, so that its
        /// updates arrive.
        /// </summary>
        private void LightSensorStartAutoUpdate()
        {
            if (_lightSensor != null)
            {
                _lightSensor.Update += OnLightSensorUpdate;
                _client?.RegisterAndSubscribeToObjectAsync(_lightSensor);
                if (_lightSensor.LightLimit != null)
                {
                    _lightSensor.LightLimit.Update += OnLightSensorUpdate;
                    _client?.RegisterAndSubscribeToObjectAsync(_lightSensor.LightLimit);
                }
                if (_lightSensor.EnableSensor != null)
                {
                    _lightSensor.EnableSensor.Update += OnLightSensorUpdate;
                    _client?.RegisterAndSubscribeToObjectAsync(_lightSensor.EnableSensor);
                }
            }
        }

        /// <summary>
        /// Detaches the same handlers that LightSensorStartAutoUpdate attached; the client
        /// registrations are left as they are.
        /// </summary>
        private void LightSensorStopAutoUpdate()
        {
            if (_lightSensor != null)
            {
                _lightSensor.Update -= OnLightSensorUpdate;
                if (_lightSensor.LightLimit != null)
                {
                    _lightSensor.LightLimit.Update -= OnLightSensorUpdate;
                }
                if (_lightSensor.EnableSensor != null)
                {
                    _lightSensor.EnableSensor.Update -= OnLightSensorUpdate;
                }
            }
        }

        /// <summary>
        /// LightSensorLoadData changes views, so the reload goes through RunOnUiThread, with the
        /// context used as an Activity.
        /// </summary>
        private void OnLightSensorUpdate(object sender, UpdateEventArgs e)
        {
            (_context as Activity).RunOnUiThread(() =>
            {
                LightSensorLoadData();
            });
        }

        /// <summary>
        /// Sends Activate when checked and Deactivate otherwise on a thread-pool task; the handler
        /// returns without waiting for the result.
        /// </summary>
        private void OnLightSensorSwitchCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            Task.Run(() => _lightSensor?.EnableSensorActionAsync(e.IsChecked ? ActionState.Activate : ActionState.Deactivate).ConfigureAwait(false)).ConfigureAwait(false);
        }

        [Bind(Resource.Id.view_lightsensor_current_limit_save_btn)]
        private async void OnLightSensorLightLimitSaveButtonClick(object sender, EventArgs e)
        {
            // Accepts limits from 5 to 100000 inclusive. Text that does not parse leaves limit at
            // 0 after TryParse, so it fails the check and shows the error, as "4" does; "5" and
            // "100000" are accepted.
            int limit = 5;
            int.TryParse(LightSensorLightLimitValue.Text, out limit);
            var activity = _context as AutomationActivity;
            if (limit < 5 || limit > 100000)
            {
                activity.OnError(_context.GetString(Resource.String.view_lightsensor_current_limit_error));
            }
            else
            {
                // Shows progress, hides the keyboard and sends the new limit. The progress then
                // stays for a fixed 2000 ms before it is dismissed, without waiting on the change
                // itself.
                activity.OnProgress(_context.GetString(Resource.String.modal_heatingproduction_action_updating));
                activity.HideKeyboard();
                _lightSensor?.ChangeLightLimitTo(limit);
                await Task.Delay(2000);
                activity.DismissProgress();
            }
        }

        /// <summary>
        /// Tablets show the blinds in a grid with the cell config's column count, e.g. 3 columns
        /// gives rows of three; phones use a single vertical list.
        /// </summary>
        public void RedrawView()
        {
            int column_count = ScreenHelper.PopulateCellConfig(_context as Activity).ColumnCount;
            _linearManager = _isTablet ? new GridLayoutManager(_context, column_count) : new LinearLayoutManager(_context);
            BlindViewList.SetLayoutManager(_linearManager);
            BlindViewList.PostInvalidate();

            ManagementView.RedrawView();
            LightSensorView.PostInvalidate();
        }

        /// <summary>
        /// Hides any open tooltip in the schedule view before switching pages.
        /// </summary>
        public void OnMenuItemClicked(int position)
        {
            ManagementView.HideTooltip();
            // Position 0 always opens the blinds page. Position 1 opens the schedule page only
            // when the scheduler holds a blind scheduler; otherwise it opens the light-sensor
            // page, as position 2 does. Any other position changes nothing.
            if (position == 0)
            {
                BlindViewList.Visibility = ViewStates.Visible;
                ManagementView.Visibility = ViewStates.Gone;
                LightSensorView.Visibility = ViewStates.Gone;
            }
            else if ((position == 1 && _scheduler?.blindScheduler != null))
            {
                BlindViewList.Visibility = ViewStates.Gone;
                ManagementView.Visibility = ViewStates.Visible;
                LightSensorView.Visibility = ViewStates.Gone;
            }
            else if ((position == 1 && _scheduler?.blindScheduler == null) || position == 2)
            {
                BlindViewList.Visibility = ViewStates.Gone;
                ManagementView.Visibility = ViewStates.Gone;
                LightSensorView.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Adds this modal's scheduler and passes the rest on to parentDelegate; nothing happens
        /// when no parent is set.
        /// </summary>
        public void OnTimelineClick(EventHandler onSaveClick, Rule ActiveRule = null, EventHandler onDeleteClick = null, EventHandler onEditClick = null)
        {
            parentDelegate?.OnTimelineClick(_scheduler, onSaveClick, ActiveRule, onDeleteClick, onEditClick);
        }

        /// <summary>
        /// Tears down the schedule view and detaches the sensor handlers, so later sensor updates
        /// no longer reload this view.
        /// </summary>
        public void OnDestroyView()
        {
            ManagementView?.OnDestroyView();
            LightSensorStopAutoUpdate();
        }

        /// <summary>
        /// Set by the owner of the modal; it receives the timeline clicks forwarded by
        /// OnTimelineClick.
        /// </summary>
        internal IBlindsModalView parentDelegate;
    }
}
