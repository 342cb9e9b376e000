/*
 * Shows a room's lighting as a card tile with a row of light-mode buttons from LightsAdapter,
 * separate all-on and all-off buttons, and, on tablets, a large icon with the mode name. SetParams
 * must run before any click, because it supplies the RoomLightModus, builds the adapter and wires
 * the card. User choices go out through OnLightClick as RoomLightModus commands. Status pushed
 * back through RoomLightModus.Update is moved to the UI thread and redraws the row selection, the
 * buttons and the tablet image. OnDestroyView detaches that status handler.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using System.Collections.Generic;
using Android.App;
using System.Linq;
using Android.Views.Animations;
using Color = Android.Graphics.Color;
using R = EvneRex.Resource.Id;
using System;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using EvneRex.Views;
using Veltelio;
using Console = System.Console;
using TimeUnit = Java.Util.Concurrent.TimeUnit;

namespace EvneRex
{
    public class LightingView : RelativeLayout, ILightsAdapter, IDestroyable
    {
        /// <summary>
        /// Kept lowercase because each comparison against them lowercases the other side first; the
        /// ON and OFF buttons pass these as their action titles.
        /// </summary>
        const string ALL_OFF = "alloff";
        const string ALL_ON = "allon";

        [Bind(R.LightsCard)]
        public CardView Card { get; private set; }

        [Bind(R.LightsImageContainer)]
        public LinearLayout ImageContainer { get; private set; }

        [Bind(R.LightsMainImage)]
        public ImageView MainImage { get; private set; }

        [Bind(R.LightsModusText)]
        public TextView ModusText { get; private set; }

        [Bind(R.LightsContainer)]
        public LinearLayout LightsContainer { get; private set; }

        [Bind(R.LightsList)]
        public RecyclerView LightsList { get; private set; }

        [Bind(R.LightsCellOnOffContainer)]
        public LinearLayout OnOffContainer { get; private set; }

        [Bind(R.LightsOn)]
        public EvneRex.Views.HorizontalButtonView ButtonOn { get; private set; }

        [Bind(R.LightsOff)]
        public EvneRex.Views.HorizontalButtonView ButtonOff { get; private set; }

        /// <summary>
        /// Mode titles in display order. A title's index here also picks its icon in _icons and its
        /// cell position in the adapter, so the two lists must line up.
        /// </summary>
        List<string> _actions = new List<string>();
        List<ControllerObject> _lights = new List<ControllerObject>();

        private Activity _context;
        private LightsAdapter _lightsAdapter;
        private LinearLayoutManager _linearManager;
        private RoomLightModus _roomLightModus;
        private Veltelio.LightScheduler _lightScheduler;
        private bool _isTablet;
        private List<int> _icons;
        private CellConfig _config;
        private bool _onlyOff;

        internal ILightingView ParentDelegate;

        public LightingView(Context context) : base(context)
        {
            Initialize(context);
        }

        public LightingView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public LightingView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        /// <summary>
        /// Shared by all three constructors. The context must be an Activity, since _context is
        /// used for RunOnUiThread and resource lookups; any other Context leaves it null.
        /// </summary>
        private void Initialize(Context context)
        {
            // Inflating first puts the layout's views in place before the bound properties below
            // are used.
            Inflate(context, Resource.Layout.LightingView, this);
            
            Utils.InitializeBindings(this);
            _context = context as Activity;

            _linearManager = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
            LightsList.SetLayoutManager(_linearManager);

            ButtonOn.Click += OnButtonOnClick;
            ButtonOff.Click += OnButtonOffClick;

            _config = ScreenHelper.PopulateCellConfig(_context);
            var verticalButtonSize = ScreenHelper.GetNamedButtonSize(_config, context);

            // Uses the same cell config and size call as the adapter's mode buttons, so the on/off
            // pair matches the row's height.
            ButtonOn.LayoutParameters.Height = verticalButtonSize;
            ButtonOn.RequestLayout();

            ButtonOff.LayoutParameters.Height = verticalButtonSize;
            ButtonOff.RequestLayout();

            _isTablet = ScreenHelper.IsTablet;
            // Phones hide the large image area; tablets tint it with the loadingStop colour until
            // SetParams applies the theme colour.
            if (!_isTablet)
            {
                ImageContainer.Visibility = ViewStates.Gone;
            }
            else
            {
                MainImage?.SetColorFilter(new Color(ContextCompat.GetColor(_context, Resource.Color.loadingStop)));
            }

            // Entry i is the icon for the mode at index i of the actions list, so the actions list
            // can hold at most four titles.
            _icons = new List<int>
            {
                Resource.Drawable.ic_lights_normal,
                Resource.Drawable.ic_lights_dimmed,
                Resource.Drawable.ic_lights_night,
                Resource.Drawable.ic_lights_away
            };

            var size = ScreenHelper.PopulateScreenSizingConfig(context);
            ModusText.SetTextSize(Android.Util.ComplexUnitType.Sp, (float) size.SubTitle);
        }

        /// <summary>
        /// Click handlers use the mode object and adapter set here, so this has to run first. The
        /// lights list only decides whether the card can expand, and onlyOff reduces the tile to
        /// the OFF button.
        /// </summary>
        public void SetParams(List<ControllerObject> lights, List<string> actions, RoomLightModus roomLightModus, Veltelio.LightScheduler lightScheduler, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper, bool onlyOff)
        {
            _actions = actions;
            _lights = lights;
            _onlyOff = onlyOff;
            _roomLightModus = roomLightModus;
            _lightScheduler = lightScheduler;

            SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));
            var themeColor = new Color(ThemeHelper.GetThemeColor());
            MainImage?.SetColorFilter(themeColor);
            ModusText.SetTextColor(themeColor);

            ButtonOn.SetWhiteTheme();
            ButtonOn.SetParams(_context.GetString(Resource.String.modus_normal_switch), ThemeHelper, Resource.Drawable.ic_lights_on);

            ButtonOff.SetWhiteTheme();
            ButtonOff.SetParams(_context.GetString(Resource.String.modus_away_switch), ThemeHelper, Resource.Drawable.ic_lights_off);

            _lightsAdapter = new LightsAdapter(_context, actions, _icons, ThemeHelper);
            _lightsAdapter.parentDelegate = this;
            LightsList.SetAdapter(_lightsAdapter);
            _lightsAdapter.SetParams(actions, roomLightModus);

            // This margin is the value the adapter subtracts twice from the screen width, so the
            // list's side padding matches the width given to its cells. The outer edges of the
            // on/off pair get double padding; in onlyOff mode the lone OFF button gets double on
            // both sides.
            var margins = ScreenHelper.GetButtonMargin(_config, _context, 4);

            LightsList.SetPadding(margins, 0, margins, 0);
            ButtonOn.SetPadding(margins*2, 0, margins, 0);
            ButtonOff.SetPadding(_onlyOff ? margins*2 : margins, 0, margins*2, 0);

            if (onlyOff)
            {
                // 70 dp converted to pixels for the current density, e.g. 140 px at density 2.0,
                // narrows the lone OFF button from both sides.
                var padding = (int)TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 70f, _context.Resources.DisplayMetrics);
                OnOffContainer.SetPadding(padding, 0, padding, 0);
                
                if (_isTablet)
                {
                    ImageContainer.Visibility = ViewStates.Gone;
                    LightsContainer.Visibility = ViewStates.Gone;
                }
                else
                {
                    LightsContainer.Visibility = ViewStates.Gone;
                }

                ButtonOn.Visibility = ViewStates.Gone;
                ButtonOff.Visibility = ViewStates.Visible;
            }

            // The expand action is wired only when there is at least one light; with an empty list
            // the card gets no settings handler.
            if (lights.Any())
            {
                Card.SetSettings(OnExpandClick);
            }

            Card.SetParams(_context.GetString(Resource.String.tile_lights), ThemeHelper, Resource.Drawable.ic_lights_card);

            // Deferred 200 ms. The first call draws the current ImmediateStatus before any push
            // arrives; then the handler is attached and the object is registered with the client.
            // With a null client the handler is still attached but no subscription is made.
            PostDelayed(() =>
            {
                OnUpdateRoomLightModus(null, new UpdateEventArgs());
                _roomLightModus.Update += OnUpdateRoomLightModus;
                client?.RegisterAndSubscribeToObjectAsync(_roomLightModus);
            }, 200);
        }

        /// <summary>
        /// Does nothing if SetParams never set the mode object.
        /// </summary>
        public void OnDestroyView()
        {
            if (_roomLightModus != null)
            {
                _roomLightModus.Update -= OnUpdateRoomLightModus;
            }
        }

        /// <summary>
        /// Called by the adapter and by the ON/OFF handlers. Titles match case-insensitively, and
        /// unknown titles send no command. The async commands are started but not awaited, so the
        /// tablet preview below changes at once.
        /// </summary>
        public void OnLightClick(string actionTitle)
        {
            switch (actionTitle.ToLower())
            {
                case "normal":
                    _roomLightModus.NormalAsync();
                    break;
                case "dimmed":
                    _roomLightModus.DimmedAsync();
                    break;
                case "night":
                    _roomLightModus.NightAsync();
                    break;
                case "away":
                    _roomLightModus.AwayAsync();
                    break;
                case ALL_ON:
                    _roomLightModus.AllOnAsync();
                    break;
                case ALL_OFF:
                    _roomLightModus.AllOffAsync();
                    break;
            }

            if (_isTablet)
            {
                // A title found in _actions shows its icon and localized name; otherwise both are
                // cleared, and for ALL_ON/ALL_OFF the button handlers then overwrite them.
                var index = _actions.FindIndex(x => x.ToLower() == actionTitle.ToLower());
                if (index != -1)
                {
                    MainImage.SetImageResource(_icons[index]);
                    ModusText.Text = GetLocalizedAction(actionTitle);
                }
                else
                {
                    MainImage.SetImageBitmap(null);
                    ModusText.Text = "";
                }
            }
        }

        /// <summary>
        /// Maps a mode title to a string resource name and loads it: "Night" becomes night_lamp,
        /// "allon" becomes all_on and "alloff" becomes all_off, while any other title is only
        /// lowercased, e.g. "Dimmed" becomes dimmed. The identifier found by name goes straight to
        /// GetString, so a matching string resource must exist.
        /// </summary>
        private string GetLocalizedAction(string actionTitle)
        {
            var lowerActionTitle = actionTitle.ToLower();
            switch (lowerActionTitle)
            {
                case "night":
                    lowerActionTitle = "night_lamp";
                    break;
                case ALL_ON:
                    lowerActionTitle = "all_on";
                    break;
                case ALL_OFF:
                    lowerActionTitle = "all_off";
                    break;
            }

            var resourceId = _context.Resources.GetIdentifier(lowerActionTitle, "string", _context.PackageName);
            return _context.Resources.GetString(resourceId);
        }

        /// <summary>
        /// Update handler that may be raised off the UI thread. The status is read first, and each
        /// view change then runs inside RunOnUiThread. Unlike OnLightClick, the _actions lookup is
        /// case-sensitive, so titles must equal the status's string form exactly. No match gives
        /// -1, which clears the adapter's selection.
        /// </summary>
        private void OnUpdateRoomLightModus(object sender, UpdateEventArgs e)
        {
            var status = _roomLightModus.ImmediateStatus;
            _context.RunOnUiThread(() =>
            {
                // Update horizontal list
                var index = _actions.FindIndex(x => x == status.ToString());
                _lightsAdapter.SetSelectedValue(index);

                // Update image and modus text
                if (_isTablet)
                {
                    if (index != -1)
                    {
                        MainImage?.SetImageResource(_icons[index]);
                        ModusText.Text = GetLocalizedAction(status.ToString());
                    }
                    else
                    {
                        MainImage?.SetImageBitmap(null);
                        ModusText.Text = "";
                    }
                }

                // Both buttons are reset first. Only an all-on or all-off status then marks one of
                // them, and that branch also replaces the icon and text chosen above.
                ButtonOff.Unselect();
                ButtonOn.Unselect();

                // Update the on and off buttons
                if (status.ToString().ToLower() == ALL_ON)
                {
                    ButtonOn.Unselect(true);
                    MainImage?.SetImageResource(Resource.Drawable.ic_lights_on);
                    ModusText.SetText(Resource.String.modus_normal_switch);
                }
                else if (status.ToString().ToLower() == ALL_OFF)
                {
                    ButtonOff.Unselect(true);
                    MainImage?.SetImageResource(Resource.Drawable.ic_lights_off);
                    ModusText.SetText(Resource.String.modus_away_switch);
                }
            });
        }

        /// <summary>
        /// The button states are set before the command for immediate feedback; all-on is not a row
        /// mode, so the row's selection is then cleared with -1.
        /// </summary>
        public void OnButtonOnClick(object sender, EventArgs e)
        {
            ButtonOff.Unselect();
            ButtonOn.Unselect(true);
            OnLightClick(ALL_ON);

            _context.RunOnUiThread(() =>
            {
                _lightsAdapter.SetSelectedValue(-1);

                if (_isTablet)
                {
                    MainImage.SetImageResource(Resource.Drawable.ic_lights_on);
                    ModusText.SetText(Resource.String.modus_normal_switch);
                }
            });
        }

        public void OnButtonOffClick(object sender, EventArgs e)
        {
            ButtonOff.Unselect(true);
            ButtonOn.Unselect();
            OnLightClick(ALL_OFF);

            _context.RunOnUiThread(() =>
            {
                _lightsAdapter.SetSelectedValue(-1);

                if (_isTablet)
                {
                    MainImage.SetImageResource(Resource.Drawable.ic_lights_off);
                    ModusText.SetText(Resource.String.modus_away_switch);
                }
            });
        }
        
        /// <summary>
        /// Passes the full lights list, the mode object and the scheduler to the parent; the last
        /// argument is always false from here.
        /// </summary>
        public void OnExpandClick(object sender, EventArgs e)
        {
            ParentDelegate?.OnLightsExpandClick(_lights, _roomLightModus, _lightScheduler, new Java.Lang.Boolean(false));
        }
    }
}
