/*
 * Shows a room's lights in a modal, with a slider for each dimmer and a switch for each on/off
 * light, and lets the user either drive them live or edit the values stored for one of four light
 * scenes. LightingModalView inflates the tablet or phone layout, and SetParams wires in the
 * lights, the room's scene modus and an optional scheduler, subscribes to each light's updates and
 * fills a spinner of scenes. Picking a spinner entry activates that scene and tells
 * LightsModalAdapter which scene index to show. The adapter's row handlers write either live
 * values or scene values, and report slider drags back so updates from a dragged dimmer don't
 * refresh the list. A menu swaps the light list for a ManagementView that edits the scheduler, and
 * OnDestroyView detaches the update handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Java.Lang;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Android.OS;
using Veltelio;
using ControllerObject = Veltelio.ControllerObject;
using EvneRex.Views;
using AndroidX.Core.Widget;

namespace EvneRex
{
    /// <summary>
    /// Registered under a Java name so layout XML can inflate the view by it; each of the three
    /// constructors matches an Android view constructor and runs Initialize.
    /// </summary>
    [Register("com.veltelio.LightingModalView")]
    public class LightingModalView : RelativeLayout, ILightsModalAdapter, IHeatingModalMenuAdapter, IManagementView
    {
        ThemeHelper ThemeHelper;
        Activity _context;
        LightsModalAdapter _lightsAdapter;
        LinearLayoutManager _layoutManager;
        RoomLightModus _roomLightModus;
        bool _isTablet;
        ModalMenuAdapter _menuAdapter;

        /// <summary>
        /// Built in SetParams from the light scheduler, then handed to ManagementView and, with
        /// each timeline click, to parentDelegate.
        /// </summary>
        Scheduler scheduler;

        /// <summary>
        /// Scene number (1 normal to 4 away) active when SetParams ran. It is set nowhere else, so
        /// the save button keeps comparing against that starting scene even after the user picks
        /// another one.
        /// </summary>
        int currentScene;

        // The scene number (0 discard, 1 normal, 2 dimmed, 3 night, 4 away) of each spinner entry.
        List<int> _spinnerScenes = new List<int>();

        /// <summary>
        /// Receives timeline clicks forwarded by OnTimelineClick; while null, those clicks are
        /// dropped.
        /// </summary>
        internal ILightingModalView parentDelegate;

        [Bind(Resource.Id.modal)]
        public ModalView Modal { get; private set; }
        [Bind(Resource.Id.lightList)]
        public RecyclerView LightsList { get; private set; }
        [Bind(Resource.Id.roomList)]
        public Spinner RoomSpinner { get; private set; }
        [Bind(Resource.Id.saveButton)]
        public ImageView SaveButton { get; private set; }
        [Bind(Resource.Id.saveAsText)]
        public TextView SaveAsText { get; private set; }
        [Bind(Resource.Id.container)]
        public View Container { get; private set; }
        [Bind(Resource.Id.menuList)]
        public RecyclerView MenuList { get; private set; }
        [Bind(Resource.Id.lightListContainer)]
        public NestedScrollView LightListContainer { get; private set; }
        [Bind(Resource.Id.managementView)]
        public ManagementView ManagementView { get; private set; }

        protected Dictionary<string, Action> SaveActions { get; set; }

        public LightingModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public LightingModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public LightingModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            _isTablet = ScreenHelper.IsTablet;
            // Tablets and phones each get their own layout; the menu further down is also vertical
            // on tablets and horizontal on phones.
            int res = _isTablet ? Resource.Layout.LightingModalView : Resource.Layout.LightingModalViewPhone;
            Inflate(context, res, this);
            // The Bind-marked properties are used from here on, so this call comes after Inflate
            // and before any of them is touched.
            Utils.InitializeBindings(this);
            _layoutManager = new LinearLayoutManager(context);
            LightsList.SetLayoutManager(_layoutManager);
            // With no item animator, NotifyDataSetChanged redraws rows in place instead of
            // animating them on every live update.
            LightsList.SetItemAnimator(null);
            Clickable = true;

            // The list sits inside the NestedScrollView LightListContainer; turning off the list's
            // own nested scrolling leaves scrolling to the outer view. The property exists from
            // API 21, hence the version check.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                LightsList.NestedScrollingEnabled = false;
            }

            // The view expects an Activity context: _context is used for strings, toasts and
            // RunOnUiThread, and the cast leaves it null for any other kind of context.
            _context = context as Activity;

            LinearLayoutManager layoutManger = _isTablet ? new LinearLayoutManager(context) : new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
            MenuList.SetLayoutManager(layoutManger);

            SaveButton.Click += (object sender, EventArgs e) =>
            {
                // RoomSelection disables the button for the discard entry; this check turns away
                // any click that still arrives.
                if (!SaveButton.Enabled)
                {
                    return;
                }

                Utils.ShowToast(_context, Resource.String.lbl_saving);

                // Maps the spinner position to a scene index. Example with entries discard,
                // normal, night: _spinnerScenes is {0, 1, 3}, so position 2 gives 3 - 1 = 2
                // (night). A position outside the list yields 0 and so -1.
                int lightMemState = _spinnerScenes.ElementAtOrDefault(RoomSpinner.SelectedItemPosition) - 1;
                // The entry's scene number n means scene index n-1 (0 normal, 1 dimmed, 2 night,
                // 3 away). Live values are written into the
                // scene's memory only when the chosen scene is the active one. For other scenes
                // the slider and switch handlers have already written each change through
                // SetValueForScene.
                if ((lightMemState + 1) == currentScene)
                {
                    // Each dimmer's live Value is stored for the scene, and a null value leaves
                    // the stored one unchanged; each switch stores its Status.
                    _lights.ForEach(obj =>
                    {
                        if (obj is Dimmer)
                        {
                            Dimmer light = obj as Dimmer;
                            double? value = light.Value;
                            if (value != null)
                            {
                                light.SetValueForScene(lightMemState, (double)value); // Sets the LightMem value for current scene
                            }
                        }
                        else if (obj is OnOffSwitch)
                        {
                            OnOffSwitch light = obj as OnOffSwitch;
							light.SetValueForScene(lightMemState, light.Status);
						}
                    });
                }


                // The chosen scene is activated after saving, whether or not values were copied
                // above.
                SelectScene(lightMemState + 1);
            };

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);

            SaveAsText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
        }

        /// <summary>
        /// Takes the scene number 1 to 4, not the zero-based index, and calls the matching modus
        /// action; any other number does nothing. The returned tasks are not awaited, so the method
        /// returns at once and their failures do not reach the caller.
        /// </summary>
        void SelectScene(int lightMemState)
        {
            switch (lightMemState)
            {
                case 1:
                    _roomLightModus.NormalAsync().ConfigureAwait(false);
                    break;
                case 2:
                    _roomLightModus.DimmedAsync().ConfigureAwait(false);
                    break;
                case 3:
                    _roomLightModus.NightAsync().ConfigureAwait(false);
                    break;
                case 4:
                    _roomLightModus.AwayAsync().ConfigureAwait(false);
                    break;
            }
        }

        List<ControllerObject> _lights = new List<ControllerObject>();
        List<bool> _lightTouchAllowance = new List<bool>();

        /// <summary>
        /// Must run before the user touches the spinner or the list: it stores the ThemeHelper that
        /// RoomSelection reads and creates the adapter that RoomSelection and PopulateSpinner call.
        /// </summary>
        public void SetParams(List<ControllerObject> lights, EventHandler onExitClick, MultiplexingControllerClientManager client, RoomLightModus roomLightModus, LightScheduler lightScheduler, Java.Lang.Boolean noSaveButton, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;
            _lights = lights;
            _roomLightModus = roomLightModus;
            // The modus value 2 (normal) to 5 (away) gives the scene number 1 to 4, which the
            // adapter compares with _lightMemState + 1.
            currentScene = (int)_roomLightModus.ImmediateStatusValue - 1;

            // The adapter gets the same list object as _lights, so a row position is also an index
            // into _lights and _lightTouchAllowance. It is created before PopulateSpinner, which
            // calls ChangeValues on it.
            _lightsAdapter = new LightsModalAdapter(_context, _lights, _isTablet, (bool)noSaveButton, ThemeHelper, currentScene);
            _lightsAdapter.parentDelegate = this;
            LightsList.SetAdapter(_lightsAdapter);
            Modal.SetParams(ThemeHelper, _context.GetString(Resource.String.lights_title), Resource.Drawable.lamp_icon, onExitClick);

            scheduler = new Scheduler(ManagementType.Lights, null, lightScheduler);
            ManagementView.SetParams(client, scheduler, ThemeHelper);
            ManagementView.parentDelegate = this;
            ManagementView.OnResetView();

            Android.Graphics.Color textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            Android.Graphics.Color themeColor = new Android.Graphics.Color(ThemeHelper.GetThemeColor());

            MenuList.SetBackgroundColor(new Android.Graphics.Color(ThemeHelper.GetModalZoneBackgroundColor(!_isTablet)));
            Container.SetBackgroundColor(new Android.Graphics.Color(ThemeHelper.GetModalBackgroundColor()));
            SaveButton.SetColorFilter(themeColor);
            SaveAsText.SetTextColor(textColor);

            // One allowance flag is appended per light of any type, which keeps the flags
            // index-aligned with _lights. Only dimmers and switches are subscribed, and a
            // GenericLight's scene memory is subscribed too when it has one. With a null client
            // nothing is registered, but the Update handlers are still attached.
            foreach (ControllerObject obj in _lights)
            {
                _lightTouchAllowance.Add(true);
                if (obj is OnOffSwitch || obj is Dimmer)
                {
                    obj.Update += OnUpdateControllerObjects;
                    // The registration task is started without waiting for it.
                    client?.RegisterAndSubscribeToObjectAsync(obj).ConfigureAwait(false);
                    if (obj is GenericLight)
                    {
                        LightMem mem = ((GenericLight)obj).Scenes;
                        if (mem != null)
                        {
                            mem.Update += OnUpdateLightMem;
                            client?.RegisterAndSubscribeToObjectAsync(mem).ConfigureAwait(false);
                        }
                    }
                }
            }

            // The spinner, the save button and its label appear only when saving scenes is
            // allowed, and only then is the spinner filled.
            if (!(bool)noSaveButton)
            {
                SaveButton.Visibility = ViewStates.Visible;
                RoomSpinner.Visibility = ViewStates.Visible;
                SaveAsText.Visibility = ViewStates.Visible;
                MenuList.Visibility = ViewStates.Visible;
                PopulateSpinner(roomLightModus);
            }
            else
            {
                SaveAsText.Visibility = ViewStates.Gone;
                SaveButton.Visibility = ViewStates.Gone;
                RoomSpinner.Visibility = ViewStates.Gone;
                MenuList.Visibility = ViewStates.Gone;
            }



            // On phones with a dark theme, the container background set above is replaced with a
            // fixed dark color.
            if (!_isTablet && ThemeHelper.IsDarkTheme())
            {
                Container.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.S103)));
                Modal.SetDarkBackground();
            }

            // Menu position 0 is the light list and position 1 the scheduler, the same numbering
            // that OnMenuItemClicked uses.
            List<string> list = new List<string>() { _context.GetString(Resource.String.lights_title), _context.GetString(Resource.String.lbl_scheduler) };
            _menuAdapter = new ModalMenuAdapter(_context, ThemeHelper, list, ScreenHelper.GetScreenWidth(_context));
            _menuAdapter.parentDelegate = this;
            _menuAdapter.AddLongNameFactor();
            MenuList.SetItemAnimator(null);
            MenuList.SetAdapter(_menuAdapter);

            //manageView
            ManagementView.Visibility = ViewStates.Invisible;
            LightListContainer.Visibility = ViewStates.Visible;
            // This shows the menu even when the noSaveButton branch hid it above; only a missing
            // scheduler hides it again below.
            MenuList.Visibility = ViewStates.Visible;

            if (lightScheduler == null)
            {
                _menuAdapter.HideScheduler();
                MenuList.Visibility = ViewStates.Gone;
            }

            _menuAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Runs when the user picks a spinner entry: it activates the chosen scene, greys out and
        /// disables the save button for discard (index -1), and makes the adapter show that scene.
        /// Example: picking dimmed gives index 1, so DimmedAsync runs and rows show scene index 1's
        /// stored values, unless dimmed was the active scene when SetParams ran.
        /// </summary>
        public void RoomSelection(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            int _lightMemState = _spinnerScenes.ElementAtOrDefault(RoomSpinner.SelectedItemPosition) - 1;

            SelectScene(_lightMemState + 1);

            Android.Graphics.Color themeColor = new Android.Graphics.Color(ThemeHelper.GetThemeColor());
            Android.Graphics.Color disabledColor = new Android.Graphics.Color(ContextCompat.GetColor(_context, Resource.Color.S176));

            if (_lightMemState == -1)
            {
                SaveButton.SetColorFilter(disabledColor);
            }
            else
            {
                SaveButton.SetColorFilter(themeColor);
            }

            SaveButton.Enabled = _lightMemState == -1 ? false : true;

            // ChangeValues calls NotifyDataSetChanged, so the call is posted to the UI thread.
            _context.RunOnUiThread(() =>
            {
                _lightsAdapter.ChangeValues(true, _lightMemState);
            });
        }

        /// <summary>
        /// Builds the spinner labels, their scene numbers and SaveActions from whichever modus save
        /// actions exist, then selects the entry for the current status.
        /// </summary>
        void PopulateSpinner(RoomLightModus roomLightModus)
        {
            // Spinner entries follow this order: discard first, then each scene whose save action
            // exists. _spinnerScenes keeps each entry's scene number, so a missing save action
            // shifts no scene.
            List<string> synonyms = new List<string>();
            SaveActions = new Dictionary<string, Action>();
            _spinnerScenes = new List<int> { 0 };
            synonyms.Add(_context.GetString(Resource.String.lbl_discard));
            // Discard has an action that does nothing, so every spinner label has an entry in
            // SaveActions.
            SaveActions.Add(_context.GetString(Resource.String.lbl_discard), () => { });

            if (roomLightModus.SaveNormalAction != null)
            {
                synonyms.Add(_context.GetString(Resource.String.lbl_normal));
                _spinnerScenes.Add(1);
                SaveActions.Add(_context.GetString(Resource.String.lbl_normal), () =>
                {
                    roomLightModus.SaveNormalAction?.InvokeAsync();
                });
            }

            if (roomLightModus.SaveDimmedAction != null)
            {
                synonyms.Add(_context.GetString(Resource.String.lbl_modus_dimmed));
                _spinnerScenes.Add(2);
                SaveActions.Add(_context.GetString(Resource.String.lbl_modus_dimmed), () =>
                {
                    roomLightModus.SaveDimmedAction?.InvokeAsync();
                });
            }

            if (roomLightModus.SaveNightAction != null)
            {
                synonyms.Add(_context.GetString(Resource.String.lbl_modus_night));
                _spinnerScenes.Add(3);
                SaveActions.Add(_context.GetString(Resource.String.lbl_modus_night), () =>
                {
                    roomLightModus.SaveNightAction?.InvokeAsync();
                });
            }

            if (roomLightModus.SaveAwayAction != null)
            {
                synonyms.Add(_context.GetString(Resource.String.lbl_away));
                _spinnerScenes.Add(4);
                SaveActions.Add(_context.GetString(Resource.String.lbl_away), () =>
                {
                    roomLightModus.SaveAwayAction?.InvokeAsync();
                });
            }

            CustomFontArrayAdapter adapter =
            new CustomFontArrayAdapter(_context, Android.Resource.Layout.SimpleSpinnerItem, synonyms) { };
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            RoomSpinner.Adapter = adapter;

            // Removing before adding keeps RoomSelection attached only once, even if this method
            // runs again.
            RoomSpinner.ItemSelected -= RoomSelection;

            // With ImmediateStatusValue of 1 to 5, the scene number is value-1. For example,
            // status 3 (dimmed) selects the dimmed entry, and status 1 (all on) the discard entry.
            if (roomLightModus.ImmediateStatusValue != -1 && roomLightModus.ImmediateStatusValue < 6)
            {
                int scene = (int)roomLightModus.ImmediateStatusValue - 1;
                RoomSpinner.SetSelection(_spinnerScenes.IndexOf(scene));
                // ChangeValues takes the zero-based index, one less than the scene number.
                // Example: status 3 gives scene 2 and index 1; currentScene is also 2, so the
                // adapter finds index + 1 equal to it and shows live values.
                _lightsAdapter.ChangeValues(true, scene - 1);
            }

            RoomSpinner.ItemSelected += RoomSelection;
        }

        /// <summary>
        /// Detaches the update handlers attached in SetParams, then lets the management view and
        /// the adapter clean up, which cancels any delayed dimmer write. Lights are not
        /// unregistered from the client here.
        /// </summary>
        public void OnDestroyView()
        {
            foreach (ControllerObject obj in _lights)
            {
                obj.Update -= OnUpdateControllerObjects;
                if (obj is GenericLight)
                {
                    LightMem mem = ((GenericLight)obj).Scenes;
                    if (mem != null)
                    {
                        mem.Update -= OnUpdateLightMem;
                    }
                }
            }
            ManagementView?.OnDestroyView();
            _lightsAdapter?.OnDestroy();
        }

        void OnUpdateLightMem(object sender, UpdateEventArgs e)
        {
        }

        /// <summary>
        /// Counts the updates dropped so far and is never reset. With three lights, the first two
        /// updates that get past the dimmer check are dropped, and every later one refreshes the
        /// list.
        /// </summary>
        int skipCount = 0;
        void OnUpdateControllerObjects(object sender, UpdateEventArgs e)
        {
            // Updates from a dimmer whose slider is being dragged are ignored so the list isn't
            // redrawn under the finger; ignored updates don't count toward skipCount.
            if (sender is Dimmer)
            {
                int pos = _lights.FindIndex(obj => obj == (Dimmer)sender);
                if (_lightTouchAllowance.Count > pos)
                {
                    if (!_lightTouchAllowance[pos])
                    {
                        return;
                    }
                }
            }
            if (_lights.Count - 1 > skipCount)
            {
                skipCount = skipCount + 1;
                return;
            }
            // Update events can come from any thread, so the refresh is posted to the UI thread.
            _context.RunOnUiThread(() =>
            {
                _lightsAdapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Called by the adapter when a slider drag starts. The light is found by reference, and
        /// its flag stays false until StopTrackingTouch sets it back.
        /// </summary>
        public void StartTrackingTouch(ControllerObject light)
        {
            int position = _lights.FindIndex(obj => obj == light);
            _lightTouchAllowance[position] = false;
        }

        public void StopTrackingTouch(ControllerObject light)
        {
            int position = _lights.FindIndex(obj => obj == light);
            _lightTouchAllowance[position] = true;
        }

        public void RedrawView()
        {
            ManagementView.RedrawView();
        }
        /// <summary>
        /// Position 0 shows the light list and any other position shows the scheduler view; the
        /// tooltip is hidden first in either case.
        /// </summary>
        public void OnMenuItemClicked(int position)
        {
            ManagementView.HideTooltip();
            if (position == 0)
            {
                LightListContainer.Visibility = ViewStates.Visible;
                ManagementView.Visibility = ViewStates.Gone;
            }
            else
            {
                ManagementView.Visibility = ViewStates.Visible;
                LightListContainer.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Forwards the management view's timeline click to parentDelegate, adding this view's
        /// scheduler.
        /// </summary>
        public void OnTimelineClick(EventHandler onSaveClick, Rule ActiveRule = null, EventHandler onDeleteClick = null, EventHandler onEditClick = null)
        {
            parentDelegate?.OnTimelineClick(scheduler, onSaveClick, ActiveRule, onDeleteClick, onEditClick);
        }
    }


    /// <summary>
    /// Binds one row per light: a slider with a percentage for a Dimmer, a switch for an
    /// OnOffSwitch. What a row shows and where its edits go depend on _lightMemState,
    /// _useValuesFromLightMem, currentStatus and noSaveButton.
    /// </summary>
    public class LightsModalAdapter : RecyclerView.Adapter
    {
        Activity _context;
        List<ControllerObject> _lights;
        bool _isTable;
        /// <summary>
        /// Zero-based scene index (0 normal to 3 away) being shown, or -1 for none; set through
        /// ChangeValues.
        /// </summary>
        int _lightMemState = -1;

        /// <summary>
        /// While false, rows show live values whatever _lightMemState holds.
        /// </summary>
        bool _useValuesFromLightMem;
        /// <summary>
        /// Scene number (1 to 4) active when the adapter was created; the scene at index
        /// currentStatus - 1 is shown and edited live.
        /// </summary>
        int currentStatus;

        /// <summary>
        /// When true, slider moves are sent live after a one-second pause, and no scene values are
        /// edited.
        /// </summary>
        bool noSaveButton;
        /// <summary>
        /// Holds the pending delayed dimmer write; it is replaced on each user move and cancelled
        /// when a drag ends or in OnDestroy.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource = null;

        Android.Graphics.Color textColor;
        Android.Graphics.Color themeColor;
        ScreenSizingConfig screenSizingConfig;

        public ILightsModalAdapter parentDelegate;

        public LightsModalAdapter(Activity context, List<ControllerObject> lights, bool isTablet, bool noSaveButton, ThemeHelper ThemeHelper, int currentStatus)
        {
            _lights = lights;
            _context = context;
            _isTable = isTablet;
            this.currentStatus = currentStatus;
            this.noSaveButton = noSaveButton;
            textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            themeColor = new Android.Graphics.Color(ThemeHelper.GetThemeColor());
            ThemeHelper.GetTheme();
            screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
        }

        public void RemoveItems()
        {
            // Replaces the list with a new empty one, so from then on the adapter no longer shares
            // the view's list.
            _lights = new List<ControllerObject>();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Both the mode and the scene index change together, and every row is rebound.
        /// </summary>
        public void ChangeValues(bool useValuesFromLightMem, int lightMemState)
        {
            _useValuesFromLightMem = useValuesFromLightMem;
            _lightMemState = lightMemState;
            NotifyDataSetChanged();
        }

        public override int ItemCount => _lights.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ControllerObject controllerObject = _lights[position];

            LightingHolder lightHolder = holder as LightingHolder;
            if (controllerObject is Dimmer)
            {
                Dimmer dimmer = (Dimmer)controllerObject;
                lightHolder.LightSwitch.Visibility = ViewStates.Gone;
                lightHolder.SliderContainer.Visibility = ViewStates.Visible;
                // Takes this branch when a scene index from 0 to 3 is chosen and isn't the active
                // scene, or whenever scene values are off. Example: with currentStatus 1, index 2
                // (night) shows night's stored value, while index 0 matches scene 1 and falls to
                // the else branch's live value.
                if (((_lightMemState != -1 && _lightMemState < 4) && ((_lightMemState + 1) != currentStatus)) || !_useValuesFromLightMem)
                {
                    // A scene with no stored value falls back to the live value, and a null live
                    // value shows as 0.
                    double? dimmerValue = !_useValuesFromLightMem ? dimmer.ImmediateValue : dimmer.ValueForScene(_lightMemState) ?? dimmer.ImmediateValue;
                    lightHolder.Slider.Progress = dimmerValue == null ? 0 : (int)dimmerValue;
                }
                else
                {
                    lightHolder.Slider.Progress = (int)dimmer.ImmediateValue.GetValueOrDefault();
                }
                lightHolder.Percentage.Text = $"{lightHolder.Slider.Progress}%";
                lightHolder.Percentage.SetTextColor(textColor);
                // The position is kept in the Tag because the handlers are created once per holder
                // and must find the current row's light when an event fires.
                lightHolder.Slider.Tag = position;
                // Tablets show the dimmer's name in the shared title; phones use the title placed
                // beside the slider.
                if (_isTable)
                {
                    lightHolder.Title.Visibility = ViewStates.Visible;
                    lightHolder.SliderTitle.Visibility = ViewStates.Gone;
                    lightHolder.Title.Text = dimmer.FriendlyName;
                }
                else
                {
                    lightHolder.Title.Visibility = ViewStates.Gone;
                    lightHolder.SliderTitle.Visibility = ViewStates.Visible;
                    lightHolder.SliderTitle.Text = dimmer.FriendlyName;
                }

            }
            else if (controllerObject is OnOffSwitch)
            {
                OnOffSwitch light = (OnOffSwitch)controllerObject;
                lightHolder.Title.Visibility = ViewStates.Visible;
                lightHolder.LightSwitch.Visibility = ViewStates.Visible;
                lightHolder.SliderContainer.Visibility = ViewStates.Gone;

                lightHolder.Title.Text = light.FriendlyName;
                lightHolder.LightSwitch.Enabled = light.Enabled;
                if (((_lightMemState != -1 && _lightMemState < 4) && ((_lightMemState + 1) != currentStatus)) || !_useValuesFromLightMem)
                {
                    OnOffSwitchStatus status = _useValuesFromLightMem ? light.ValueForScene(_lightMemState) : light.ImmediateStatus;
                    // A raw scene status of 0 is treated as unset and replaced by the live status.
                    status = (int)status == 0 ? light.ImmediateStatus : status;
                    lightHolder.LightSwitch.Checked = (status != OnOffSwitchStatus.Off && (int)status != 0);
                }
                else
                {
                    OnOffSwitchStatus status = light.ImmediateStatus;
                    lightHolder.LightSwitch.Checked = (status != OnOffSwitchStatus.Off && (int)status != 0);
                }
                lightHolder.LightSwitch.Tag = position;
            }
            lightHolder.Title.SetTextColor(textColor);
            lightHolder.SliderTitle.SetTextColor(textColor);
        }

        /// <summary>
        /// Inflates a row and attaches its slider, touch and switch handlers once per holder. Each
        /// handler reads the row position from the view's Tag when the event fires, so a recycled
        /// holder acts on the row it was last bound to.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int res = _isTable ? Resource.Layout.LightingModalItem : Resource.Layout.LightingModalItemPhone;

            View itemView = LayoutInflater.From(_context).Inflate(res, parent, false);
            LightingHolder lightHolder = new LightingHolder(itemView);

            EventHandler<SeekBar.ProgressChangedEventArgs> ProgressChanged = (object sender, SeekBar.ProgressChangedEventArgs e) =>
            {
                SeekBar seekBar = sender as SeekBar;
                Dimmer dimmer = _lights[(int)seekBar.Tag] as Dimmer;
                // Runs for programmatic changes too, such as Progress set in OnBindViewHolder, so
                // the label always follows the slider.
                lightHolder.Percentage.Text = $"{seekBar.Progress}%";
                if (e.FromUser)
                {
                    if (noSaveButton)
                    {
                        // Each user move cancels the pending write and starts a new one-second
                        // wait, so a value is sent only once the slider rests. Example: moves at 0
                        // ms and 400 ms send nothing until 1400 ms, when Progress is read.
                        // Releasing the slider cancels the wait in StopTracking, which sends the
                        // value at once.
                        Task.Run(async () =>
                        {
                            //need to kill pending thread
                            DisposeCancellationTokenSource();
                            _cancellationTokenSource = new CancellationTokenSource();

                            try
                            {
                                await Task.Delay(1000, _cancellationTokenSource.Token).ConfigureAwait(false);
                            }
                            catch (OperationCanceledException)
                            {
                                // A cancelled wait ends quietly, without sending anything.
                                return;
                            }
                            try
                            {
                                await dimmer.SetAsync(seekBar.Progress).ConfigureAwait(false);
                            }
                            catch (System.Exception ex)
                            {
                                Console.WriteLine(ex.ToString());
                            }
                        }).ConfigureAwait(false);
                    }
                }
            };

            // Stops list refreshes for this light, through parentDelegate, for the length of the
            // drag.
            EventHandler<SeekBar.StartTrackingTouchEventArgs> StartTracking = (object sender, SeekBar.StartTrackingTouchEventArgs e) =>
            {
                int position = (int)((SeekBar)sender).Tag;
                ControllerObject light = _lights[position];
                parentDelegate?.StartTrackingTouch(light);
            };

            EventHandler<SeekBar.StopTrackingTouchEventArgs> StopTracking = (object sender, SeekBar.StopTrackingTouchEventArgs e) =>
            {
                // Cancels any delayed write so only the release value below is sent.
                DisposeCancellationTokenSource();
                SeekBar seekBar = sender as SeekBar;
                int position = (int)seekBar.Tag;
                ControllerObject light = _lights[position];
                parentDelegate?.StopTrackingTouch(light);
                Dimmer dimmer = light as Dimmer;
                try
                {
                    // Edits the stored value when a non-active scene is chosen and saving is
                    // allowed; otherwise the release value goes live. The live write is not
                    // awaited, so only failures raised before it returns reach the catch.
                    if (_lightMemState != -1 && (_lightMemState + 1) != currentStatus && !noSaveButton)
                    {
                        dimmer.SetValueForScene(_lightMemState, seekBar.Progress);
                    }
                    else
                    {
                        dimmer.SetAsync(seekBar.Progress).ConfigureAwait(false);
                    }
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            };

            // On press, the ancestor four levels up is told not to intercept, so a scrolling
            // parent doesn't take over the drag; release gives the gesture back. Which view that
            // is depends on the item layout's nesting. The event is then passed to the slider's
            // own OnTouchEvent so the thumb still moves.
            EventHandler<View.TouchEventArgs> Touch = (object sender, View.TouchEventArgs ev) =>
            {
                switch (ev.Event.Action)
                {
                    case MotionEventActions.Down:
                        ((View)sender).Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                        break;
                    case MotionEventActions.Up:
                        ((View)sender).Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(false);
                        break;
                }
                ((View)sender).OnTouchEvent(ev.Event);
            };

            lightHolder.Slider.ProgressChanged -= ProgressChanged;
            lightHolder.Slider.ProgressChanged += ProgressChanged;
            lightHolder.Slider.Touch -= Touch;
            lightHolder.Slider.Touch += Touch;
            lightHolder.Slider.StartTrackingTouch -= StartTracking;
            lightHolder.Slider.StartTrackingTouch += StartTracking;
            lightHolder.Slider.StopTrackingTouch -= StopTracking;
            lightHolder.Slider.StopTrackingTouch += StopTracking;


            var sliderThumb = ContextCompat.GetDrawable(_context, Resource.Drawable.thumb_new_menu);
            // SrcIn tints the thumb with the theme color while keeping the drawable's shape.
            sliderThumb.SetColorFilter(new Android.Graphics.PorterDuffColorFilter(themeColor, Android.Graphics.PorterDuff.Mode.SrcIn));

            lightHolder.Slider.SetThumb(sliderThumb);
            EventHandler ClickDelegate = (object sender, EventArgs e) =>
            {
                // The switch's position comes from its Tag. Exceptions from any branch below are
                // swallowed without logging.
                int position = (int)((AndroidX.AppCompat.Widget.SwitchCompat)sender).Tag;
                OnOffSwitch light = _lights[position] as OnOffSwitch;
                try
                {
                    // The live toggle flips the live status. A scene's stored value being edited
                    // takes the state the switch shows after the click.
                    if (light.ImmediateStatus != OnOffSwitchStatus.Off)
                    {
                        if (_lightMemState != -1 && (_lightMemState + 1) != currentStatus && !noSaveButton)
                        {
						    light.SetValueForScene(_lightMemState, lightHolder.LightSwitch.Checked ? OnOffSwitchStatus.On : OnOffSwitchStatus.Off);
                        }
                        else
                        {
						    light.TurnOffAsync().ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        if (_lightMemState != -1 && (_lightMemState + 1) != currentStatus && !noSaveButton)
                        {
						    light.SetValueForScene(_lightMemState, lightHolder.LightSwitch.Checked ? OnOffSwitchStatus.On : OnOffSwitchStatus.Off);
                        }
                        else
                        {
						    light.TurnOnAsync().ConfigureAwait(false);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            };

            lightHolder.LightSwitch.Click -= ClickDelegate;
            lightHolder.LightSwitch.Click += ClickDelegate;

            lightHolder.Title.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            lightHolder.SliderTitle.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            lightHolder.Percentage.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);

            return lightHolder;
        }

        /// <summary>
        /// Cancels, disposes and clears the pending delay. An ObjectDisposedException, raised when
        /// the source was already disposed, is ignored.
        /// </summary>
        void DisposeCancellationTokenSource()
        {
            try
            {
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = null;
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Cancels any delayed dimmer write so that none is sent after the view goes away.
        /// </summary>
        public void OnDestroy()
        {
            DisposeCancellationTokenSource();
        }

        class LightingHolder : RecyclerView.ViewHolder
        {
            public RelativeLayout SliderContainer { get; private set; }
            public TextView Title { get; private set; }
            public TextView SliderTitle { get; private set; }
            public SwitchCompat LightSwitch { get; private set; }
            public TextView Percentage { get; private set; }
            public SeekBar Slider { get; private set; }

            /// <summary>
            /// Used for both item layouts, so each must contain all six ids; OnBindViewHolder uses
            /// every one of these views.
            /// </summary>
            public LightingHolder(View view) : base(view)
            {
                SliderContainer = view.FindViewById<RelativeLayout>(Resource.Id.lightPercentageContainer);
                Title = view.FindViewById<TextView>(Resource.Id.lightName);
                SliderTitle = view.FindViewById<TextView>(Resource.Id.sliderName);
                LightSwitch = view.FindViewById<SwitchCompat>(Resource.Id.lightSwitch);
                Percentage = view.FindViewById<TextView>(Resource.Id.lightPercentage);
                Slider = view.FindViewById<SeekBar>(Resource.Id.lightSlider);
            }
        }

    }
}
