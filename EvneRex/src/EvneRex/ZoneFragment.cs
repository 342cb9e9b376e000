/*
 * Builds the tile dashboard for one zone inside a scrollable grid. It first resolves the shared
 * controller client, project and token. Then, once the view exists or RedrawViews is called, it
 * posts a single pass that fills the grid with tiles, one builder method per tile kind. Each
 * builder looks up controller objects of one type in the zone, reuses the tile view cached for
 * that zone id in _tileViews or creates one, configures it, and passes it to SetViewToGrid.
 * SetViewToGrid lays out cells left to right and row by row through the shared
 * _gridRow/_gridColumn cursor. Expand and settings clicks from the tiles are forwarded to
 * zonesDelegate, and the subscriptions the builders open are released in CallViewOnDestroy, which
 * runs when the view is destroyed and before every redraw.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using EvneRex.Views;
using System;
using System.Collections.Generic;
using Android.Graphics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using Bumptech.Glide.Load.Engine;
using System.Diagnostics;
using Xamarin.Essentials;
using Android.Util;

namespace EvneRex
{
    /// <summary>
    /// The fragment implements the callback interfaces of its tile views, so each builder can set a
    /// tile's ParentDelegate (or parentDelegate) to this fragment. The matching On…Click methods
    /// mostly just pass their arguments on to zonesDelegate.
    /// </summary>
    class ZoneFragment : AndroidX.Fragment.App.Fragment, IEventView, IStatusView, ILightingView, ICameraView, IHousemodusView, IHeatingView, IHeatingmodusView, IHeatingPumpView, IBlindsView, IWeatherView, ICalendarView, IMacroView
    {
        #region Fields
        /// <summary>
        /// Request code passed to ActivityCompat.RequestPermissions when the background image needs
        /// storage access. The permission result comes back to the hosting activity tagged with
        /// this value.
        /// </summary>
        public const int PERMISSIONS_REQUEST_EXTERNAL_STORAGE = 2001;
        /// <summary>
        /// Upper bound on how many events are kept in _events, which is the list handed to the
        /// expanded events screen.
        /// </summary>
        private const int EVENTS_MODAL_COUNT = 100;
        /// <summary>
        /// Static and reassigned: every Events call sets it to visible rows times four, and that
        /// value is shared by all instances. For example, 4 visible rows gives 16 events on the
        /// tile. The initial 25 applies only until the first Events call.
        /// </summary>
        private static int EVENTS_WIDGET_COUNT = 25;
        /// <summary>
        /// Value in dp, converted to pixels in SetViewToGrid and subtracted from the cell height
        /// for NoBottom tiles, which are cameras in a single-column layout.
        /// </summary>
        private const int TileBottomMargin = 60;

        /// <summary>
        /// Filled by InitClient from the activity, the global app data, or a new client, in that
        /// order. Every tile builder except Weather returns early while it is null.
        /// </summary>
        private MultiplexingControllerClientManager? _client;
        /// <summary>
        /// Taken from the client in InitClient. Events reads cached events from it and subscribes
        /// to EventReceived, and CallViewOnDestroy unsubscribes.
        /// </summary>
        private Veltelio.TrafficServerClient? _trafficServerClient;
        /// <summary>
        /// Copied from the global project data by InitProjectToken and again in OnResume if still
        /// null. InitClient reads its Hostname when it has to create a client.
        /// </summary>
        private Veltelio.Token? _token;
        private Veltelio.Project? _project;
        /// <summary>
        /// The zone being displayed. It is set in OnCreateView through ReinitiateZone and replaced
        /// by RedrawViews. SetTilesWithOrder dereferences it without a null check, which is why
        /// OnViewCreated skips the pass when it is null.
        /// </summary>
        private Veltelio.Zone? _zone;
        private ScrollView? _scrollLayout;
        private GridLayout? _gridLayout;
        /// <summary>
        /// Cell width and height, paddings and column count for the grid. It is recomputed in
        /// OnCreateView and on every redraw, and all builders size their tiles from it.
        /// </summary>
        private CellConfig _cellConfig = new CellConfig();
        /// <summary>
        /// Row and column where the next tile will go. RedrawViews resets both to 0, and
        /// SetViewToGrid advances them after each placed tile.
        /// </summary>
        private int _gridRow;
        private int _gridColumn;
        /// <summary>
        /// Stays true until SetViewToGrid places a tile. At the end of a pass it decides whether
        /// the empty-state container is shown.
        /// </summary>
        private bool _empty = true;
        /// <summary>
        /// Events in newest-first order, at most EVENTS_MODAL_COUNT taken from the cache or a
        /// fetch. It is written by the background fetch, by OnEventReceived and by Events, and read
        /// by OnEventExpandClick.
        /// </summary>
        private List<Veltelio.Event> _events = new List<Veltelio.Event>();
        /// <summary>
        /// Custom tile views that RelayUpdate searches for relay switches and that
        /// CallViewOnDestroy tears down. A tile view is added once per element that has ShortIds,
        /// so the same view can appear more than once.
        /// </summary>
        private List<CustomTileView> _customTileViews = new List<CustomTileView>();
        /// <summary>
        /// Relay feedback objects whose Update (and Delay.Update) events this fragment has
        /// subscribed to. CallViewOnDestroy detaches the handlers and clears the list.
        /// </summary>
        private List<Veltelio.ControllerObject> _relayFeedbacks = new List<Veltelio.ControllerObject>();
        /// <summary>
        /// Camera tiles built in the current pass, so they can be started on resume, stopped on
        /// stop, hidden on expand and destroyed on teardown.
        /// </summary>
        private List<CameraView> _cameraViews = new List<CameraView>();
        /// <summary>
        /// Tile views cached per zone id, so a redraw of the same zone reuses a view instead of
        /// constructing a new one. Entries are only added here. The Get…TileView helpers pick a
        /// view by type, and for blinds and status tiles also by subtype.
        /// </summary>
        private Dictionary<Guid, List<View>> _tileViews = new Dictionary<Guid, List<View>>();
        public IZoneFragment? zonesDelegate;
        /// <summary>
        /// Number of tile passes that actually ran. RedrawViews resets it to 0 only when a
        /// different zone object is selected.
        /// </summary>
        public int SetTilesWithOrderCount { get; private set; }
        /// <summary>
        /// Created by Events for the background events fetch. The fetch task sets it back to null
        /// when it finishes, is cancelled or fails.
        /// </summary>
        private CancellationTokenSource? _getEventsCancellationTokenSource;

        /// <summary>
        /// Read once in OnCreateView. Radio passes it to the tile and uses it to force full cell
        /// height.
        /// </summary>
        private bool _isTablet = false;

        private EventView? _eventView;
        private ChartsView? _chartsView;
        private View? _emptyStateContainer;
        private ImageView? BackgroundImageView;
        /// <summary>
        /// Root of the grid area. SetTheme paints its background with the theme colour.
        /// </summary>
        private View? gridParentLayout;
        /// <summary>
        /// Created in OnCreateView. It supplies the theme, the zone-mode flag and the favourite
        /// tiles, and stores the last shown zone id.
        /// </summary>
        public ProfilePreferences? prefs;
        /// <summary>
        /// Built in OnCreateView before SetTheme and before any tile pass. Every tile's SetParams
        /// receives it.
        /// </summary>
        private ThemeHelper? themeHelper { get; set; }
        private ScreenSizingConfig? screenSizingConfig { get; set; }

        #endregion
        #region Override methods

        /// <summary>
        /// Inflates the layout and resolves the zone, theme and sizing. It then resolves the
        /// project, token and client, and wires the scroll listener. Tiles are not built here;
        /// OnViewCreated triggers the first pass once the view exists.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View zoneFragment = inflater.Inflate(Resource.Layout.zone_fragment, container, false);
            prefs = new ProfilePreferences();

            // Must come before the save below, because _zone may still be null on a fresh
            // fragment.
            ReinitiateZone();

            if (_zone != null)
            {
                // Stores the zone id as text in profile preferences as the last zone shown.
                prefs.SaveLastZoneId(_zone.Id.ToString());
            }

            _isTablet = ScreenHelper.IsTablet;
            themeHelper = new ThemeHelper(Context, prefs.RetrieveTheme());
            screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(Context);

            // Must run before InitClient, because creating a new client there reads _project and
            // _token.
            InitProjectToken();
            InitClient();

            Logger.Debug($"ZoneFragment OnCreateView: _zone = {ZonesHelper.ZoneToString(_zone)}, _client = {_client}", Veltelio.DebugOptions.App);

            _gridLayout = zoneFragment.FindViewById<GridLayout>(Resource.Id.zone_grid);
            _scrollLayout = zoneFragment.FindViewById<ScrollView>(Resource.Id.scroll_layout);
            _emptyStateContainer = zoneFragment.FindViewById(Resource.Id.empty_state_container);
            gridParentLayout = zoneFragment.FindViewById(Resource.Id.grid_parent_layout);
            BackgroundImageView = zoneFragment.FindViewById<ImageView>(Resource.Id.background_image);

            // Uses the activity to measure the grid cells. RedrawViews repeats this with fallbacks
            // when the activity is gone.
            _cellConfig = ScreenHelper.PopulateCellConfig(Activity);

            // The ScrollChange event on a view exists only from API level 23 (M), so older devices
            // get no scroll callbacks.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                _scrollLayout!.ScrollChange += (sender, e) =>
                {
                    // Reports a downward scroll only once the content has moved more than 320 px
                    // past the scroll view's top edge. For example, with Top 0, going from 300 to
                    // 400 triggers it, while going from 100 to 200 does not.
                    if (e.OldScrollY < e.ScrollY && _scrollLayout!.Top + 320 < e.ScrollY)
                    {
                        zonesDelegate?.ScrolledDown();
                    }
                    else if (_scrollLayout!.Top == e.ScrollY)
                    {
                        zonesDelegate?.ScrolledUp(true);
                        _scrollLayout.SmoothScrollTo(0, 0);
                    }
                };
            }

            // Needs themeHelper and screenSizingConfig, which are created above.
            SetTheme(zoneFragment);
            return zoneFragment;
        }

        // Zone could be null when app is in background and android runtime take an action to kill the app (so the singleton exists but the content in them are null).
        // To prevent zone null exception, we need to (re)initiate it again.
        private void ReinitiateZone()
        {
            if (_zone == null)
            {
                _zone = (Activity as AutomationActivity).GetSelectedZone(true);
            }
        }

        /// <summary>
        /// Picks the client in three steps: the hosting activity's client, then the global one,
        /// then a new client built from the project and the token's host name. A new client is also
        /// stored globally so later fragments reuse it. The traffic server client is read from
        /// whichever client won.
        /// </summary>
        private void InitClient()
        {
            if (Activity != null)
            {
                _client = (Activity as AutomationActivity)?._client;
            }

            if (_client == null)
            {
                _client = AppData.Global.Client;
            }

            if (_client == null)
            {
                // Reached only when no client exists anywhere. It dereferences _token, so
                // InitProjectToken must have run first.
                _client = MultiplexingControllerClientManager.GetClient(_project, _token.Hostname);
                AppData.Global.Client = _client;
            }
            // Stays null when either the client or its TrafficServerClient is null, so events then
            // come only from the web fetch in Events.
            _trafficServerClient = _client?.TrafficServerClient?.Value;
        }

        /// <summary>
        /// Copies the globally held token and project. It overwrites any values already on the
        /// fragment.
        /// </summary>
        private void InitProjectToken()
        {
            _token = Veltelio.ProjectData.Global.Token;
            _project = Veltelio.ProjectData.Global.Project;
        }

        public Veltelio.Zone GetCurrentZone()
        {
            return _zone;
        }

        /// <summary>
        /// Rebuilds the grid for the given zone. Teardown runs first, because SetTilesWithOrder
        /// replaces _customTileViews, _relayFeedbacks and _cameraViews with new lists; without it,
        /// old relay handlers and camera views would stay active and unreachable. Cursor, empty
        /// flag, grid children and cell sizes are then reset before the new pass is posted.
        /// </summary>
        public void RedrawViews(Veltelio.Zone selectedZone)
        {
            CallViewOnDestroy();

            // Reference comparison: only selecting a different zone object restarts the pass
            // counter.
            if (_zone != selectedZone)
            {
                SetTilesWithOrderCount = 0;
            }

            _zone = selectedZone;
            _empty = true;
            _gridColumn = 0;
            _gridRow = 0;
            if (_emptyStateContainer != null)
            {
                _emptyStateContainer.Visibility = ViewStates.Gone;
            }
            _gridLayout?.RemoveAllViews();
            // Falls back to the fragment context and then the application context, so the cell
            // sizes can still be computed when the fragment is detached.
            _cellConfig = ScreenHelper.PopulateCellConfig(Activity ?? Context ?? Android.App.Application.Context);

            SetTilesWithOrder();
        }

        /// <summary>
        /// Applies theme colours to the grid background, the empty-state text and the logo. It also
        /// loads the stored background image and sets the empty-state text size in sp from the
        /// screen sizing config.
        /// </summary>
        private void SetTheme(View zoneFragment)
        {
            var description = zoneFragment.FindViewById<TextView>(Resource.Id.empty_state_description);
            var logoImage = zoneFragment.FindViewById<ImageView>(Resource.Id.empty_state_logo_image);
            gridParentLayout.SetBackgroundColor(new Color(themeHelper.GetBackgroundColor()));
            description.SetTextColor(new Color(themeHelper.GetTextColor()));
            logoImage.SetColorFilter(new Color(themeHelper.GetDefaultLogoImageFilterColor()));
            SetBackgroundImage(ApplicationPreferences.GetBackgroundImage());
            description.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.SubTitle);
        }

        /// <summary>
        /// A null image hides the background view. With an image but no read-storage permission, it
        /// only asks for the permission and leaves the view as it was, so the image appears on a
        /// later call. With permission, Glide loads the bytes with no animation and no disk cache
        /// and the view is made visible. Each branch ends with an invalidate posted to the UI
        /// thread.
        /// </summary>
        public void SetBackgroundImage(byte[]? image)
        {
            if(image != null)
            {
                if (ContextCompat.CheckSelfPermission(Context, Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(Activity, new string[] { Android.Manifest.Permission.ReadExternalStorage}, PERMISSIONS_REQUEST_EXTERNAL_STORAGE);
                }
                else
                {
                    var options = RequestOptions.NoAnimation();
                    options = options.SetDiskCacheStrategy(DiskCacheStrategy.None);
                    Glide.With(Context)
                        .Load(image)
                        .Apply(options)
                        .Into(BackgroundImageView);
                    BackgroundImageView.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                BackgroundImageView.Visibility = ViewStates.Gone;
            }
            
            BackgroundImageView.PostInvalidate();
        }

        /// <summary>
        /// Retries client resolution in case the activity was not ready when OnCreateView ran.
        /// </summary>
        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (_client == null || _trafficServerClient == null)
            {
                InitClient();
            }
        }

        /// <summary>
        /// The first tile pass starts here, because SetTilesWithOrder returns without posting while
        /// the fragment's View is still null.
        /// </summary>
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            if (_zone == null)
            {
                return;
            }

            SetTilesWithOrder();
        }

        /// <summary>
        /// Fills in a token or project that was still missing and restarts every camera stopped in
        /// OnStop.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            _token = _token ?? Veltelio.ProjectData.Global.Token;
            _project = _project ?? Veltelio.ProjectData.Global.Project;
            StartCameras();
        }

        /// <summary>
        /// Starts a full tile pass for _zone. The work is posted to the fragment's view, so it runs
        /// on the UI thread after the current message and sees the final client and context. The
        /// call order of the builders is the order of tiles on the grid, because each SetViewToGrid
        /// call takes the next cell.
        /// </summary>
        private void SetTilesWithOrder()
        {
            // Fresh lists for this pass. Callers must release the old entries first, as
            // RedrawViews does through CallViewOnDestroy.
            _customTileViews = new List<CustomTileView>();
            _relayFeedbacks = new List<Veltelio.ControllerObject>();
            _cameraViews = new List<CameraView>();

            if (_client == null || _trafficServerClient == null)
            {
                InitClient();
            }

            // Without a view there is nothing to post to or fill. OnViewCreated calls this method
            // again once the view exists.
            if (View == null)
            {
                Logger.Debug($"ZoneFragment SetTilesWithOrder: View = {View}", Veltelio.DebugOptions.App);
                return;
            }

            View?.Post(() =>
            {
                if (_client == null)
                {
                    Logger.Debug($"ZoneFragment SetTilesWithOrder: _client = {_client}", Veltelio.DebugOptions.App);
                    return;
                }

                // Prefers the activity and falls back to the fragment context. With neither, the
                // fragment is detached, so it asks the activity singleton to reload instead of
                // drawing.
                Context? context = Activity ?? Context;
                if (context == null)
                {
                    Logger.Debug($"ZoneFragment SetTilesWithOrder: context = {context}", Veltelio.DebugOptions.App);
                    AutomationActivity.Instance?.ReloadAsync();
                    return;
                }

                // Counted only once the pass is certain to draw.
                SetTilesWithOrderCount++;

                var isZoneMode = prefs!.IsZoneMode;
                Logger.Debug($"ZoneFragment SetTilesWithOrder: _zone = {ZonesHelper.ZoneToString(_zone)}, isZoneMode = {isZoneMode}, SetTilesWithOrderCount = {SetTilesWithOrderCount}, clientType = VeltelioHaPanelApp", Veltelio.DebugOptions.App);
                // A zone without a parent is the top-level zone. It shows favourite tiles first,
                // from any zone, and then its own tiles of every kind not already shown. A child
                // zone shows its own tiles in a fixed order.
                if (_zone.Parent == null)
                {
                    var tileTypes = new List<TileType>();

                    var currentPrefix = AppData.Global.GetProjectPrefix();
                    
                    // Favourites are stored per project prefix, so each project keeps its own
                    // list.
                    var tiles = prefs!.GetFavoriteTiles(currentPrefix);

                    // In zone mode, house mode, house heating and weather are always present. If
                    // one is not a favourite, it is appended with the current zone's id so the
                    // loop below draws it.
                    if (isZoneMode)
                    {
                        if (!tiles.Any(x => x.TileType == TileType.HouseModus))
                            tiles.Add(new Tile() { TileType = TileType.HouseModus, ZoneId = _zone.Id});
                        if (!tiles.Any(x => x.TileType == TileType.HeatingHouse))
                            tiles.Add(new Tile() { TileType = TileType.HeatingHouse, ZoneId = _zone.Id});
                        if (!tiles.Any(x => x.TileType == TileType.Weather))
                            tiles.Add(new Tile() { TileType = TileType.Weather , ZoneId = _zone.Id});
                    }

                    foreach (var tile in tiles)
                    {
                        // Favourites carry a zone id, except user-defined macros. A zone id not in
                        // the project's zones dictionary skips the tile.
                        if (tile.ZoneId is not null)
                        {
                            var zone = _project.Zones.ContainsKey(tile.ZoneId.Value) ? _project.Zones[tile.ZoneId.Value] : null;

                            if (zone == null)
                            {
                                continue;
                            }

                            // A favourite from the top-level zone records its kind, so the default
                            // pass below does not draw that kind a second time. A favourite from a
                            // child zone gets the zone name as a title prefix and does not block
                            // the default. For example, a Lighting favourite from a child zone
                            // named Kitchen shows as "Kitchen: …", and the top-level lighting tile
                            // is still added later.
                            var includeZoneName = false;
                            if (zone.Parent == null)
                            {
                                if (!tileTypes.Contains(tile.TileType))
                                {
                                    tileTypes.Add(tile.TileType);
                                }
                            }
                            else
                            {
                                includeZoneName = true;
                            }

                            // Each tile kind maps to one builder. Kinds not listed fall through
                            // and draw nothing. Custom tiles and cameras are chosen by the tile's
                            // own id within the zone.
                            switch (tile.TileType)
                            {
                                case TileType.HouseModus:
                                    Housemodus(zone);
                                    break;
                                case TileType.Lighting:
                                    Lighting(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.LightingSrc:
                                    LightingSources(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.Scenarios:
                                    LightingScenarios(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.Macro:
                                    Macros(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.HeatingHouse:
                                    HeatingHouse(zone);
                                    break;
                                case TileType.Heating:
                                    Heating(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.HeatingPump:
                                    HeatingPump(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.Blinds:
                                    Blinds(zone, Veltelio.BlindsType.Simple, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.Control:
                                    Controls(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.CustomTiles:
                                    CustomTile(zone, tile.Id);
                                    break;
                                case TileType.Tuner:
                                    Radio(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.AppleTV:
                                    AppleTv(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.Charts:
                                    Charts(zone);
                                    break;
                                case TileType.GoogleCalendar:
                                    GoogleCalendar(zone);
                                    break;
                                case TileType.Status:
                                    BinaryInputs(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.Camera:
                                    Camera(zone, tile.Id);
                                    break;
                                case TileType.Weather:
                                    Weather(zone);
                                    break;
                                case TileType.Events:
                                    Events(zone, addZoneNameToTileTitle: includeZoneName);
                                    break;
                                case TileType.CarCharger:
                                    CarCharger(zone);
                                    break;
                                case TileType.MotorizedBlinds:
                                    Blinds(zone, Veltelio.BlindsType.Motorized, addZoneNameToTileTitle: includeZoneName);
                                    break;
                            }
                        }
                        else if (tile.TileType == TileType.UserDefinedMacro)
                        {
                            // User-defined macro tiles have no zone and are built under the empty
                            // Guid key. A missing title is replaced with the localized default
                            // macro title, which is written back to the tile object before it is
                            // shown on the card.
                            var macroTile = tile as MacroTile;
                            var macroView = Macros(Guid.Empty, macroTile?.Macros);
                            if (macroView != null)
                            {
                                if (string.IsNullOrEmpty(macroTile.Title))
                                {
                                    macroTile.Title = Context.GetString(Resource.String.macro_title);
                                }
                                macroView.Card.CardTitle.Text = macroTile.Title;
                            }
                        }
                    }

                    // Only an explicit false blocks control tiles, so any other value of
                    // HasControlPermission shows them. The weather tile below is outside this
                    // check.
                    if (_zone.HasControlPermission != false)
                    {
                        // Each kind is drawn here only if no top-level favourite of that kind was
                        // drawn above. The order of these calls is the order of the tiles on the
                        // grid.
                        if (!tileTypes.Contains(TileType.HouseModus))
                            Housemodus(_zone);
                        if (!tileTypes.Contains(TileType.CarCharger))
                            CarCharger(_zone);
                        if (!tileTypes.Contains(TileType.Lighting))
                            Lighting(_zone);
                        if (!tileTypes.Contains(TileType.LightingSrc))
                            LightingSources(_zone);
                        if (!tileTypes.Contains(TileType.Scenarios))
                            LightingScenarios(_zone);
                        if (!tileTypes.Contains(TileType.Macro))
                            Macros(_zone);
                        if (!tileTypes.Contains(TileType.HeatingHouse))
                            HeatingHouse(_zone);
                        if (!tileTypes.Contains(TileType.Heating))
                            Heating(_zone);
                        if (!tileTypes.Contains(TileType.HeatingPump))
                            HeatingPump(_zone);
                        if (!tileTypes.Contains(TileType.Blinds))
                            Blinds(_zone, Veltelio.BlindsType.Simple);
                        if (!tileTypes.Contains(TileType.MotorizedBlinds))
                            Blinds(_zone, Veltelio.BlindsType.Motorized);
                        if (!tileTypes.Contains(TileType.Control))
                            Controls(_zone);
                        if (!tileTypes.Contains(TileType.CustomTiles))
                            CustomTiles(_zone);
                        if (!tileTypes.Contains(TileType.Tuner))
                            Radio(_zone);
                        if (!tileTypes.Contains(TileType.AppleTV))
                            AppleTv(_zone);
                        if (!tileTypes.Contains(TileType.Charts))
                            Charts(_zone);
                        if (!tileTypes.Contains(TileType.GoogleCalendar))
                            GoogleCalendar(_zone);
                        if (!tileTypes.Contains(TileType.Status))
                            BinaryInputs(_zone);
                        if (!tileTypes.Contains(TileType.Events))
                            Events(_zone);
                        if (!tileTypes.Contains(TileType.Camera))
                            Cameras(_zone);
                    }

                    if (!tileTypes.Contains(TileType.Weather))
                        Weather(_zone);
                }
                else
                {
                    // A child zone shows every tile kind it has in this fixed order, with no
                    // favourites and no zone-name prefixes.
                    if (_zone.HasControlPermission != false)
                    {
                        Housemodus(_zone);
                        CarCharger(_zone);
                        Lighting(_zone);
                        LightingSources(_zone);
                        LightingScenarios(_zone);
                        Macros(_zone);
                        HeatingHouse(_zone);
                        Heating(_zone);
                        HeatingPump(_zone);
                        Blinds(_zone, Veltelio.BlindsType.Simple);
                        Blinds(_zone, Veltelio.BlindsType.Motorized);
                        Controls(_zone);
                        CustomTiles(_zone);
                        Radio(_zone);
                        AppleTv(_zone);
                        Charts(_zone);
                        GoogleCalendar(_zone);
                        BinaryInputs(_zone);
                        Events(_zone);
                        Cameras(_zone);
                    }

                    Weather(_zone);
                }

                // _empty was cleared by SetViewToGrid if any builder placed a tile during this
                // pass.
                if (_empty)
                {
                    _emptyStateContainer.Visibility = ViewStates.Visible;
                }
                else
                {
                    _emptyStateContainer.Visibility = ViewStates.Gone;
                }

                // Ends the loading overlay on the hosting activity once the grid is filled.
                HideLoadingView();
            });
        }

        private void HideLoadingView()
        {
            (Activity as AutomationActivity)?.HideRehashingView();
        }

        /// <summary>
        /// Adds one tile to the grid at the current cursor and moves the cursor on. A null view is
        /// logged and ignored, leaving the cursor and _empty unchanged. Width is always one cell.
        /// Height follows the height type: Full uses the cell height, NoBottom uses the cell height
        /// minus 60 dp, and WrapContent uses the measured height capped at the cell height.
        /// </summary>
        private void SetViewToGrid(View view, GridChildHeightType wrapHeight = GridChildHeightType.Full, int additionalHeight = 0)
        {
            if (view == null)
            {
                Logger.Debug($"ZoneFragment SetViewToGrid: view = {view}", Veltelio.DebugOptions.App);
                return;
            }
            _empty = false;

            var param = new GridLayout.LayoutParams();
            switch (wrapHeight)
            {
                case GridChildHeightType.NoBottom:
                    // ApplyDimension converts the dp constant to pixels for the current screen
                    // density.
                    int bottomMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, TileBottomMargin, Context.Resources.DisplayMetrics); // 60-dp
                    param.Height = _cellConfig.Height - bottomMargin;
                    break;
                case GridChildHeightType.WrapContent:
                    // Measures at exactly the cell width with unlimited height to learn the
                    // natural height. A failed measure leaves MeasuredHeight as it was, and a zero
                    // height takes the wrap branch.
                    try
                    {
                        view.Measure(View.MeasureSpec.MakeMeasureSpec(_cellConfig.Width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                    }
                    catch (Exception _)
                    {
                    }
                    // A tile that fits in a cell wraps its content, or uses additionalHeight when
                    // a caller passes a nonzero value. A taller tile is capped to one cell height.
                    if (view.MeasuredHeight <= _cellConfig.Height)
                    {
                        param.Height = additionalHeight == 0 ? ViewGroup.LayoutParams.WrapContent : additionalHeight;
                    }
                    else
                        param.Height = _cellConfig.Height;
                    break;
                default:
                    param.Height = _cellConfig.Height;
                    break;
            }
            param.Width = _cellConfig.Width;

            // Adjacent rows each contribute half the vertical padding, so the gap between rows
            // equals one full padding. The first row gets a full top margin and the first column a
            // left margin, which keeps the outer edges equal to the inner gaps.
            param.TopMargin = _cellConfig.VerticalPadding / 2;
            param.BottomMargin = _cellConfig.VerticalPadding / 2;
            param.RightMargin = _cellConfig.HorizontalPadding;
            if (_gridColumn == 0)
            {
                param.LeftMargin = _cellConfig.HorizontalPadding;
            }
            if (_gridRow == 0)
            {
                param.TopMargin = _cellConfig.VerticalPadding;
            }
            // Each tile occupies exactly one cell, starting at the cursor's column and row.
            param.ColumnSpec = GridLayout.InvokeSpec(_gridColumn);
            param.RowSpec = GridLayout.InvokeSpec(_gridRow);

            // Cached tile views are reused across passes. Android throws when adding a view that
            // still has a parent, so it is detached from any previous parent first.
            if (view.Parent != null)
                ((ViewGroup)view.Parent).RemoveView(view);
            _gridLayout.AddView(view, param);
            Logger.Debug($"ZoneFragment SetViewToGrid: view = {view}, param = [ Width = {param.Width}, Height = {param.Height}, Margin = {param.TopMargin},{param.RightMargin},{param.BottomMargin},{param.LeftMargin}], _gridColumn = {_gridColumn}, _gridRow = {_gridRow}", Veltelio.DebugOptions.App);


            // Wraps to the next row after the last column. For example, with three columns, tiles
            // land at columns 0, 1 and 2 of row 0, and the fourth tile goes to column 0 of row 1.
            if (_gridColumn >= _cellConfig.ColumnCount - 1)
            {
                _gridColumn = 0;
                _gridRow++;
            }
            else
            {
                _gridColumn++;
            }
        }
        #endregion
        #region Pump

        /// <summary>
        /// Shows the first heating pump found in the zone. The view is reused from the cache for
        /// that zone and configured again on each pass.
        /// </summary>
        void HeatingPump(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var heatingPump = zone.ControllerObjects.OfType<Veltelio.HeatingPump>().FirstOrDefault();
            if (heatingPump != null)
            {
                var tileView = GetTileView<HeatingPumpView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new HeatingPumpView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }
                tileView!.ParentDelegate = this;
                tileView!.SetParams(_client, heatingPump, themeHelper);

                if (addZoneNameToTileTitle)
                {
                    // The zone name is placed in front of whatever title the card holds after
                    // SetParams.
                    tileView!.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }

                SetViewToGrid(tileView);
            }
        }

        public void OnHeatingPumpExpandClick(Veltelio.HeatingPump heatingPump)
        {
            zonesDelegate?.OnHeatingPumpExpandClick(heatingPump);
        }

        #endregion
        #region CustomTile
        /// <summary>
        /// Builds one custom tile from its element list. Unlike most builders, it creates a new
        /// view on every call instead of using the cache. Each element with ShortIds is resolved
        /// against the project's controller objects and actions, wrapped in a macro object
        /// registered with the client, and added at its grid position and alignment. Elements
        /// without ShortIds are skipped, except static text, which needs none.
        /// </summary>
        void CustomTile(Veltelio.CustomTile customTile)
        {
            if (customTile?.Elements == null) return;
            var tileView = new CustomTileView(Activity ?? Context);
            tileView.SetParams(_client, _project, customTile, themeHelper);

            Veltelio.ControllerAction? mACTIONON = null;
            Veltelio.ControllerAction? mACTIONOFF = null;
            Veltelio.ControllerAction? mACTIONSTATUS = null;
            Veltelio.ControllerAction? mACTIONTXT1 = null;
            Veltelio.ControllerAction? mACTIONTXT2 = null;
            Veltelio.SetControllerAction? setAction = null;
            Veltelio.ControllerObject? relayFeedback = null;

            foreach (var element in customTile.Elements)
            {
                switch (element.Type)
                {
                    case Veltelio.TileElementSetup.ElementType.StaticText:
                        tileView.AddStaticText(element.Option, element.GridPos, element.HAlignment, element.VAlignment);
                        break;
                    case Veltelio.TileElementSetup.ElementType.MacroAction:
                        // ShortIds[0] is the action run when the button is pressed. An optional
                        // image is fetched with the project and token.
                        if (element.ShortIds != null)
                        {
                            _project.ControllerActions.TryGetValue(element.ShortIds[0], out mACTIONON);
                            var macroAction = new Veltelio.CustomTileMacro(element.ShortIds[0], customTile.Name, customTile.Name);
                            macroAction.ActionOn = mACTIONON;
                            _client.RegisterObject(macroAction);
                            PicDownloader? picDownloader = null;
                            if (!string.IsNullOrEmpty(element.Image))
                            {
                                picDownloader = new PicDownloader(element.Image, _project, _token);
                            }
                            var buttonSize = ScreenHelper.GetNamedButtonSize(_cellConfig, Context);
                            tileView!.AddMacroAction(element.Name, picDownloader, mACTIONON, element.GridPos, element.HAlignment, element.VAlignment, buttonSize).ConfigureAwait(false);
                        }
                        break;
                    case Veltelio.TileElementSetup.ElementType.Relay:
                        if (element.ShortIds != null)
                        {
                            var feedbackIndex = 0;
                            // A relay element with three ids has a feedback object at ShortIds[2].
                            // Its updates, and those of its Delay object, drive the switch state
                            // through OnRelayUpdate. With fewer ids, feedbackIndex stays 0 and no
                            // feedback is subscribed.
                            if (element.ShortIds.Count() == 3)
                            {
                                _project.ControllerObjects.TryGetValue(element.ShortIds[2], out relayFeedback);
                                feedbackIndex = element.ShortIds[2];
                                if (relayFeedback != null)
                                {
                                    relayFeedback.Update += OnRelayUpdate;
                                    // The cast to the binary-input type or its Delay can fail for
                                    // other feedback objects. The exception is swallowed so the
                                    // relay still gets its main subscription below.
                                    try
                                    {
                                        var relayDelay = (relayFeedback as Veltelio.BinaryInput).Delay;
                                        relayDelay.Update += OnRelayDelayUpdate;
                                        _client?.RegisterAndSubscribeToObjectAsync(relayDelay);   
                                    }
                                    catch (Exception _) {}

                                    _client?.RegisterAndSubscribeToObjectAsync(relayFeedback);
                                    _relayFeedbacks.Add(relayFeedback);
                                }
                            }
                            // ShortIds[0] and ShortIds[1] are the on and off actions that the
                            // relay switch triggers.
                            _project.ControllerActions.TryGetValue(element.ShortIds[0], out mACTIONON);
                            _project.ControllerActions.TryGetValue(element.ShortIds[1], out mACTIONOFF);
                            var macroOnAction = new Veltelio.CustomTileMacro(element.ShortIds[0], customTile.Name, customTile.Name);
                            macroOnAction.ActionOn = mACTIONON;
                            macroOnAction.ActionOff = mACTIONOFF;
                            _client.RegisterObject(macroOnAction);
                            tileView.AddRelay(element.Name, macroOnAction, element.GridPos, element.HAlignment, element.VAlignment, feedbackIndex);
                            _customTileViews.Add(tileView);
                        }
                        break;
                    case Veltelio.TileElementSetup.ElementType.MemoryText:
                        if (element.ShortIds != null)
                        {
                            // Memory text uses three ids: ShortIds[0] is the memory object whose
                            // value is shown, ShortIds[1] the status action and ShortIds[2] the
                            // text action.
                            Veltelio.ControllerObject mMEMORY = null;
                            _project.ControllerObjects.TryGetValue(element.ShortIds[0], out mMEMORY);
                            _project.ControllerActions.TryGetValue(element.ShortIds[1], out mACTIONSTATUS);
                            _project.ControllerActions.TryGetValue(element.ShortIds[2], out mACTIONTXT1);

                            var memory = new Veltelio.CustomTileMacro(element.ShortIds[0], customTile.Name, customTile.Name);
                            memory.ActionOn = mACTIONSTATUS;
                            memory.ActionOff = mACTIONTXT1;
                            _client.RegisterObject(memory);

                            // Text size of 30 dp converted to pixels for this display.
                            var textSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, Resources.DisplayMetrics);
                            Dictionary<string, View> memoryTextView = tileView.AddMemoryText(element.Option, element.ShortIds, memory, element.GridPos, element.HAlignment, element.VAlignment, textSize);
                            CustomTileParameters customTileObject = new CustomTileParameters
                            {
                                ControllerObject = mMEMORY,
                                Type = element.Type,
                                MemoryView = new WidgetTileElementMemoryTextView(memoryTextView)
                            };
                            tileView.MemoryObjects.Add(customTileObject);
                            tileView.Subscribe();
                            _customTileViews.Add(tileView);
                        }
                        break;
                    case Veltelio.TileElementSetup.ElementType.MemoryGroup:
                        if (element.ShortIds != null)
                        {
                            Veltelio.ControllerObject memoryGroup = null;
                            _project.ControllerObjects.TryGetValue(element.ShortIds[0], out memoryGroup);
                            // Picks the first set action that writes the memory at ShortIds[1]
                            // with the value id in ShortIds[0]. If none matches, setAction is null
                            // and the group gets no action.
                            setAction = _project.ControllerActions.Where(s => s.Value is Veltelio.SetControllerAction && ((s.Value as Veltelio.SetControllerAction).RealActionMemory == element.ShortIds[1]) && (s.Value as Veltelio.SetControllerAction).ValueId == element.ShortIds[0]).Select(r => (Veltelio.SetControllerAction)r.Value).FirstOrDefault();

                            var memoryGrooupAction = new Veltelio.CustomTileMacro(element.ShortIds[0], customTile.Name, customTile.Name);
                            memoryGrooupAction.SetAction = setAction;
                            _client.RegisterObject(memoryGrooupAction);

                            Dictionary<string, View> memoryGroupView = tileView.AddMemoryGroup(element.Option, memoryGrooupAction, element.GridPos, element.HAlignment, element.VAlignment);
                            CustomTileParameters customTileObject = new CustomTileParameters
                            {
                                ControllerObject = memoryGroup,
                                Type = element.Type,
                                MemoryView = new WidgetTileElementMemoryGroupView(memoryGroupView)
                            };
                            tileView.MemoryObjects.Add(customTileObject);
                            tileView.Subscribe();
                            _customTileViews.Add(tileView);
                        }
                        break;
                    case Veltelio.TileElementSetup.ElementType.MemorySlider:
                        if (element.ShortIds != null)
                        {
                            // The element's Option text decides orientation: any option containing
                            // "slider_vert" gives a vertical slider.
                            var vertical = element.Option.Contains("slider_vert");

                            var controllerAction = (Veltelio.ControllerObjectAction)null;
                            var cObject = (Veltelio.ControllerObject)null;
                            _project.ControllerObjects.TryGetValue(element.ShortIds[0], out cObject);
                            controllerAction = cObject as Veltelio.ControllerObjectAction;

                            // Only objects that carry their own set action can drive a slider.
                            // Other types add nothing for this element.
                            if (controllerAction != null)
                            {
                                var memorySliderAction = new Veltelio.CustomTileMacro(element.ShortIds[0], customTile.Name, customTile.Name);
                                memorySliderAction.SetAction = controllerAction.SetAction;
                                _client.RegisterObject(memorySliderAction);

                                var memoryGroupView = tileView.AddMemorySlider(element.Name, vertical, memorySliderAction, element.GridPos, element.HAlignment, element.VAlignment);

                                var customTileObject = new CustomTileParameters
                                {
                                    ControllerObject = controllerAction,
                                    Type = element.Type,
                                    MemoryView = new WidgetTileElementMemorySliderView(memoryGroupView),
                                    StoredValue1 = element.Name
                                };
                                tileView.MemoryObjects.Add(customTileObject);
                                tileView.Subscribe();
                                _customTileViews.Add(tileView);
                            }
                        }
                        break;
                    case Veltelio.TileElementSetup.ElementType.MemoryStringTable:
                        if (element.ShortIds != null)
                        {
                            Veltelio.ControllerObject memoryStringTable = null;
                            _project.ControllerObjects.TryGetValue(element.ShortIds[0], out memoryStringTable);
                            Dictionary<string, View> memoryStringTableView = tileView.AddMemoryStringTable(element.Name, element.Option, element.GridPos, element.HAlignment, element.VAlignment);
                            CustomTileParameters customTileObject = new CustomTileParameters
                            {
                                ControllerObject = memoryStringTable,
                                Type = element.Type,
                                MemoryView = new WidgetTileElementMemoryStringTableView(memoryStringTableView),
                                StoredValue1 = element.Name
                            };
                            tileView.MemoryObjects.Add(customTileObject);
                            tileView.Subscribe();
                            _customTileViews.Add(tileView);
                        }
                        break;
                    case Veltelio.TileElementSetup.ElementType.MemoryString:
                        if (element.ShortIds != null)
                        {
                            Veltelio.ControllerObject memoryString = null;
                            _project.ControllerObjects.TryGetValue(element.ShortIds[0], out memoryString);
                            Dictionary<string, View> memoryStringView = tileView.AddMemoryString(element.GridPos, element.HAlignment, element.VAlignment);
                            CustomTileParameters customTileObject = new CustomTileParameters
                            {
                                ControllerObject = memoryString,
                                Type = element.Type,
                                MemoryView = new WidgetTileElementMemoryStringView(memoryStringView)
                            };
                            tileView.MemoryObjects.Add(customTileObject);
                            tileView.Subscribe();
                            _customTileViews.Add(tileView);
                        }
                        break;
                }
            }
            // Runs after all elements are added, so layout containers that received no element are
            // dropped before measuring.
            tileView!.RemoveEmptyContainters();

            // In a single column the tile takes its natural height, up to one cell; with more
            // columns it fills the cell.
            GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;

            SetViewToGrid(tileView, gridChildHeightType, 0);
        }

        /// <summary>
        /// Finds the custom tile with the given id in the zone. If none matches, null is passed on,
        /// and the overload above returns at once.
        /// </summary>
        void CustomTile(Veltelio.Zone zone, Guid id)
        {
            if (_client == null || _project == null) return;
            var customTile = zone.CustomTiles?.FirstOrDefault(x => x.TileId == id);
            CustomTile(customTile);
        }

        /// <summary>
        /// Draws every custom tile of the zone in list order, one grid cell each.
        /// </summary>
        void CustomTiles(Veltelio.Zone zone)
        {
            if (_client == null || _project == null) return;
            if (zone.CustomTiles?.Any() != true) return;

            foreach (var customTile in zone.CustomTiles)
                CustomTile(customTile);
        }

        /// <summary>
        /// A delay change is not tied to one relay here, so every subscribed relay feedback is
        /// refreshed.
        /// </summary>
        private void OnRelayDelayUpdate(System.Object sender, Veltelio.UpdateEventArgs e)
        {
            _relayFeedbacks.ForEach(obj =>
            {
                OnRelayUpdate(obj, new Veltelio.UpdateEventArgs());
            });
        }

        /// <summary>
        /// Ignores senders that are not binary inputs, so only relay feedback objects reach
        /// RelayUpdate.
        /// </summary>
        private void OnRelayUpdate(object sender, Veltelio.UpdateEventArgs e)
        {
            if (sender == null || !(sender is Veltelio.BinaryInput))
            {
                return;
            }
            Veltelio.BinaryInput obj = (Veltelio.BinaryInput)sender;

            RelayUpdate(obj);
        }

        /// <summary>
        /// Runs on the UI thread, because it is triggered by controller updates. It searches every
        /// custom tile for the switch tagged with the object's id, sets its state from the object's
        /// value, and, for delayed relays, shows the countdown. When the countdown is -1, it shows
        /// the configured timer value instead.
        /// </summary>
        private void RelayUpdate(Veltelio.BinaryInput obj)
        {
            Activity?.RunOnUiThread(() =>
            {
                EvneRex.Views.SwitchView relay = null;
                _customTileViews.ForEach(customTile =>
                {
                    // The tag is looked up as a boxed int, so it matches only a view tagged with
                    // an int of the same value.
                    var childs = ((View)customTile).FindViewWithTag((int)obj.Id);

                    if (childs != null)
                    {
                        relay = (EvneRex.Views.SwitchView)childs;
                        relay.SetParams(themeHelper);
                        relay.Select(obj.Value, true);

                        if (obj.Properties == "Delayed")
                        {
                            if (obj.GetCountdownValue() != -1)
                            {
                                relay.ShowTime(obj.GetCountdownValue());
                            }
                            else
                            {
                                relay.ShowTime(obj.GetTimerValue());
                            }
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Asks every custom tile to redraw its images. A view listed more than once is asked once
        /// per entry.
        /// </summary>
        public void InvalidateCustomTileImage()
        {
            _customTileViews.ForEach(obj =>
            {
                obj.InvalidateImage();
            });
        }

        #endregion
        #region Status

        /// <summary>
        /// Status tile: binary inputs other than power readings and output statuses. An input is
        /// hidden only when it has a SubType and IsNotShow is set. Inputs are ordered by
        /// DisplayOrder, then by input type, and the view is cached per zone and status kind.
        /// </summary>
        void BinaryInputs(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var binaryInputStatuses = zone.ControllerObjects.OfType<Veltelio.BinaryInput>().Where(obj => obj.BinaryInputType != Veltelio.BinaryInputType.Watt && obj.BinaryInputType != Veltelio.BinaryInputType.OutputStatus && (obj.SubType == null || !obj.IsNotShow));
            if (binaryInputStatuses.Any())
            {
                binaryInputStatuses = binaryInputStatuses.OrderBy(arg => arg.DisplayOrder).ThenBy(arg => arg.BinaryInputType);

                var tileView = GetStatusTileView(zone.Id, BinaryType.Status);
                if (tileView is null)
                {
                    tileView = new StatusView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView.ParentDelegate = this;
                // Rows that fit in one cell: the cell height minus the dots control, divided by
                // one item's height, all in pixels with integer division. For example, a 600 px
                // cell, an 80 px dots row and 96 px items give (600 - 80) / 96 = 5 rows.
                var listHeight = (_cellConfig.Height - (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, DotsView.ControlHeight, Resources.DisplayMetrics)) / (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, StatusView.BinaryInputItemHeight, Resources.DisplayMetrics);
                tileView!.SetParams(_client, BinaryType.Status, themeHelper, binaryInputStatuses.ToList(), listHeight);
                if (addZoneNameToTileTitle)
                {
                    tileView.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }
                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        /// <summary>
        /// Same construction as BinaryInputs but keeps only output-status inputs, cached under the
        /// Control kind, with the control item height used for the row count.
        /// </summary>
        void Controls(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var binaryInputStatuses = zone.ControllerObjects.OfType<Veltelio.BinaryInput>().Where(obj => obj.BinaryInputType == Veltelio.BinaryInputType.OutputStatus && (obj.SubType == null || !obj.IsNotShow));
            if (binaryInputStatuses.Any())
            {
                binaryInputStatuses = binaryInputStatuses.OrderBy(arg => arg.DisplayOrder).ThenBy(arg => arg.BinaryInputType);

                var tileView = GetStatusTileView(zone.Id, BinaryType.Control);
                if (tileView is null)
                {
                    tileView = new StatusView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView.ParentDelegate = this;
                var listHeight = (_cellConfig.Height - (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, DotsView.ControlHeight, Resources.DisplayMetrics)) / (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, StatusView.ControlsItemHeight, Resources.DisplayMetrics);
                tileView!.SetParams(_client, BinaryType.Control, themeHelper, binaryInputStatuses.ToList(), listHeight);
                if (addZoneNameToTileTitle)
                {
                    tileView.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }
                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        /// <summary>
        /// Same construction for power (watt) inputs under the Consumption kind. It adds no
        /// zone-name prefix to the title.
        /// </summary>
        void Consumption(Veltelio.Zone zone)
        {
            if (_client == null) return;
            var binaryInputStatuses = zone.ControllerObjects.OfType<Veltelio.BinaryInput>().Where(obj => obj.BinaryInputType == Veltelio.BinaryInputType.Watt && (obj.SubType == null || !obj.IsNotShow));
            if (binaryInputStatuses.Any())
            {
                binaryInputStatuses = binaryInputStatuses.OrderBy(arg => arg.DisplayOrder).ThenBy(arg => arg.BinaryInputType);

                var tileView = GetStatusTileView(zone.Id, BinaryType.Consumption);
                if (tileView is null)
                {
                    tileView = new StatusView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView.ParentDelegate = this;
                var listHeight = (_cellConfig.Height - (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, DotsView.ControlHeight, Resources.DisplayMetrics)) / (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, StatusView.ConsumptionItemHeight, Resources.DisplayMetrics);
                tileView!.SetParams(_client, BinaryType.Consumption, themeHelper, binaryInputStatuses.ToList(), listHeight);
                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        public void OnStatusExpandClick(List<Veltelio.BinaryInput> statuses, string title, BinaryType inputType)
        {
            zonesDelegate?.OnStatusExpandClick(statuses, title, inputType);
        }

        #endregion
        #region Calendar
        /// <summary>
        /// Calendar tile for the first calendar timer in the zone. In one column it shows five
        /// entries; otherwise it shows as many as fit in a cell, computed like the status rows.
        /// </summary>
        void GoogleCalendar(Veltelio.Zone zone)
        {
            if (_client == null) return;
            var googleTimer = zone.ControllerObjects.OfType<Veltelio.GoogleTimer>().FirstOrDefault();
            if (googleTimer != null)
            {
                var tileView = GetTileView<CalendarView>(zone.Id);
                if (tileView == null)
                {
                    tileView = new CalendarView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                int itemCount = _cellConfig.ColumnCount == 1 ? 5 : (_cellConfig.Height - (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, DotsView.ControlHeight, Resources.DisplayMetrics)) / (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, CalendarView.ItemHeight, Resources.DisplayMetrics);

                tileView!.parentDelegate = this;

                tileView!.SetParams(themeHelper, googleTimer, _client, itemCount);

                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        public void OnCalendarExpandClick(Veltelio.GoogleTimer googleTimer)
        {
            zonesDelegate?.OnCalendarExpandClick(googleTimer);
        }
        #endregion
        #region Events
        /// <summary>
        /// Events tile, shown only for the project's top-level zone. A new view is created on every
        /// call. Cached events from the traffic server fill the tile at once; without them, the
        /// tile shows its empty state and a background fetch from the web client fills it later.
        /// Live events arrive through the EventReceived subscription at the end, which
        /// CallViewOnDestroy removes.
        /// </summary>
        void Events(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            if (_project == null) return;

            if (zone != _project.Zone) return;
            
            _eventView = new EventView(Activity ?? Context);
            _eventView.ParentDelegate = this;

            // Rows that fit in a cell. The widget list length becomes four times that, for example
            // 4 rows give 16 events.
            var itemCount = (_cellConfig.Height - (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, DotsView.ControlHeight, Resources.DisplayMetrics)) / (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, EventView.ItemHeight, Resources.DisplayMetrics);
            EVENTS_WIDGET_COUNT = itemCount * 4;
            _eventView.SetParams(themeHelper, itemCount);
            
            if (addZoneNameToTileTitle)
            {
                _eventView.Card.CardTitle.Text = zone.Name + ": " + _eventView.Card.CardTitle.Text;
            }

            var cachedEvents = _trafficServerClient?.GetCachedEvents();

            if (cachedEvents != null)
            {
                // Keeps up to 100 events for the expanded list but hands the tile only the widget
                // count.
                _events = cachedEvents!.Take(EVENTS_MODAL_COUNT).ToList();
                _eventView?.SetEvents(cachedEvents!.Take(EVENTS_WIDGET_COUNT).ToList());
            }
            else
            {
                _eventView?.ShowEmptyState();
            }
            
            GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
            SetViewToGrid(_eventView, gridChildHeightType, 0);

            // A new token source is made on every call. The fetch below, when it runs, passes this
            // source's token to the web request and to Task.Run.
            _getEventsCancellationTokenSource = new CancellationTokenSource();
            if (cachedEvents == null)
            {
                Task.Run(async () =>
                {
                    try
                    {
                        var events = await (Activity as AutomationActivity)._webClient.GetProjectEventsAsync(_token, _project, _getEventsCancellationTokenSource.Token).ConfigureAwait(false);

                        // An empty result leaves both _events and the tile unchanged, so the empty
                        // state stays visible.
                        if (events.ToList().Count != 0)
                        {
                            _events = events.Take(EVENTS_MODAL_COUNT).ToList();

                            // The tile is a view, so it is updated on the UI thread. The
                            // background thread only prepares the list.
                            Activity?.RunOnUiThread(() =>
                            {
                                _eventView?.SetEvents(_events.Take(EVENTS_WIDGET_COUNT).ToList());
                            });
                        }
                    }
                    catch (OperationCanceledException) { } finally { _getEventsCancellationTokenSource = null; }
                }, _getEventsCancellationTokenSource.Token);
            }

            // Each call adds one handler, and CallViewOnDestroy removes one before every redraw,
            // so repeated passes do not stack handlers.
            if (_trafficServerClient != null)
            {
                _trafficServerClient.EventReceived += OnEventReceived;
            }
        }

        /// <summary>
        /// Builds an event from a live message and shows it on the tile at once. The timestamp is
        /// converted to the Europe/Oslo time zone, looked up by its IANA id, before display.
        /// </summary>
        public void OnEventReceived(object sender, Veltelio.EventReceivedEventArgs e)
        {
            var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("Europe/Oslo");
            var convertedTime = TimeZoneInfo.ConvertTime(e.Timestamp, timeZoneInfo);

            var newEvent = new Veltelio.Event
            {
                Subject = e.Subject,
                Text = e.Text,
                Timestamp = convertedTime
            };
            _eventView.OnReceivedEvent(newEvent);

            // Newest events go at index 0, which matches the newest-first order the tile and the
            // expanded list read from. The list is changed on the UI thread, which reads it.
            Activity?.RunOnUiThread(() =>
            {
                _events.Insert(0, newEvent);
                zonesDelegate?.OnReceivedEvent(_events);
            });
        }

        /// <summary>
        /// Hands the delegate the current newest-first list, at most EVENTS_MODAL_COUNT from the
        /// cache or fetch plus any events received live since.
        /// </summary>
        public void OnEventExpandClick()
        {
            zonesDelegate?.OnEventExpandClick(_events);
        }
        #endregion
        #region Blind
        /// <summary>
        /// Blinds tile for one blinds type, shown only when the zone has a house-mode group: a
        /// blinds object of that type that is not an individual blind. The child blinds come from
        /// FindChildBlinds. If none are found while individual blinds of the type exist in the
        /// zone, those individual blinds are used instead. Simple and motorized tiles are cached
        /// separately per zone.
        /// </summary>
        void Blinds(Veltelio.Zone zone, Veltelio.BlindsType blindsType = Veltelio.BlindsType.Simple, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var universalScheduler = zone.ControllerObjects.OfType<Veltelio.UBlindsScheduler>().FirstOrDefault(b => b.BlindsType == blindsType);
            var lightSensor = zone.ControllerObjects.OfType<Veltelio.BlindsLightSensor>().FirstOrDefault();
            var housemodeBlinds = zone.ControllerObjects.OfType<Veltelio.Blinds>().FirstOrDefault(b => !(b is Veltelio.IndividualBlinds) && b.BlindsType == blindsType);
            var blindsList = Veltelio.Blinds.FindChildBlinds(zone, zone.Id, housemodeBlinds != null, 0, blindsType);
            if (housemodeBlinds != null)
            {
                if (zone.ControllerObjects.Any(o => o is Veltelio.IndividualBlinds && (o as Veltelio.IndividualBlinds).BlindsType == blindsType) && blindsList?.Count == 0)
                {
                    blindsList = zone.ControllerObjects.OfType<Veltelio.IndividualBlinds>().Where(o => o.BlindsType == blindsType).Select(b => (Veltelio.Blinds)b).ToList();
                }
                // The flag is false only for a plain setup: at most one blind, no scheduler and no
                // light sensor. Any extra blind, scheduler or sensor sets it to true.
                var blindHide = !(blindsList.Count <= 1 && universalScheduler == null && lightSensor == null);

                var tileView = GetBlindsTileView(zone.Id, blindsType);
                if (tileView is null)
                {
                    tileView = new BlindsView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView.ParentDelegate = this;
                tileView.SetParams(housemodeBlinds, _client, themeHelper, blindHide, universalScheduler, lightSensor, zone);
                if (addZoneNameToTileTitle)
                {
                    tileView!.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }
                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        /// <summary>
        /// Recomputes the blinds list for the expanded screen in the same way as the tile. It also
        /// uses house-mode grouping when a scheduler or light sensor is present, even without a
        /// house-mode group, and sorts the result by DisplayOrder before passing it on.
        /// </summary>
        public void OnBlindsExpandClick(bool houseMode, Veltelio.UBlindsScheduler universalScheduler, Veltelio.BlindsLightSensor lightSensor, Veltelio.Zone zone, Veltelio.BlindsType blindsType)
        {
            var housemodeBlinds = zone.ControllerObjects.OfType<Veltelio.Blinds>().FirstOrDefault(b => !(b is Veltelio.IndividualBlinds) && b.BlindsType == blindsType);
            var useHouseModeGroups = housemodeBlinds != null || universalScheduler != null || lightSensor != null;
            var blindsList = Veltelio.Blinds.FindChildBlinds(zone, zone.Id, useHouseModeGroups, 0, blindsType);
            if (housemodeBlinds != null && zone.ControllerObjects.Any(o => o is Veltelio.IndividualBlinds && (o as Veltelio.IndividualBlinds).BlindsType == blindsType) && blindsList?.Count == 0)
            {
                blindsList = zone.ControllerObjects.OfType<Veltelio.IndividualBlinds>().Where(o => o.BlindsType == blindsType).Select(b => (Veltelio.Blinds)b).ToList();
            }
            zonesDelegate?.OnBlindsExpandClick(blindsList.OrderBy(b => b.DisplayOrder).ToList(), universalScheduler, lightSensor, blindsType);
        }
        #endregion
        #region Weather

        /// <summary>
        /// Weather tile, shown only for the project's top-level zone and only when the project has
        /// a position. It does not require a client, so it can appear while every other builder
        /// returns early. Sunrise and sunset objects are optional.
        /// </summary>
        void Weather(Veltelio.Zone zone)
        {
            if (_project == null) return;

            if (zone != _project.Zone) return;

            if (_project.Position != null)
            {
                var sunRise = zone.ControllerObjects.OfType<Veltelio.SunRise>().FirstOrDefault();
                var sunSet = zone.ControllerObjects.OfType<Veltelio.SunSet>().FirstOrDefault();

                var tileView = GetTileView<WeatherView>(zone.Id);
                if (tileView == null)
                {
                    tileView = new WeatherView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView!.ParentDelegate = this;

                tileView!.SetParams(themeHelper, _project, sunRise, sunSet, _client);

                SetViewToGrid(tileView);
            }
        }

        public void OnWeatherExpandClick(List<Veltelio.WeatherForecast> weathers)
        {
            zonesDelegate?.OnWeatherExpandClick(weathers);
        }

        /// <summary>
        /// Forwards new forecasts from the weather tile to the delegate so open detail screens can
        /// refresh.
        /// </summary>
        public void UpdateWeathers(List<Veltelio.WeatherForecast> weathers)
        {
            zonesDelegate?.UpdateWeathers(weathers);
        }

        #endregion
        #region No-Feedback Lighting

        /// <summary>
        /// Lighting tile built from the scene actions of the first room light modus. It is skipped
        /// when the modus defines custom light scenes, which LightingScenarios shows instead. Scene
        /// names come from reflection over the modus's action properties, excluding names starting
        /// with "Save" or "All".
        /// </summary>
        void Lighting(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var roomLightModus = zone.ControllerObjects.OfType<Veltelio.RoomLightModus>().FirstOrDefault();
            
            if (roomLightModus == null)
                return;

            if (roomLightModus?.CustomLightScenes?.Count > 0)
            {
                return;
            }

            List<string> lightSceneProperties = new List<string>();
            foreach (PropertyInfo prop in roomLightModus.GetType().GetProperties())
            {
                if (prop.PropertyType.FullName == typeof(Veltelio.ControllerAction).FullName && !prop.Name.StartsWith("Save") && !prop.Name.StartsWith("All"))
                {
                    // The scene name is the property name up to its last "Action". For example, a
                    // property named EveningAction gives "Evening".
                    lightSceneProperties.Add(prop.Name.Substring(0, prop.Name.LastIndexOf("Action")));
                }
            }
            if (lightSceneProperties.Count > 0)
            {

                var scheduler = zone.ControllerObjects.OfType<Veltelio.LightScheduler>().FirstOrDefault();
                // && binds tighter than ||, so this keeps every dimmer plus only those on/off
                // switches whose type is light bulb, ordered by DisplayOrder.
                var lights = zone.ControllerObjects.Where(o => o is Veltelio.Dimmer || o is Veltelio.OnOffSwitch && (o as Veltelio.OnOffSwitch).OnOffSwitchType == Veltelio.OnOffSwitchType.LightBulb).OrderBy(o => o.DisplayOrder).ToList();
                var tileView = GetTileView<LightingView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new LightingView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView.ParentDelegate = this;

                // The last argument tells the tile whether this zone is the project's top-level
                // zone.
                tileView!.SetParams(lights, lightSceneProperties, roomLightModus, scheduler, _client, themeHelper, zone == _project.Zone);
                if (addZoneNameToTileTitle)
                {
                    tileView.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }
                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        /// <summary>
        /// Light sources tile, listing dimmers and light-bulb switches. It needs a room light modus
        /// as well as at least one such light, and the row count is computed like the status rows.
        /// </summary>
        void LightingSources(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var roomLightModus = zone.ControllerObjects.OfType<Veltelio.RoomLightModus>().FirstOrDefault();
            if (roomLightModus == null) return;

            var lights = zone.ControllerObjects.Where(o => o is Veltelio.Dimmer || o is Veltelio.OnOffSwitch && (o as Veltelio.OnOffSwitch).OnOffSwitchType == Veltelio.OnOffSwitchType.LightBulb).OrderBy(o => o.DisplayOrder).ToList();
            if (lights.Any())
            {
                var tileView = GetTileView<LightingCollectionView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new LightingCollectionView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView.ParentDelegate = this;

                var listHeight = (_cellConfig.Height - (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, DotsView.ControlHeight, Resources.DisplayMetrics)) / (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, LightingCollectionView.ItemHeight, Resources.DisplayMetrics);

                tileView!.SetParams(lights, roomLightModus, _client, themeHelper, listHeight, zone);
                if (addZoneNameToTileTitle)
                {
                    tileView!.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }
                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        /// <summary>
        /// Custom light scenes tile, shown only when the first room light modus has at least one
        /// custom scene.
        /// </summary>
        void LightingScenarios(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var roomLightModus = zone.ControllerObjects.OfType<Veltelio.RoomLightModus>().FirstOrDefault();
            if(roomLightModus?.CustomLightScenes?.Any() == true)
            {
                var tileView = GetTileView<CustomLightScenesView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new CustomLightScenesView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }
                tileView.SetParams(roomLightModus, _client, themeHelper);

                if (addZoneNameToTileTitle)
                {
                    tileView!.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }
                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        public void InvalidateLightImages()
        {
            ForEachTileView(tileView =>
            {
                if (tileView is CustomLightScenesView customLightScenesView)
                {
                    customLightScenesView.InvalidateImages();
                }
            });
        }

        public void OnLightsExpandClick(List<Veltelio.ControllerObject> _lights, Veltelio.RoomLightModus roomLightModus, Veltelio.LightScheduler scheduler, Java.Lang.Boolean noSaveButton)
        {
            zonesDelegate?.OnLightsExpandClick(_lights, roomLightModus, scheduler, noSaveButton);
        }
        #endregion
        #region Camera

        /// <summary>
        /// Adds one camera tile. A new view is made for every camera and is not cached. It is
        /// collected in _cameraViews so OnResume, OnStop, expand and teardown can reach it. In a
        /// single column it uses the shorter NoBottom height.
        /// </summary>
        void Camera(Veltelio.Camera camera)
        {
            if(camera != null)
            {
                var card = new CameraView(Activity ?? Context);
                card.ParentDelegate = this;
                card.SetParams(camera, _client, _project, _token, themeHelper);
                _cameraViews.Add(card);

                var gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.NoBottom : GridChildHeightType.Full;
                SetViewToGrid(card, gridChildHeightType);
            }
        }

        /// <summary>
        /// Finds the camera with the given id in the zone. If there is no match, null is passed on
        /// and nothing is drawn.
        /// </summary>
        void Camera(Veltelio.Zone zone, Guid id)
        {
            if (_client == null || _project == null) return;
            var camera = zone.Cameras?.FirstOrDefault(x => x.Id == id);
            Camera(camera);
        }

        void Cameras(Veltelio.Zone zone)
        {
            if (_client == null || _project == null) return;
            var cameras = zone.Cameras;
            if(cameras != null)
            {
                foreach (var camera in cameras)
                    Camera(camera);
            }
        }

        /// <summary>
        /// Hides every camera tile before the delegate opens the expanded camera. The ratio,
        /// playing state and top offset are passed on unchanged.
        /// </summary>
        public void OnCameraExpandClick(Veltelio.Camera camera, double ratio, bool isPlaying, int top)
        {
            _cameraViews.ForEach(obj =>
            {
                obj.HideView();
            });
            zonesDelegate?.OnCameraExpandClick(camera, ratio, isPlaying, top);
        }

        public void StartCameras()
        {
            _cameraViews.ForEach(obj =>
            {
                obj.StartView();
            });
        }

        /// <summary>
        /// Scrolls to the given offset after a delay of 1000 ms, so the scroll happens after
        /// pending layout work.
        /// </summary>
        public void ScrollToTile(int top)
        {
            _scrollLayout.PostDelayed(() =>
            {
                _scrollLayout.ScrollTo(0, top);
            }, 1000);
        }

        /// <summary>
        /// Stops every camera's video when the fragment stops. OnResume restarts them through
        /// StartCameras.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
            _cameraViews.ForEach(obj =>
            {
                obj.StopVideo();
            });
        }
        #endregion
        #region Heating

        /// <summary>
        /// Heating tile for one zone. A single scan sorts the zone's objects by type, and when a
        /// type occurs more than once, the last one found is kept. Zone warnings are the exception:
        /// all are collected. Modus objects are split into a regular modus and a saving-function
        /// modus. A tile is drawn only when there is a thermostat or a saving function.
        /// </summary>
        void Heating(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            Veltelio.Thermostat? thermostat = null;
            Veltelio.ThermostatModus? thermostatModus = null;
            Veltelio.ThermostatModusSettings? thermostatModusSettings = null;
            Veltelio.ThermostatScheduler? thermostatScheduler = null;
            Veltelio.MinMaxSensor? minMaxSensor = null;
            List<Veltelio.ZoneWarning> zoneWarnings = new List<Veltelio.ZoneWarning>();
            Veltelio.SavingFunction? savingFunction = null;
            Veltelio.ThermostatModus? savingMode = null;

            foreach (var obj in zone.ControllerObjects)
            {
                if (obj is Veltelio.Thermostat)
                {
                    thermostat = (Veltelio.Thermostat)obj;
                }
                else if (obj is Veltelio.ThermostatModus)
                {
                    var result = (Veltelio.ThermostatModus)obj;
                    if (result.IsSavingFunction)
                    {
                        savingMode = result;
                    }
                    else
                    {
                        thermostatModus = result;
                    }
                }
                else if (obj is Veltelio.ThermostatModusSettings)
                {
                    thermostatModusSettings = (Veltelio.ThermostatModusSettings)obj;
                }
                else if (obj is Veltelio.ThermostatScheduler)
                {
                    thermostatScheduler = (Veltelio.ThermostatScheduler)obj;
                }
                else if (obj is Veltelio.MinMaxSensor)
                {
                    minMaxSensor = (Veltelio.MinMaxSensor)obj;
                }
                else if (obj is Veltelio.ZoneWarning)
                {
                    zoneWarnings.Add((Veltelio.ZoneWarning)obj);
                }
                else if (obj is Veltelio.SavingFunction)
                {
                    savingFunction = (Veltelio.SavingFunction)obj;
                }
            }

            if (thermostat != null || savingFunction != null)
            {
                var group = new Veltelio.HeatingHouseGroup();
                group.ZoneId = zone.Id;
                group.Name = zone.Name;
                // A zone without a display sort order gets position 0.
                group.Position = zone.DisplaySortOrder ?? default(int);
                group.Thermostat = thermostat;
                // The regular modus takes precedence, and the saving modus is used only when there
                // is none. The action list comes from whichever modus was chosen, or stays null
                // when neither exists.
                group.ThermostatModus = thermostatModus ?? savingMode;
                group.ThermostatScheduler = thermostatScheduler;
                group.ThermostatModusSettings = thermostatModusSettings;
                group.MinMaxSensor = minMaxSensor;
                group.ZoneWarning = zoneWarnings.FirstOrDefault();
                group.ZoneWarnings = zoneWarnings;
                group.SavingFunction = savingFunction;
                group.Actions = group.ThermostatModus?.GetActionsList();

                var tileView = GetTileView<HeatingView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new HeatingView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView!.ParentDelegate = this;
                tileView!.SetParams(group, _client, themeHelper);
                if (addZoneNameToTileTitle)
                {
                    tileView.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }
                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        /// <summary>
        /// House mode tile for the first house modus object in the zone. The mode names come from
        /// reflection over its action properties.
        /// </summary>
        void Housemodus(Veltelio.Zone zone)
        {
            if (_client == null) return;
            var houseModus = zone.ControllerObjects.OfType<Veltelio.HouseModus>().FirstOrDefault();
            if (houseModus != null)
            {
                var homeModes = new List<string>();

                foreach (PropertyInfo prop in houseModus.GetType().GetProperties())
                {
                    if (prop.PropertyType.FullName == "Veltelio.ControllerAction")
                    {
                        // The mode name is the property name up to its last "Action", and "in" in
                        // any letter case is shown as "Home". For example, InAction, OutAction and
                        // NightAction give Home, Out and Night, and Out is then removed below.
                        var value = prop.Name.Substring(0, prop.Name.LastIndexOf("Action"));
                        value = (value.ToLower() == "in") ? "Home" : value;
                        homeModes.Add(value);
                    }
                }

                homeModes.Remove("Out");

                var tileView = GetTileView<HousemodusView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new HousemodusView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView!.ParentDelegate = this;
                tileView!.SetParams(homeModes, houseModus, _client, themeHelper);
                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        public void OnHousemodusSettingsClick(Veltelio.HouseModus houseModus)
        {
            zonesDelegate?.OnHousemodusSettingsClick(houseModus);
        }

        public void OnHeatingSettingsClick(Veltelio.HeatingHouseGroup heatingHouseGroup)
        {
            zonesDelegate?.OnHeatingSettingsClick(heatingHouseGroup);
        }

        /// <summary>
        /// House heating tile. For the project's top-level zone it is built from the whole project;
        /// for any other zone it is built from the zone, but only if that zone has children. It is
        /// skipped when there is no house thermostat modus or no thermostat groups.
        /// </summary>
        void HeatingHouse(Veltelio.Zone zone)
        {
            if (_client == null || _project == null) return;

            if (zone == _project.Zone || zone.Children.Any())
            {
                var heatingHouseModus = zone == _project.Zone ? new Veltelio.HeatingHouseModus(_project) : new Veltelio.HeatingHouseModus(zone);

                if (heatingHouseModus?.HouseThermostatModus == null || heatingHouseModus?.ThermostatGroups?.Count() == 0)
                {
                    return;
                }

                var tileView = GetTileView<HeatingmodusView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new HeatingmodusView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }
                tileView!.ParentDelegate = this;
                tileView!.SetParams(heatingHouseModus, _client, themeHelper);
                // Unlike other tiles, the zone name is appended after the title, and this happens
                // on every pass regardless of favourites.
                tileView.Card.CardTitle.Text += ": " + zone.Name;

                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        public void OnHeatingmodusExpandClick(Veltelio.HeatingHouseModus heatingHouseModus)
        {
            zonesDelegate?.OnHeatingmodusExpandClick(heatingHouseModus);
        }
        #endregion
        #region Macro
        /// <summary>
        /// Macro tile for the zone's macro actions. The zone-name prefix is applied through the
        /// view returned by the overload.
        /// </summary>
        void Macros(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var macros = zone.ControllerObjects.OfType<Veltelio.MacroControllerObjectAction>();
            var macroView = Macros(zone.Id, macros);
            if (macroView != null)
            {
                if (addZoneNameToTileTitle)
                {
                    macroView!.Card.CardTitle.Text = zone.Name + ": " + macroView.Card.CardTitle.Text;
                }
            }
        }

        /// <summary>
        /// Shared by zone macros and user-defined macro tiles. It returns the placed view so
        /// callers can change its title, or null when the sequence is null or empty, in which case
        /// nothing is placed.
        /// </summary>
        private EvneRex.Views.MacroView Macros(Guid zoneId, IEnumerable<Veltelio.MacroControllerObjectAction>? macros)
        {
            if (macros != null && macros.Any())
            {

                var tileView = GetTileView<EvneRex.Views.MacroView>(zoneId);
                if (tileView is null)
                {
                    tileView = new EvneRex.Views.MacroView(Activity ?? Context);

                    SetTileView(zoneId, tileView);
                }

                tileView.ParentDelegate = this;
                tileView!.SetParams(macros.ToList(), _client, themeHelper);

                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
                return tileView;
            }
            return null;
        }

        public void InvalidateMacrosImages()
        {
            ForEachTileView(tileView =>
            {
                if (tileView is EvneRex.Views.MacroView macroView)
                {
                    macroView.InvalidateImages();
                }
            });
        }

        public void OnMacroExpandClick(List<Veltelio.MacroControllerObjectAction> macros)
        {
            zonesDelegate?.OnMacroExpandClick(macros);
        }
        #endregion

        #region AppleTv

        /// <summary>
        /// Radio tile for the first tuner in the zone, with an optional auxiliary input object. It
        /// uses the full cell height when the tuner has a volume action or the device is a tablet;
        /// otherwise it wraps its content.
        /// </summary>
        void Radio(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var tuner = zone.ControllerObjects.OfType<Veltelio.Tuner>().FirstOrDefault();
            if (tuner != null)
            {
                var sonosAux = zone.ControllerObjects.OfType<Veltelio.SonosAux>().FirstOrDefault();
                var tileView = GetTileView<EvneRex.Views.RadioView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new EvneRex.Views.RadioView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }
                tileView!.SetParams(tuner, sonosAux, _client, themeHelper, _isTablet);
                if (addZoneNameToTileTitle)
                {
                    tileView.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }

                GridChildHeightType gridChildHeightType = (tuner.SetTunerVolumeAction != null || _isTablet) ? GridChildHeightType.Full : GridChildHeightType.WrapContent;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        public void InvalidateTunerImages()
        {
            ForEachTileView(tileView =>
            {
                if (tileView is EvneRex.Views.RadioView radioView)
                {
                    radioView.InvalidateImages();
                }
            });
        }

        /// <summary>
        /// Tile for the first media player object of this type in the zone. It always uses the full
        /// cell height.
        /// </summary>
        void AppleTv(Veltelio.Zone zone, bool addZoneNameToTileTitle = false)
        {
            if (_client == null) return;
            var appleTV = zone.ControllerObjects.OfType<Veltelio.AppleTV>().FirstOrDefault();
            if (appleTV != null)
            {
                var tileView = GetTileView<EvneRex.Views.AppleTvView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new EvneRex.Views.AppleTvView(Activity ?? Context);
                    SetTileView(zone.Id, tileView);
                }

                tileView!.SetParams(_client, themeHelper, appleTV);
                if (addZoneNameToTileTitle)
                {
                    tileView.Card.CardTitle.Text = zone.Name + ": " + tileView.Card.CardTitle.Text;
                }

                SetViewToGrid(tileView);
            }
        }
        #endregion

        #region CarCharger

        /// <summary>
        /// Car charger tile. The cached view keeps the zone and charger objects it was constructed
        /// with, because nothing re-applies them later. Auto-update is started again on every pass.
        /// </summary>
        private void CarCharger(Veltelio.Zone zone)
        {
            if (_client == null) return;

            var carCharger = zone.ControllerObjects.OfType<Veltelio.CarCharger>().FirstOrDefault();
            if (carCharger != null)
            {
                var tileView = GetTileView<CarChargerView>(zone.Id);
                if (tileView is null)
                {
                    tileView = new CarChargerView(Activity ?? Context, themeHelper, zone, carCharger, _client);
                    SetTileView(zone.Id, tileView);
                }

                tileView.StartAutoUpdate();

                GridChildHeightType gridChildHeightType = _cellConfig.ColumnCount == 1 ? GridChildHeightType.WrapContent : GridChildHeightType.Full;
                SetViewToGrid(tileView, gridChildHeightType, 0);
            }
        }

        #endregion
        #region Override Events Methods
        /// <summary>
        /// Releases subscriptions and tile resources before the base class tears the view down.
        /// </summary>
        public override void OnDestroyView()
        {
            CallViewOnDestroy();
            base.OnDestroyView();
        }

        /// <summary>
        /// Releases what the last tile pass opened: the live events handler, resources of cached
        /// tile views that implement the destroy interface, custom tiles, relay feedback handlers
        /// and camera views. The relay list is cleared so a later pass starts empty. The other
        /// lists are replaced by the next SetTilesWithOrder call.
        /// </summary>
        private void CallViewOnDestroy()
        {
            if (_trafficServerClient != null)
            {
                _trafficServerClient.EventReceived -= OnEventReceived;
            }

            ForEachTileView(tileView =>
            {
                if (tileView is IDestroyable destroyable)
                {
                    destroyable.OnDestroyView();
                }
            });
            _customTileViews.ForEach(obj =>
            {
                obj.OnDestroyView();
            });
            _relayFeedbacks.ForEach(r =>
            {
                r.Update -= OnRelayUpdate;
                // The cast or Delay may not apply to every feedback object. A failure is ignored
                // so the rest of the list is still released.
                try
                {
                    (r as Veltelio.BinaryInput).Delay.Update -= OnRelayDelayUpdate;
                }
                catch(Exception _) {}
            });
            _relayFeedbacks.Clear();

            _cameraViews.ForEach(obj =>
            {
                obj.OnDestroyView();
            });
        }
        #endregion
        #region Charts
        /// <summary>
        /// The charts tile of the last pass, or null after DestroyChartsView or when none was
        /// drawn.
        /// </summary>
        public ChartsView ChartsView
        {
            get
            {
                return _chartsView;
            }
        }
        /// <summary>
        /// Releases the charts tile and drops the reference, so ChartsView returns null until the
        /// next pass draws one.
        /// </summary>
        public void DestroyChartsView()
        {
            _chartsView?.OnDestroyView();
            _chartsView = null;
        }
        /// <summary>
        /// Charts tile, drawn only when the zone has chart data configured. A new view replaces the
        /// previous reference on every call, and its data load starts before it is placed.
        /// </summary>
        void Charts(Veltelio.Zone zone)
        {
            if (_client == null) return;
            if (_project == null) return;
            if (ZonesHelper.HasTileCharts(zone) == false) return;
            _chartsView = new ChartsView(Activity ?? Context, themeHelper, false, zone);
            _chartsView.ExpandClick += ChartsView_ExpandClick;
            _chartsView.LoadData();
            SetViewToGrid(_chartsView);
        }
        /// <summary>
        /// The sender must be a charts view, because its Zone is read to tell the delegate which
        /// zone's charts to expand.
        /// </summary>
        private void ChartsView_ExpandClick(object sender, EventArgs e)
        {
            var zone = (sender as ChartsView).Zone;
            zonesDelegate?.OnChartExpandClick(zone);
        }
        #endregion
        #region Helper Views
        /// <summary>
        /// Returns the first cached view of type T for the zone, or the default for T (null for
        /// views) when the zone has no entry or nothing matches.
        /// </summary>
        private T GetTileView<T>(Guid zoneId)
        {
            if (_tileViews.ContainsKey(zoneId))
            {
                List<View> views = _tileViews[zoneId];
                if (views != null)
                {
                    return views.OfType<T>().FirstOrDefault();
                }
            }
            return default;
        }

        /// <summary>
        /// Like GetTileView but also matches the blinds type, so simple and motorized tiles of one
        /// zone stay separate.
        /// </summary>
        private BlindsView GetBlindsTileView(Guid zoneId, Veltelio.BlindsType blindsType = Veltelio.BlindsType.Simple)
        {
            if (_tileViews.ContainsKey(zoneId))
            {
                List<View> views = _tileViews[zoneId];
                if (views != null)
                {
                    return views.OfType<BlindsView>().Where(tileView => tileView.BlindsType == blindsType).FirstOrDefault();
                }
            }
            return null;
        }

        /// <summary>
        /// Like GetTileView but also matches the status kind, so status, control and consumption
        /// tiles of one zone stay separate.
        /// </summary>
        private StatusView GetStatusTileView(Guid zoneId, BinaryType inputType)
        {
            if (_tileViews.ContainsKey(zoneId))
            {
                List<View> views = _tileViews[zoneId];
                if (views != null)
                {
                    return views.OfType<StatusView>().Where(tileView => tileView.InputType == inputType).FirstOrDefault();
                }
            }
            return null;
        }

        /// <summary>
        /// Visits every cached tile view of every zone. The action must not add to or remove from
        /// _tileViews, because the dictionary is being enumerated.
        /// </summary>
        private void ForEachTileView(Action<View> action)
        {
            foreach (var key in _tileViews.Keys)
            {
                List<View> views = _tileViews[key];
                if (views != null)
                {
                    views.ForEach(tileView =>
                    {
                        action.Invoke(tileView);
                    });
                }
            }
        }

        /// <summary>
        /// Appends the view to the zone's cached list, creating the list when the zone has no entry
        /// or a null one.
        /// </summary>
        private void SetTileView(Guid zoneId, View tileView)
        {
            if (_tileViews.ContainsKey(zoneId))
            {
                List<View> views = _tileViews[zoneId];
                if (views == null)
                {
                    _tileViews[zoneId] = views = new List<View>();
                }
                views.Add(tileView);
                return;
            }
            _tileViews.Add(zoneId, new List<View> { tileView });
        }
        #endregion
        #region Enums
        /// <summary>
        /// Height rule for SetViewToGrid: Full is one cell, NoBottom is one cell minus 60 dp, and
        /// WrapContent is the measured height capped at one cell.
        /// </summary>
        enum GridChildHeightType
        {
            Full,
            NoBottom,
            WrapContent
        }
        #endregion
    }
}
