/*
 * Shows a house-mode modal with a menu of mode setting types and two lists of per-zone light and
 * heat settings. SetParams must run after construction: it applies theme colours, walks the
 * project's zone tree to fill the two zone-keyed dictionaries, builds the three adapters and
 * subscribes to every collected setting. CurrentMenuValue is the shared state: the menu callback
 * changes it, and the light and heating callbacks use it to pick which setting of a zone to
 * change. OnDestroyView detaches the Update handlers that Subscribe attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;

namespace EvneRex
{
    /// <summary>
    /// The Register attribute gives the class a Java name, so layouts can refer to it; the Context
    /// plus IAttributeSet constructor is the one used in that case.
    /// </summary>
    [Register("com.veltelio.HousemodusModalView")]
    public class HousemodusModalView : RelativeLayout, IHousemodusModalMenuAdapter, IHousemodusModalLightAdapter, IHousemodusModalHeatingAdapter
    {
        private Activity _context;
        private HousemodusModalMenuAdapter _housemodusAdapter;
        private HousemodusModalLightAdapter _housemodusLightsAdapter;
        private HousemodusModalHeatingAdapter _housemodusHeatingAdapter;
        private LinearLayoutManager _lightsLayoutManager;
        private LinearLayoutManager _heatingLayoutManager;
        private HouseModus _housemodus;
        private Project _project;
        private MultiplexingControllerClientManager _client;

        private bool _isTablet;

        /// <summary>
        /// The setting type that is selected in the menu. The light and heating click handlers use
        /// it to choose which of a zone's settings to change.
        /// </summary>
        private ModusSettingType CurrentMenuValue;

        /// <summary>
        /// Zones in insertion order, each with its light settings and depth. The light click
        /// handler indexes the values in enumeration order by position.
        /// </summary>
        private Dictionary<Zone, HouseModusLightSettingsLinkedList> _houseModusLightSettings;
        private Dictionary<Zone, HouseModusHeatSettingsLinkedList> _houseModusHeatSettings;

        [Bind(Resource.Id.housemodus_modal_container)]
        public View Container { get; private set; }

        [Bind(Resource.Id.modal)]
        public ModalView Modal { get; private set; }

        [Bind(Resource.Id.housemodus_modal_list)]
        public RecyclerView MenuList { get; private set; }

        [Bind(Resource.Id.housemodus_modal_lights_list)]
        public RecyclerView LightsList { get; private set; }

        [Bind(Resource.Id.housemodus_modal_lights_container)]
        public View LightsTitleLayout { get; private set; }

        [Bind(Resource.Id.housemodus_modal_heating_list)]
        public RecyclerView HeatingList { get; private set; }

        [Bind(Resource.Id.housemodus_modal_heating_container)]
        public View HeatingTitleLayout { get; private set; }

        [Bind(Resource.Id.housemodus_modal_lights_button)]
        public ImageView LightsExitButton { get; private set; }

        [Bind(Resource.Id.housemodus_modal_heating_button)]
        public ImageView HeatingExitButton { get; private set; }

        [Bind(Resource.Id.housemodus_modal_lights_container_text)]
        public TextView LightsContainerText { get; private set; }

        [Bind(Resource.Id.housemodus_modal_lights_container_image)]
        public ImageView LightsContainerImage { get; private set; }

        [Bind(Resource.Id.housemodus_modal_heating_container_text)]
        public TextView HeatingContainerText { get; private set; }

        [Bind(Resource.Id.housemodus_modal_heating_container_image)]
        public ImageView HeatingContainerImage { get; private set; }


        /// <summary>
        /// Every constructor calls Initialize, so the view is set up however it was created.
        /// </summary>
        public HousemodusModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public HousemodusModalView(Context context, IAttributeSet attrs) :
                base(context, attrs)
        {
            Initialize(context);
        }

        public HousemodusModalView(Context context, IAttributeSet attrs, int defStyle) :
                base(context, attrs, defStyle)
        {

            Initialize(context);
        }

        /// <summary>
        /// Inflates the tablet or phone layout and sets up the lists, the empty dictionaries and,
        /// on phones only, the collapse toggles. Theme colours and data come later, from SetParams.
        /// </summary>
        private void Initialize(Context context)
        {
            _isTablet = ScreenHelper.IsTablet;
            var viewId = _isTablet
                            ? Resource.Layout.housemodus_modalview_tablet
                            : Resource.Layout.housemodus_modalview;
            // The layout has to be inflated into this view before the bindings are set up, because
            // the bound properties look up views inside it.
            Inflate(context, viewId, this);

            Utils.InitializeBindings(this);

            // Tablets show the menu as a vertical list. Phones show it as a horizontal strip above
            // the lights and heating sections.
            var layoutManager = _isTablet ? new LinearLayoutManager(context) : new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
            MenuList.SetLayoutManager(layoutManager);

            _lightsLayoutManager = new LinearLayoutManager(context);
            LightsList.SetLayoutManager(_lightsLayoutManager);

            _heatingLayoutManager = new LinearLayoutManager(context);
            HeatingList.SetLayoutManager(_heatingLayoutManager);

            _houseModusLightSettings = new Dictionary<Zone, HouseModusLightSettingsLinkedList>();
            _houseModusHeatSettings = new Dictionary<Zone, HouseModusHeatSettingsLinkedList>();

            // Only the phone layout lets the user collapse sections. Each button toggles its list
            // between Gone and Visible and switches its icon to match: minus while the list is
            // shown, plus while it is hidden.
            if (!_isTablet)
            {
                LightsExitButton.Click += (sender, e) =>
                {
                    if (LightsList.Visibility == ViewStates.Gone)
                    {
                        LightsList.Visibility = ViewStates.Visible;
                        LightsExitButton.SetImageResource(Resource.Drawable.minus);
                    }
                    else
                    {
                        LightsList.Visibility = ViewStates.Gone;
                        LightsExitButton.SetImageResource(Resource.Drawable.plus);
                    }
                };

                HeatingExitButton.Click += (sender, e) =>
                {
                    if (HeatingList.Visibility == ViewStates.Gone)
                    {
                        HeatingList.Visibility = ViewStates.Visible;
                        HeatingExitButton.SetImageResource(Resource.Drawable.minus);
                    }
                    else
                    {
                        HeatingList.Visibility = ViewStates.Gone;
                        HeatingExitButton.SetImageResource(Resource.Drawable.plus);
                    }
                };
            }

            // Both section titles use the title size taken from the screen sizing config, in
            // scale-independent pixels.
            var sizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
            LightsContainerText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Title);
            HeatingContainerText.SetTextSize(ComplexUnitType.Sp, sizingConfig.Title);
        }

        /// <summary>
        /// Binds the modal to one house mode and must be called once before the view is used. It
        /// sets colours, builds the menu, light and heating adapters from the parsed zone settings,
        /// then subscribes. The menu starts selected at the position of the house mode's current
        /// ImmediateStatus.
        /// </summary>
        public void SetParams(HouseModus housemodus, EventHandler onExitClick, Activity activity, MultiplexingControllerClientManager client, Project project, ThemeHelper ThemeHelper)
        {
            _client = client;
            _project = project;
            // The activity is kept so that later callbacks can post work to the UI thread through
            // it.
            _context = activity;
            _housemodus = housemodus;
            Modal.SetParams(ThemeHelper, _context.GetString(Resource.String.housemodus), Resource.Drawable.housemodus, onExitClick, null);

            var textColor = new Color(ThemeHelper.GetTextColor());
            var themeColor = new Color(ThemeHelper.GetThemeColor());
            Container.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundColor()));
            MenuList.SetBackgroundColor(new Color(ThemeHelper.GetModalZoneBackgroundColor(!_isTablet)));
            LightsContainerText.SetTextColor(textColor);
            HeatingContainerText.SetTextColor(textColor);
            LightsContainerImage.SetColorFilter(textColor);
            HeatingContainerImage.SetColorFilter(textColor);

            // On phones these calls come after the generic colours above and replace them. In the
            // dark theme the menu and container both get the light slider reference colour, and
            // the modal gets its dark background.
            if (!_isTablet)
            {
                if (ThemeHelper.IsDarkTheme()) 
                { 
                    MenuList.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.light_theme_reference_color_slider)));
                    Container.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.light_theme_reference_color_slider)));
                    Modal.SetDarkBackground();
                }
                else
                {
                    MenuList.SetBackgroundColor(new Color(ThemeHelper.GetModalZoneBackgroundColor(true)));
                }
                LightsTitleLayout.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundSecondaryColor()));
                HeatingTitleLayout.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundSecondaryColor()));
                LightsExitButton.SetColorFilter(themeColor);
                HeatingExitButton.SetColorFilter(themeColor);
            }

            _housemodusAdapter = new HousemodusModalMenuAdapter(activity, ThemeHelper);
            // The mode's current ImmediateStatus becomes the starting setting type. It sets both
            // the selected menu row and the column the two lists first show.
            var modusSettingsType = HousemodusHelper.ConvertToSettingsType(housemodus.ImmediateStatus);
            _housemodusAdapter.SetSelectedIndex(HousemodusHelper.GetSettingsTypePosition(modusSettingsType));
            _housemodusAdapter.parentDelegate = this;
            MenuList.SetAdapter(_housemodusAdapter);

            // The dictionary has to be filled before the adapter is created, because the adapter
            // receives it here. An empty result hides the whole lights section title.
            ParseHouseModusLightSettings();
            _housemodusLightsAdapter = new HousemodusModalLightAdapter(activity, _houseModusLightSettings, modusSettingsType, ThemeHelper);
            _housemodusLightsAdapter.parentDelegate = this;
            LightsList.SetAdapter(_housemodusLightsAdapter);
            if(!_houseModusLightSettings.Any())
            {
                LightsTitleLayout.Visibility = ViewStates.Gone;
            }

            ParseHouseModusHeatSettings();
            _housemodusHeatingAdapter = new HousemodusModalHeatingAdapter(activity, _houseModusHeatSettings, modusSettingsType, ThemeHelper);
            _housemodusHeatingAdapter.parentDelegate = this;
            HeatingList.SetAdapter(_housemodusHeatingAdapter);
            if (!_houseModusHeatSettings.Any())
            {
                HeatingTitleLayout.Visibility = ViewStates.Gone;
            }

            // NestedScrollingEnabled is only available from API 21. Turning it off makes both
            // lists scroll together with the surrounding container rather than on their own.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                LightsList.NestedScrollingEnabled = false;
                HeatingList.NestedScrollingEnabled = false;
            }

            // Subscribe runs after both parse steps, so it reaches every setting placed in the
            // dictionaries.
            Subscribe();
            CurrentMenuValue = HousemodusHelper.ConvertToSettingsType(_housemodus.ImmediateStatus);

            // The current setting type is applied again to all three adapters. This is posted to
            // the UI thread so that the adapter updates run there.
            _context.RunOnUiThread(() =>
            {
                _housemodusAdapter.SetSelectedIndex(HousemodusHelper.GetSettingsTypePosition(CurrentMenuValue));
                _housemodusLightsAdapter.SetSelectedMenuValue(CurrentMenuValue);
                _housemodusHeatingAdapter.SetSelectedMenuValue(CurrentMenuValue);
            });
        }

        #region delegates

        /// <summary>
        /// Called by the menu adapter. It maps the row position to a setting type, stores it as
        /// CurrentMenuValue and tells both lists to show that type's column.
        /// </summary>
        public void OnMenuItemClicked(int position)
        {
            this.CurrentMenuValue = HousemodusHelper.GetHouseModusSettingsType(position);
            _housemodusLightsAdapter.SetSelectedMenuValue(CurrentMenuValue);
            _housemodusHeatingAdapter.SetSelectedMenuValue(CurrentMenuValue);
        }

        /// <summary>
        /// zonePosition is used as an index into the dictionary values in enumeration order. From
        /// that zone's settings it takes the one whose ModusSettingType equals CurrentMenuValue.
        /// </summary>
        public void OnLightItemClicked(int zonePosition, Veltelio.LightModusSettingStatus immediateValue)
        {
            var houseModusSetting = _houseModusLightSettings.Values.ToList()[zonePosition].HouseModusLightSettingsList.FirstOrDefault(o => o.ModusSettingType == CurrentMenuValue);
            // A request is sent only when the current status is known and differs from the one
            // clicked, so a repeated click on the same value does nothing. SetAsync is not
            // awaited; its result comes back through the Update event.
            if (houseModusSetting.ImmediateStatus != Veltelio.LightModusSettingStatus.Unknown && houseModusSetting.ImmediateStatus != immediateValue)
            {
                houseModusSetting.SetAsync(immediateValue).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same as the light handler, but it uses the heat dictionary and heat statuses.
        /// </summary>
        public void OnHeatingItemClicked(int zonePosition, Veltelio.HeatModusSettingStatus immediateValue)
        {
            var houseModusSetting = _houseModusHeatSettings.Values.ToList()[zonePosition].HouseModusHeatSettingsList.FirstOrDefault(o => o.ModusSettingType == CurrentMenuValue);
            if (houseModusSetting.ImmediateStatus != Veltelio.HeatModusSettingStatus.Unknown && houseModusSetting.ImmediateStatus != immediateValue)
            {
                houseModusSetting.SetAsync(immediateValue).ConfigureAwait(false);
            }
        }
        #endregion

        /// <summary>
        /// Detaches the Update handlers. Registration with the client is not undone here.
        /// </summary>
        public void OnDestroyView()
        {
            UnSubscribe();
        }

        /// <summary>
        /// For each collected setting, the matching Update handler is attached and the setting is
        /// registered with the client. When no client was passed, only the handlers are attached.
        /// The registration tasks are not awaited.
        /// </summary>
        private void Subscribe()
        {
            foreach (var zone in _houseModusLightSettings)
            {
                foreach (var setting in zone.Value.HouseModusLightSettingsList)
                {
                    setting.Update += OnUpdateLightSettings;
                    _client?.RegisterAndSubscribeToObjectAsync(setting, false).ConfigureAwait(false);
                }
            }
            foreach (var zone in _houseModusHeatSettings)
            {
                foreach (var setting in zone.Value.HouseModusHeatSettingsList)
                {
                    setting.Update += OnUpdateHeatSettings;
                    _client?.RegisterAndSubscribeToObjectAsync(setting, false).ConfigureAwait(false);
                }
            }
        }

        private void UnSubscribe()
        {
            foreach (var zone in _houseModusLightSettings)
            {
                foreach (var setting in zone.Value.HouseModusLightSettingsList)
                {
                    setting.Update -= OnUpdateLightSettings;
                }
            }
            foreach (var zone in _houseModusHeatSettings)
            {
                foreach (var setting in zone.Value.HouseModusHeatSettingsList)
                {
                    setting.Update -= OnUpdateHeatSettings;
                }
            }
        }

        /// <summary>
        /// A change to any light setting refreshes the whole lights list. The refresh is posted
        /// through RunOnUiThread so NotifyDataSetChanged runs on the UI thread whatever thread
        /// raised Update.
        /// </summary>
        private void OnUpdateLightSettings(object sender, UpdateEventArgs e)
        {
            _context.RunOnUiThread(() =>
            {
                _housemodusLightsAdapter.NotifyDataSetChanged();
            });
        }

        private void OnUpdateHeatSettings(object sender, UpdateEventArgs e)
        {
            _context.RunOnUiThread(() =>
            {
                _housemodusHeatingAdapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Starts from the direct children of the project zone that hold light settings. A child
        /// with a RoomLightModus is added at level 0; every child is then searched at level 1. If
        /// the child has no modus, the search may add it later as a parent header.
        /// </summary>
        private void ParseHouseModusLightSettings()
        {
            // Zones are compared by reference here. Each match is paired with its settings list,
            // which is the list later handed to the adapter.
            var zones = _project.Zones
            .Where(z => z.Value != _project.Zone && z.Value.Parent == _project.Zone &&
                        z.Value.ControllerObjects.Any(o => o is Veltelio.HouseModusLightSetting))
            .Select(p => new KeyValuePair<Veltelio.Zone, List<Veltelio.HouseModusLightSetting>>(
                        p.Value, p.Value.ControllerObjects.OfType<Veltelio.HouseModusLightSetting>().ToList()))
            .Where(p => p.Value.Count > 0);

            foreach (var zone in zones)
            {
                bool hasLightModus = zone.Key.ControllerObjects.Any(o => o is Veltelio.RoomLightModus);
                if(hasLightModus)
                {
                    // The indexer assigns, so adding a zone that is already present replaces its
                    // entry and never adds a duplicate.
                    _houseModusLightSettings[zone.Key] = new HouseModusLightSettingsLinkedList(0, zone.Value);
                }
                ParseHouseModusLightSettingsForNode(zone.Key.Children, 1, !hasLightModus, zone.Value, zone.Key);
            }
        }

        /// <summary>
        /// Recursively adds the descendants that have light settings and a RoomLightModus, each at
        /// its depth. Example: top-level zone A has settings but no modus, so it is skipped and
        /// called here with level 1 and addParentIfHasAny true. If its child B has a modus, A is
        /// added first at level 0 with HideDropdown true, then B at level 1.
        /// </summary>
        private void ParseHouseModusLightSettingsForNode(IEnumerable<Veltelio.Zone> zones, int level, bool addParentIfHasAny, List<Veltelio.HouseModusLightSetting> parentSettings, Veltelio.Zone parentZone)
        {
            // An empty or null child list ends this branch of the recursion.
            if (zones == null || zones.Count() == 0)
            {
                return;
            }
            // firstZone turns false when any matching subzone with children is reached, whether or
            // not that subzone has a modus. After that, a later sibling can no longer add the
            // parent header.
            var firstZone = true;
            var subZones = zones.Where(z => z != _project.Zone && z.ControllerObjects.Any(o => o is Veltelio.HouseModusLightSetting))
            .Select(p => new KeyValuePair<Veltelio.Zone, List<Veltelio.HouseModusLightSetting>>(
                        p, p.ControllerObjects.OfType<Veltelio.HouseModusLightSetting>().ToList()))
            .Where(p => p.Value.Count > 0);

            foreach (var zone in subZones)
            {
                bool hasLightModus = zone.Key.ControllerObjects.Any(o => o is Veltelio.RoomLightModus);
                if (hasLightModus)
                {
                    if (addParentIfHasAny && firstZone)
                    {
                        // The parent gets the level one above this one and its own settings list.
                        // HideDropdown marks it as a header that is only there because a
                        // descendant qualifies.
                        var parentSetting = new HouseModusLightSettingsLinkedList(level - 1, parentSettings);
                        parentSetting.HideDropdown = true;
                        _houseModusLightSettings[parentZone] = parentSetting;
                    }
                    _houseModusLightSettings[zone.Key] = new HouseModusLightSettingsLinkedList(level, zone.Value);
                }
                // The search goes deeper only where children exist. The child call can add this
                // zone as a header only when this zone had no modus of its own.
                if (zone.Key.Children != null && zone.Key.Children.Count() != 0)
                {
                    firstZone = false;
                    ParseHouseModusLightSettingsForNode(zone.Key.Children, level + 1, !hasLightModus, zone.Value, zone.Key);
                }
            }
        }

        /// <summary>
        /// Works like the light parse, but for heat settings. A zone counts when it holds a
        /// ThermostatModus or a HouseThermostatModus, and zones are matched by Id rather than by
        /// reference. It returns early when the project has no zones.
        /// </summary>
        private void ParseHouseModusHeatSettings()
        {
            var zones = _project.Zones;
            if(zones == null || zones.Count() == 0)
            {
                return;
            }

            // Only direct children of the project zone (Parent.Id equals the project zone's Id)
            // that hold heat settings are taken as roots.
            var subZonesWithHouseModusSetting = zones.Where(z => z.Value.Id != _project.Zone.Id
                                                    && z.Value.Parent.Id == _project.Zone.Id
                                                    && z.Value.ControllerObjects.Any(o => o is Veltelio.HouseModusHeatSetting))
                .Select(p => new KeyValuePair<Zone, List<Veltelio.HouseModusHeatSetting>>(p.Value,
                                                        p.Value.ControllerObjects.OfType<Veltelio.HouseModusHeatSetting>().ToList()))
                .Where(p => 0 < p.Value.Count);

            foreach (var zone in subZonesWithHouseModusSetting)
            {
                var hasThermostat = zone.Key.ControllerObjects.Any(o => o is Veltelio.ThermostatModus || o is Veltelio.HouseThermostatModus);
                if (hasThermostat)
                {
                    _houseModusHeatSettings[zone.Key] = new HouseModusHeatSettingsLinkedList(0, zone.Value);
                }
                ParseHouseModusHeatSettingsForNode(zone.Key.Children, 1, !hasThermostat, zone.Value, zone.Key);
            }
        }

        /// <summary>
        /// The heat version of the recursive walk, with the same rule for levels, parent headers
        /// and firstZone. Example: a floor without a thermostat whose first room has a
        /// ThermostatModus produces the floor at level 0 as a header with the dropdown hidden, then
        /// the room at level 1.
        /// </summary>
        private void ParseHouseModusHeatSettingsForNode(IEnumerable<Veltelio.Zone> zones, int level, bool addParentIfHasAny, List<Veltelio.HouseModusHeatSetting> parentSettings, Veltelio.Zone parentZone)
        {
            if(zones == null || zones.Count() == 0)
            {
                return;
            }

            var firstZone = true;
            var subZones = zones.Where(z => z != _project.Zone && z.ControllerObjects.Any(o => o is Veltelio.HouseModusHeatSetting))
                .Select(p => new KeyValuePair<Zone, List<Veltelio.HouseModusHeatSetting>>(p, 
                                                        p.ControllerObjects.OfType<Veltelio.HouseModusHeatSetting>().ToList()))
                .Where(p => 0 < p.Value.Count);

            foreach (var zone in subZones)
            {
                var hasThermostat = zone.Key.ControllerObjects.Any(o => o is Veltelio.ThermostatModus || o is Veltelio.HouseThermostatModus);
                if (hasThermostat)
                {
                    if (addParentIfHasAny && firstZone)
                    {
                        // The header keeps the parent's own heat settings list, so the adapter
                        // still has the parent's settings for it.
                        var parentSetting = new HouseModusHeatSettingsLinkedList(level - 1, parentSettings);
                        parentSetting.HideDropdown = true;
                        _houseModusHeatSettings[parentZone] = parentSetting;
                    }
                    _houseModusHeatSettings[zone.Key] = new HouseModusHeatSettingsLinkedList(level, zone.Value);
                }
                if (zone.Key.Children != null && zone.Key.Children.Count() != 0)
                {
                    firstZone = false;
                    ParseHouseModusHeatSettingsForNode(zone.Key.Children, level + 1, !hasThermostat, zone.Value, zone.Key);
                }
            }
        }
    }

    /// <summary>
    /// One light-list row: a zone's light settings with its depth in the zone tree. HideDropdown is
    /// set only on zones added as headers for a qualifying descendant.
    /// </summary>
    public class HouseModusLightSettingsLinkedList
    {
        public int Level { get; set; }
        public bool HideDropdown { get; set; }
        public List<Veltelio.HouseModusLightSetting> HouseModusLightSettingsList { get; set; }

        /// <summary>
        /// Keeps the passed list itself, so the adapter uses the same setting objects that
        /// Subscribe listens to.
        /// </summary>
        public HouseModusLightSettingsLinkedList(int _level, List<Veltelio.HouseModusLightSetting> _houseModusLightSettingsList)
        {
            Level = _level;
            HouseModusLightSettingsList = _houseModusLightSettingsList;
        }
    }

    /// <summary>
    /// One heating-list row: a zone's heat settings with its depth in the zone tree. HideDropdown
    /// is set only on header zones added for a qualifying descendant.
    /// </summary>
    public class HouseModusHeatSettingsLinkedList
    {
        public int Level { get; set; }
        public bool HideDropdown { get; set; }
        public List<Veltelio.HouseModusHeatSetting> HouseModusHeatSettingsList { get; set; }

        /// <summary>
        /// Stores the list it is given, not a copy, so these are the same settings whose Update
        /// events refresh the heating list.
        /// </summary>
        public HouseModusHeatSettingsLinkedList(int _level, List<Veltelio.HouseModusHeatSetting> _houseModusHeatSettingsList)
        {
            Level = _level;
            HouseModusHeatSettingsList = _houseModusHeatSettingsList;
        }
    }
}
