/*
 * Runs the main screen of the selected project. OnCreate reuses or creates the controller client
 * held in AppData, starts the connection monitor and the alarm subscription, puts the zones
 * fragment in place and hooks the ProjectData events, which OnDestroy unhooks as the same set.
 * Drawer items push full-screen views onto a stack over the zones; back and the Next buttons pop
 * them, and the toolbar shows only while the stack is empty. Background tasks load the user info,
 * device configuration, roles and subscription data, and keep the SIP device registered. Logout
 * and project changes end this activity and start the next screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;
using Newtonsoft.Json;
using Veltelio;
using static Veltelio.ProjectData;
using EvneRex.Activities;
using EvneRex.Managers;
using EvneRex.PortSip;
using EvneRex.Views;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace EvneRex
{
	/// <summary>
	/// The main screen: the zones and their tiles, the toolbar with the connection state, the drawer
	/// whose items open the navigation views on top of the tiles, the controller link, SIP calls and
	/// the alarm dialogs.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Behind, LaunchMode = LaunchMode.SingleTask)]
	public class AutomationActivity : BaseActivity, IAboutView, IProfileView, IAccessView, IUpdatesView, IConnectionStateDelegate
	{
		/// <summary>
		/// Delay in milliseconds before a new registration attempt after SIP reports Disconnected.
		/// </summary>
		const int SipReconnectTimeout = 5000;
		/// <summary>
		/// Counted attempts stop at this limit until a Connected state or a fresh start resets the
		/// count.
		/// </summary>
		const int SipReconnectAttemptsMax = 10;

		[Bind(Resource.Id.drawer_layout)]
		DrawerLayout Drawer { get; set; }
		[Bind(Resource.Id.nav_view)]
		NavigationView Navigation { get; set; }
		[Bind(Resource.Id.toolbar)]
		View Toolbar { get; set; }
		[Bind(Resource.Id.toolbar_menu_button)]
		ImageView MenuButton { get; set; }
		[Bind(Resource.Id.toolbar_title)]
		TextView ToolbarTitle { get; set; }
		[Bind(Resource.Id.toolbar_info)]
		TextView ToolbarInfo { get; set; }
		[Bind(Resource.Id.toolbar_temperature)]
		TextView ToolbarTemperature { get; set; }
		[Bind(Resource.Id.navigation_container)]
		FrameLayout NavigationContainer { get; set; }
		[Bind(Resource.Id.rehashing_container)]
		FrameLayout RehashingContainer { get; set; }

		/// <summary>
		/// Set on create and on resume, and cleared on destroy only while it still points at this
		/// instance, so a newer instance that has taken it keeps it.
		/// </summary>
		public static AutomationActivity Instance { get; private set; }

		/// <summary>
		/// Shared with AppData.Global.Client; stays null when no project or token existed at
		/// creation.
		/// </summary>
		internal MultiplexingControllerClientManager _client;
		ConnectionStateMonitor _connectionStateMonitor;
		ClientSubscription _alarmSubscription;
		/// <summary>
		/// One entry per open alarm dialog, keyed by alarm id; each new event for an alarm closes
		/// its old dialog first.
		/// </summary>
		readonly Dictionary<long, AlarmCountdown> _alarmCountdowns = new Dictionary<long, AlarmCountdown>();
		/// <summary>
		/// Stack of views shown in NavigationContainer, with the last one on top; its count decides
		/// what back does and whether the toolbar may show.
		/// </summary>
		readonly List<View> _navigationViews = new List<View>();
		RehashingView _rehashingView;
		/// <summary>
		/// Created on first use by GetProjectUpdateManager, so the update check and the updates
		/// view share one instance.
		/// </summary>
		ProjectUpdateManager _projectUpdateManager;
		/// <summary>
		/// Null until LoadUserRoles succeeds once.
		/// </summary>
		List<UserAccessControl> _roles;
		int _sipReconnectAttempts;
		/// <summary>
		/// Whether the next incoming call plays a sound; it applies to one call and then goes back
		/// to true.
		/// </summary>
		bool _playCallSound = true;
		/// <summary>
		/// Set the first time the subscription view opens for an expiry, and never reset in this
		/// instance.
		/// </summary>
		bool _subscriptionExpiredShown;

		public ZonesFragment ZonesFragment { get; private set; }
		public SonosHelper SonosHelper { get; private set; }
		public LoggingType LoggingSourceId { get; set; }
		public bool UserIsOwner { get; private set; }

		/// <summary>
		/// True when this screen is paused and no call screen is showing in front of it.
		/// </summary>
		public bool IsAutomationAndCallActivityPaused => IsPaused && (CallActivity.Instance?.IsPaused ?? true);

		protected override void OnCreate(Bundle savedInstanceState, object[] args)
		{
			Instance = this;
			SetContentView(Resource.Layout.activity_automation);
			// Fills the [Bind] properties; every use of Drawer, Toolbar and the other bound views
			// below needs it first.
			InitializeBindings();

			ThemeHelper.PopulateNavigation(Navigation);
			Navigation.NavigationItemSelected += (sender, e) => OpenNavigationMenuItem(e.MenuItem.ItemId);
			MenuButton.Click += (sender, e) => { ZonesFragment?.CloseModals(); Drawer.OpenDrawer((int)GravityFlags.Start); };
			Toolbar.SetBackgroundColor(new Color(ThemeHelper.GetBackgroundColor()));
			ToolbarTitle.SetTextColor(ThemeHelper.TextColor);
			ToolbarTemperature.SetTextColor(ThemeHelper.TextColor);
			MenuButton.SetColorFilter(ThemeHelper.TextColor);
			ToolbarTitle.Text = Global.Project?.Name;

			_rehashingView = new RehashingView(this, ThemeHelper);
			_rehashingView.Click += (sender, e) => HideRehashingView(true);
			RehashingContainer.AddView(_rehashingView);
			// The rehashing overlay starts hidden; ShowRehashingView makes it visible.
			RehashingContainer.Visibility = ViewStates.Gone;

			// Without both a project and a token no client is made, _client stays null and the
			// toolbar shows not connected.
			if (Global.Project != null && Global.Token != null)
			{
				// The link outlives a reload of this screen; a new login clears it.
				_client = AppData.Global.Client;
				if (_client == null)
				{
					// The client is created and connected only when AppData holds none, so a
					// rebuilt screen reuses the running link.
					_client = AppData.Global.Client = MultiplexingControllerClientManager.GetClient(Global.Project, Global.Token.Hostname);
					_client.Connect();
				}
				_connectionStateMonitor = new ConnectionStateMonitor(_client, this, _logger);
				SubscribeAlarms(_client);
			}
			// Paints the link state once now; with a null client it reads NotConnected.
			OnClientStateChanged();
			SonosHelper = new SonosHelper(this);

			ZonesFragment = new ZonesFragment();
			// The fragment gets the controller client before it is committed, and that client may
			// be null.
			ZonesFragment.SetWebClient(_webClient, _client);
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, ZonesFragment).Commit();

			// ProjectData outlives this screen, so OnDestroy must remove each handler added here
			// or the handlers would keep running against a finished activity.
			Global.ProjectModified += OnProjectModified;
			Global.Rehashing += OnRehashing;
			Global.RehashingCompleted += OnRehashingCompleted;
			Global.RehashingFailed += OnRehashingFailed;
			Global.SubscriptionExpired += OnSubscriptionExpired;
			Global.ClientDeviceConfigModified += OnClientDeviceConfigModified;
			Global.ClientDeviceZoneModified += OnClientDeviceZoneModified;

			if (Global.Token != null)
			{
				FirebaseNotificationService.RegisterForPushNotifications();
				// Both loads run on the thread pool and keep their results in the preferences.
				Task.Run(LoadUserInfoAsync);
				Task.Run(LoadDeviceConfigAsync);
			}

			// The updates view opens at start only when the flag set by StartFirmwareUpdating is
			// on and UpdateInfoManager agrees.
			if (AppData.Global.IsShowUpdatedScreen && new UpdateInfoManager().ShowUpdatedControllersView())
				ShowUpdatesView(true);

			// A launch from a call notification goes straight on to the call screen.
			OpenCallActivityIfNeeded(Intent);
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			OpenCallActivityIfNeeded(intent);
		}

		/// <summary>
		/// A call notification opens this screen with the call extras; they are handed on to the call
		/// screen.
		/// </summary>
		void OpenCallActivityIfNeeded(Intent intent)
		{
			// A null intent or one not marked as coming from a notification is ignored.
			if (intent == null || !FirebaseNotificationService.IsFromNotification(intent))
				return;

			var callIntent = new Intent(this, typeof(CallActivity));
			// All extras of the incoming intent are copied onto the call intent.
			callIntent.PutExtras(intent);
			// The extras are consumed, so a re-creation does not open the call again.
			FirebaseNotificationService.SetIsFromNotification(intent, false);
			StartActivity(callIntent);
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Taken back on resume, since another instance may have claimed it meanwhile.
			Instance = this;
			// The subscription data is refreshed on each resume while a session exists.
			if (!Utils.IsFinishingOrDestroyed(this) && Global.Token != null && Global.Project != null)
				Task.Run(CheckSubscriptionAsync);
		}

		protected override void OnDestroy()
		{
			Global.ProjectModified -= OnProjectModified;
			Global.Rehashing -= OnRehashing;
			Global.RehashingCompleted -= OnRehashingCompleted;
			Global.RehashingFailed -= OnRehashingFailed;
			Global.SubscriptionExpired -= OnSubscriptionExpired;
			Global.ClientDeviceConfigModified -= OnClientDeviceConfigModified;
			Global.ClientDeviceZoneModified -= OnClientDeviceZoneModified;

			// Takes one count off the alarm subscription; at zero it removes the handlers and
			// closes every open alarm dialog.
			UnsubscribeAlarms();
			_connectionStateMonitor?.Unsubscribe();
			// The SIP handlers were added in StartReconnectSip, so they are removed only when a
			// manager exists.
			if (SipManager.Instance != null)
			{
				SipManager.Instance.InviteIncoming -= OnSipInviteIncoming;
				SipManager.Instance.InviteClosed -= OnSipInviteClosed;
				SipManager.Instance.RegistrationStateChanged -= OnSipRegistrationStateChanged;
			}

			// A newer instance may already hold Instance; it is left alone then.
			if (Instance == this)
				Instance = null;
			base.OnDestroy();
		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			// This activity handles orientation and size changes itself, so the zones layout must
			// be rebuilt here instead of by re-creation.
			ZonesFragment?.InvalidateLayout();
		}

		#region Navigation

		/// <summary>
		/// Back closes the topmost navigation view, then the drawer, then an open modal.
		/// </summary>
		public override void OnBackPressed()
		{
			// In kiosk mode back never leaves the screen once nothing is left to close.
			if (_navigationViews.Count > 0)
				CloseNavigationView();
			else if (Drawer.IsDrawerOpen((int)GravityFlags.Start))
				CloseNavigationMenu();
			else if (ZonesFragment?.IsModalViewOpened() == true)
				ZonesFragment.CloseModals();
			else if (!ApplicationPreferences.GetKioskMode())
				base.OnBackPressed();
		}

		public void CloseNavigationMenu()
		{
			// Posted to the UI thread so background tasks may call it.
			RunOnUiThread(() => Drawer.CloseDrawer((int)GravityFlags.Start));
		}

		public void OpenNavigationMenuItem(int itemId)
		{
			// Every menu item starts from an empty stack: the drawer and any modal close and all
			// navigation views are popped.
			CloseNavigationMenu();
			ZonesFragment?.CloseModals();
			while (_navigationViews.Count > 0)
				CloseNavigationView();

			if (itemId == Resource.Id.nav_profile)
			{
				var view = ShowNavigationView(new ProfileView(this) { parentDelegate = this });
				view.SetParams(Global.Token, ThemeHelper);
				// On a cache miss the info is fetched off the UI thread; LoadUserInfoAsync yields
				// an empty dictionary on failure, and that result is cached too.
				if (!view.LoadUserInfoFromCache())
					Task.Run(async () => view.SaveUserInfoToCache(await LoadUserInfoAsync()));
			}
			else if (itemId == Resource.Id.nav_access)
				ShowAccessViewAsync().ConfigureAwait(false);
			else if (itemId == Resource.Id.nav_tiles)
				ShowNavigationView(CreateTilesView()).LoadData();
			else if (itemId == Resource.Id.nav_devices)
				ShowNavigationView(CreateDevicesView()).LoadDataAsync().ConfigureAwait(false);
			else if (itemId == Resource.Id.nav_equipments)
				ShowNavigationView(new EquipmentsView(this)).LoadData();
			else if (itemId == Resource.Id.nav_updates)
				CheckSoftwareUpdateAsync(true).ConfigureAwait(false);
			else if (itemId == Resource.Id.nav_settings)
				ShowNavigationView(new SettingsView(this)).SetParams(ThemeHelper);
			else if (itemId == Resource.Id.nav_theme)
				ShowNavigationView(new ThemeSettingsView(this)).SetParams(ThemeHelper);
			else if (itemId == Resource.Id.nav_subscription)
				ShowNavigationView(new SubscriptionView(this)).SetParams(Global.Token, Global.Project, ThemeHelper, _webClient);
			else if (itemId == Resource.Id.nav_help)
			{
				var view = ShowNavigationView(new HelpView(this));
				// The support view is pushed above the help view, so back returns to help.
				view.ContactSupportClick += (sender, e) => ShowNavigationView(new SupportView(this)).LoadData();
			}
			else if (itemId == Resource.Id.nav_console)
			{
				// The console marks itself as the logging source; closing it resets the source
				// unless the debug log is active.
				LoggingSourceId = LoggingType.Console;
				ShowNavigationView(new ConsoleView(this)).LoadData();
			}
			else if (itemId == Resource.Id.nav_about)
			{
				// The about view reports its link taps back through parentDelegate to
				// OnPrivacyPolicyClicked and OnTermsOfUsageClicked.
				var view = ShowNavigationView(new AboutView(this) { parentDelegate = this });
				view.SetParams(ThemeHelper);
			}
			else if (itemId == Resource.Id.nav_logout)
				Utils.ShowAlert(this, null, Resource.String.logout_confirm, Resource.String.cancel, null, Resource.String.logout, (sender, e) => LogoutAsync().ConfigureAwait(false));
		}

		T ShowNavigationView<T>(T view) where T : View
		{
			// Returns the view it was given, typed as passed in, so callers can chain its setup
			// call.
			_navigationViews.Add(view);
			NavigationContainer.AddView(view, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
			NavigationContainer.Visibility = ViewStates.Visible;
			ToggleToolbar(false);
			return view;
		}

		/// <summary>
		/// Removes the topmost view and lets the one beneath see what it left behind.
		/// </summary>
		void CloseNavigationView()
		{
			// The stack must not be empty, since Last throws otherwise; every caller checks Count
			// or pops only views it pushed.
			var view = _navigationViews.Last();
			_navigationViews.Remove(view);
			NavigationContainer.RemoveView(view);
			// Hides a keyboard that a field of the removed view may have left open.
			HideKeyboard();

			// When the closed details view holds a user for whom IsErasured is true, the access
			// view beneath, if it is next on the stack, deletes that user's invitation.
			if (view is AccessDetailsView accessDetailsView && accessDetailsView._user != null && accessDetailsView._user.IsErasured())
				(_navigationViews.LastOrDefault() as AccessView)?.DeleteUserInvitationAsync(accessDetailsView._user).ConfigureAwait(false);
			else if (view is TilesView)
				ZonesFragment?.ReloadHomeIfNeeded();
			else if (view is SupportView || view is ConsoleView)
			{
				// Leaving support or console drops the logging source unless the debug log keeps
				// it running.
				if (!Logger.Instance.IsDebugLogActive)
					LoggingSourceId = LoggingType.None;
			}

			// Only when the last view goes are the container hidden and the toolbar shown again.
			if (_navigationViews.Count == 0)
			{
				NavigationContainer.Visibility = ViewStates.Gone;
				ToggleToolbar(true);
			}
		}

		TilesView CreateTilesView()
		{
			var tilesView = new TilesView(this);
			// Adding a tile opens zone selection; when it finishes, this tiles view reloads.
			tilesView.TileAddClick += (sender, e) => ShowTileZonesView(false, () => tilesView.LoadData());
			tilesView.MacroTileClick += (sender, e) =>
			{
				var macrosView = ShowNavigationView(new TileMacrosView(this));
				// For a macro tile the macros view's Next goes on to zone selection with macros
				// on, and the macros view reloads afterwards.
				macrosView.NextClick += (s, a) => ShowTileZonesView(true, () => macrosView.LoadData());
				macrosView.LoadData();
			};
			tilesView.LoadData();
			return tilesView;
		}

		/// <summary>
		/// The zone list, then the zone's tiles; Next there closes both and refreshes the view below.
		/// </summary>
		void ShowTileZonesView(bool hasMacros, Action reload)
		{
			var zonesView = ShowNavigationView(new TileZonesView(this));
			zonesView.TileZoneClick += (sender, e) =>
			{
				var tilesView = ShowNavigationView(new TileZoneTilesView(this));
				tilesView.NextClick += (s, a) =>
				{
					// The two pops remove the zone tiles view and the zone list, leaving the view
					// that started the flow on top for reload to refresh.
					CloseNavigationView();
					CloseNavigationView();
					reload();
				};
				tilesView.LoadData(e.Item.ZoneId.Value, hasMacros);
			};
			zonesView.LoadData(hasMacros);
		}

		DevicesView CreateDevicesView()
		{
			var devicesView = new DevicesView(this);
			devicesView.DeviceAddClick += (sender, e) =>
			{
				// Each device type tap opens the media device list; the chosen type is not read.
				var typesView = ShowNavigationView(new DeviceTypesView(this));
				typesView.DeviceTypeClick += (s, a) =>
				{
					var sonosView = ShowNavigationView(new SonosDevicesView(this));
					// Two steps, the type list and the device list, lie before the zone step, so
					// saving pops four views in all.
					sonosView.NextClick += (s1, a1) => ShowDeviceZonesView(sonosView.SelectedItem, 2, devicesView,
						(zoneId, channels, completion) => SonosHelper.AddDevice(sonosView.SelectedItemPosition, zoneId, channels, completion));
					sonosView.LoadDataAsync().ConfigureAwait(false);
				};
				typesView.LoadData();
			};
			// Editing a device has no earlier steps, so saving pops just the zone and channel
			// views; the device's current zone id is passed as the one to change.
			devicesView.DeviceClick += (sender, e) => ShowDeviceZonesView(e.Item, 0, devicesView,
				(zoneId, channels, completion) => SonosHelper.UpdateDevice(e.Item.ZoneId.Value, zoneId, channels, completion));
			return devicesView;
		}

		/// <summary>
		/// The zone and channel steps of adding or changing a media device; saving closes the steps and
		/// the screens before them, then reloads the device list.
		/// </summary>
		void ShowDeviceZonesView(ListItem deviceItem, int previousSteps, DevicesView devicesView, Action<Guid, List<RadioChannel>, Action<Veltelio.UnityWebService.Client.ApiException>> save)
		{
			var zonesView = ShowNavigationView(new DeviceZonesView(this));
			zonesView.NextClick += (sender, e) =>
			{
				var channelsView = ShowNavigationView(new DeviceChannelsView(this));
				channelsView.NextClick += (s, a) =>
				{
					OnProgress(Resource.String.in_progress);
					// A zone must be selected before Next, since Value is read without a check.
					save(zonesView.SelectedZoneId.Value, channelsView.SelectedChannels, ex => RunOnUiThread(() =>
					{
						DismissProgress();
						// On an error the steps stay open; the progress dismiss runs either way.
						if (ex != null)
							return;
						// Example: adding gives previousSteps 2 and pops channels, zones, device
						// list and types, four views; editing gives 0 and pops two.
						for (var i = 0; i < previousSteps + 2; i++)
							CloseNavigationView();
						devicesView.LoadDataAsync().ConfigureAwait(false);
					}));
				};
				channelsView.LoadDataAsync(deviceItem).ConfigureAwait(false);
			};
			zonesView.LoadData(deviceItem);
		}

		async Task ShowAccessViewAsync()
		{
			OnProgress(Resource.String.progress_wait);
			// The continuation runs off the UI thread, so the view is built inside RunOnUiThread.
			await LoadUserRoles().ConfigureAwait(false);
			RunOnUiThread(() =>
			{
				DismissProgress();
				var view = ShowNavigationView(new AccessView(this) { parentDelegate = this });
				// An empty list is passed when no load has succeeded yet and _roles is still null.
				view.SetParams(ThemeHelper, _webClient, _roles ?? new List<UserAccessControl>());
			});
		}

		void ShowUpdatesView(bool isModal)
		{
			var view = ShowNavigationView(new UpdatesView(this) { parentDelegate = this });
			// The view's close callback runs OnBackPressed, which pops it as the top view.
			view.SetParams((sender, e) => OnBackPressed(), _client, GetProjectUpdateManager(), new UpdateInfoManager(), isModal);
		}

		ProjectUpdateManager GetProjectUpdateManager()
		{
			// Made once with the token, project and client current at that moment, then reused.
			return _projectUpdateManager ??= new ProjectUpdateManager(Global.Token, Global.Project, _client);
		}

		public void OnPrivacyPolicyClicked()
		{
			ShowNavigationView(new PrivacyPolicyView(this)).SetParams(ThemeHelper, _webClient);
		}

		public void OnTermsOfUsageClicked()
		{
			ShowNavigationView(new PrivacyPolicyView(this)).SetParamsAsTermsOfUsage(ThemeHelper);
		}

		public void OnChangePasswordClicked()
		{
			ShowNavigationView(new PasswordView(this)).SetParams(Global.Token, ThemeHelper);
		}

		public void OnUserDetailsClicked(UserAccessControl role)
		{
			ShowNavigationView(new AccessDetailsView(this)).SetParams(ThemeHelper, role, _webClient);
		}

		public void OnUserInviteClicked()
		{
			ShowNavigationView(new AccessInviteView(this)).SetParams(ThemeHelper, _webClient);
		}

		/// <summary>
		/// Opens a link such as "company.example/personvernpolicy/" in the browser.
		/// </summary>
		public void LinkClick(string link)
		{
			StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://www." + link)));
		}

		#endregion

		#region Toolbar, rehashing view, background

		public void ToggleToolbar(bool show)
		{
			// Shown only when asked and the stack is empty, so no caller can bring the toolbar up
			// over a navigation view.
			RunOnUiThread(() => Toolbar.Visibility = show && _navigationViews.Count == 0 ? ViewStates.Visible : ViewStates.Gone);
		}

		public void ShowRehashingView(RehashingViewState state)
		{
			RunOnUiThread(() =>
			{
				RehashingContainer.Visibility = ViewStates.Visible;
				_rehashingView.ShowState(state);
			});
		}

		/// <summary>
		/// Hides the loading state; a project update keeps its view until it ends, and its result
		/// stays until it is tapped.
		/// </summary>
		public void HideRehashingView(bool result = false)
		{
			RunOnUiThread(() =>
			{
				// Example: Loading hides on any call; ProjectUpdateSuccess, ProjectUpdateFail and
				// ProjectNoRebuild hide only with result true, which the overlay's tap passes;
				// other states stay.
				var state = _rehashingView.CurrentState;
				if (state == RehashingViewState.Loading || result && (state == RehashingViewState.ProjectUpdateSuccess || state == RehashingViewState.ProjectUpdateFail || state == RehashingViewState.ProjectNoRebuild))
					RehashingContainer.Visibility = ViewStates.Gone;
			});
		}

		public void SetBackgroundImage(byte[] image)
		{
			ZonesFragment?.SetBackgroundImage(image);
		}

		/// <summary>
		/// Shows the current outside temperature of the project's location beside the title.
		/// </summary>
		public void SubscribeOutsideTemperature()
		{
			// The project is read once, so a later change does not affect this request.
			var project = Global.Project;
			if (project == null)
				return;

			var location = GetString(Resource.String.weather_location);
			Task.Run(async () =>
			{
				try
				{
					// One forecast is asked for, using the location string resource, and only its
					// first entry is used.
					var forecast = (await project.GetWeatherForecastAsync(location, 1, WeatherHelper.UserAgent).ConfigureAwait(false))?.FirstOrDefault();
					if (forecast != null)
						RunOnUiThread(() => ToolbarTemperature.Text = $"{Math.Round(forecast.TemperatureInCelsius)}°");
				}
				catch (Exception ex)
				{
					// A failure is only logged, and the temperature keeps its previous text.
					Logger.Debug($"AutomationActivity SubscribeOutsideTemperature: {ex.Message}", DebugOptions.App);
				}
			});
		}

		#endregion

		#region Controller link

		public void OnClientStateChanged()
		{
			// A null client counts as NotConnected.
			var state = _client?.ConnectionLastState ?? MultiplexingClientConnectionState.NotConnected;
			int color;
			int text;
			switch (state)
			{
				case MultiplexingClientConnectionState.ConnectedLocal:
				case MultiplexingClientConnectionState.ConnectedRemote:
					// Example: ConnectedRemote shows green with the remote text;
					// ConnectedRemoteNoAhc shows yellow with the controller offline text; any
					// state without a case shows red.
					color = ThemeHelper.GetToolbarGreenString();
					text = state == MultiplexingClientConnectionState.ConnectedLocal ? Resource.String.toolbar_connected_local : Resource.String.toolbar_connected_remote;
					break;
				case MultiplexingClientConnectionState.Connecting:
				case MultiplexingClientConnectionState.ConnectedRemoteNoAhc:
					color = ThemeHelper.GetToolbarYellowString();
					text = state == MultiplexingClientConnectionState.Connecting ? Resource.String.toolbar_connecting : Resource.String.toolbar_controller_offline;
					break;
				default:
					color = ThemeHelper.GetToolbarRedString();
					text = Resource.String.toolbar_not_connected;
					break;
			}

			// Colour and text are chosen on the calling thread and applied on the UI thread.
			RunOnUiThread(() =>
			{
				ToolbarInfo.SetTextColor(new Color(color));
				// While logging for support runs, the toolbar says so instead.
				ToolbarInfo.Text = GetString(LoggingSourceId == LoggingType.Support ? Resource.String.toolbar_logging : text);
			});
		}

		public void OnConnected()
		{
			// After a connect the last zone is selected again.
			RunOnUiThread(() => ZonesFragment?.ReSelectLastZone());
		}

		public void OnAppCommands(ControllerClient.AppCommandsEventArgs e)
		{
		}

		/// <summary>
		/// The controller refused the token, so the session ends.
		/// </summary>
		public override void OnInvalidToken()
		{
			// The logout is started from the UI thread.
			RunOnUiThread(() => LogoutAsync().ConfigureAwait(false));
		}

		/// <summary>
		/// One alarm subscription per client: a second call for the same client only counts it.
		/// </summary>
		void SubscribeAlarms(MultiplexingControllerClientManager client)
		{
			// For the same client only the count rises; UnsubscribeAlarms removes the handlers
			// once the count reaches zero.
			if (_alarmSubscription?.Client == client)
			{
				_alarmSubscription.Count++;
				return;
			}

			// A different client replaces the old subscription, whose handlers go first.
			UnsubscribeAlarms();
			_alarmSubscription = new ClientSubscription(client);
			client.AlarmTriggered += OnAlarmTriggered;
			client.AlarmCancelled += OnAlarmCancelled;
			client.AlarmCountdown += OnAlarmCountdown;
			// An aborted countdown closes its dialog the same way a cancelled alarm does.
			client.AlarmCountdownAborted += OnAlarmCancelled;
		}

		void UnsubscribeAlarms()
		{
			// The decrement comes first: a count of 2 drops to 1 and returns, while a count of 1
			// drops to 0 and goes on.
			if (_alarmSubscription == null || --_alarmSubscription.Count > 0)
				return;

			var client = _alarmSubscription.Client;
			client.AlarmTriggered -= OnAlarmTriggered;
			client.AlarmCancelled -= OnAlarmCancelled;
			client.AlarmCountdown -= OnAlarmCountdown;
			client.AlarmCountdownAborted -= OnAlarmCancelled;
			_alarmSubscription = null;
			// The keys are copied first, because CloseAlarm removes entries during the loop.
			foreach (var id in _alarmCountdowns.Keys.ToList())
				CloseAlarm(id);
		}

		void OnAlarmTriggered(object sender, AlarmEventArgs e)
		{
			var alarm = e.Alarm;
			RunOnUiThread(() =>
			{
				// Any dialog for this id closes first, so each alarm has at most one.
				CloseAlarm(alarm.Id);
				ShowAlarmDialog(alarm, GetString(Resource.String.alarm_triggered));
			});
		}

		void OnAlarmCancelled(object sender, AlarmEventArgs e)
		{
			RunOnUiThread(() => CloseAlarm(e.Alarm.Id));
		}

		/// <summary>
		/// The dialog counts down the seconds the controller gives before the alarm goes off.
		/// </summary>
		void OnAlarmCountdown(object sender, AlarmEventArgs e)
		{
			var alarm = e.Alarm;
			// The seconds come from the project's countdown object for this alarm; with none found
			// they are 0, the loop never runs and the dialog shows 0.
			var seconds = Global.Project?.ControllerObjects.Values.OfType<Veltelio.AlarmCountdown>().FirstOrDefault(c => c.Alarm == alarm)?.Interval ?? 0;
			RunOnUiThread(() =>
			{
				CloseAlarm(alarm.Id);
				var countdown = ShowAlarmDialog(alarm, GetString(Resource.String.alarm_countdown, seconds));
				// CloseAlarm cancels this source, and Task.Delay then throws, ending the loop.
				var cancellationTokenSource = countdown.CancellationTokenSource = new CancellationTokenSource();
				countdown.CountdownTask = Task.Run(async () =>
				{
					while (seconds > 0)
					{
						// Example: an interval of 3 shows 3, then 2, 1 and 0 at one-second steps,
						// and the dialog stays open until closed.
						await Task.Delay(1000, cancellationTokenSource.Token).ConfigureAwait(false);
						seconds--;
						RunOnUiThread(() => countdown.AlertDialog?.SetMessage(GetString(Resource.String.alarm_countdown, seconds)));
					}
				}, cancellationTokenSource.Token);
			});
		}

		AlarmCountdown ShowAlarmDialog(Alarm alarm, string message)
		{
			var countdown = new AlarmCountdown { Alarm = alarm };
			// The indexer replaces any earlier entry for the same id.
			_alarmCountdowns[alarm.Id] = countdown;
			countdown.AlertDialog = Utils.ShowOkAlert(this, alarm.FriendlyName ?? alarm.Name, message, true, () => CloseAlarm(alarm.Id));
			return countdown;
		}

		void CloseAlarm(long alarmId)
		{
			// Unknown ids are ignored, so closing twice is harmless.
			if (!_alarmCountdowns.TryGetValue(alarmId, out var countdown))
				return;

			// The entry goes before the dialog is dismissed, so a second CloseAlarm for the same
			// id does nothing.
			_alarmCountdowns.Remove(alarmId);
			countdown.CancellationTokenSource?.Cancel();
			countdown.AlertDialog?.Dismiss();
		}

		#endregion

		#region Project data

		void OnProjectModified(object sender, ProjectModifiedEventArgs e)
		{
			// Any project change rebuilds the whole screen.
			ReloadAsync();
		}

		void OnRehashing(object sender, ProjectModifiedEventArgs e)
		{
			// The overlay shows only while a requested change awaits the rehash.
			if (AppData.Global.IsAwaitingRehash)
				ShowRehashingView(RehashingViewState.DownloadingChanges);
		}

		void OnRehashingCompleted(object sender, ProjectModifiedEventArgs e)
		{
			if (AppData.Global.IsAwaitingRehash)
			{
				// The flag is cleared first, so the result shows once per request.
				AppData.Global.IsAwaitingRehash = false;
				ShowRehashingView(RehashingViewState.ProjectUpdateSuccess);
			}

			// The saved login is replaced by the current token and project before the screen
			// reloads.
			_loginManager.DeleteAll();
			_loginManager.Add(Global.Token, Global.Project);
			ReloadAsync();
		}

		void OnRehashingFailed(object sender, RehashingFailedEventArgs e)
		{
			if (AppData.Global.IsAwaitingRehash)
			{
				AppData.Global.IsAwaitingRehash = false;
				ShowRehashingView(RehashingViewState.ProjectUpdateFail);
			}
		}

		/// <summary>
		/// The traffic server refuses a project whose subscription has run out; the subscription view
		/// then shows the days left and the renewal, once per session.
		/// </summary>
		void OnSubscriptionExpired(object sender, SubscriptionExpiredEventArgs e)
		{
			// Events that are not an expiry, and any after the first, are ignored.
			if (!e.IsSubscriptionExpired || _subscriptionExpiredShown)
				return;

			_subscriptionExpiredShown = true;
			// OpenNavigationMenuItem clears the stack before showing the subscription view.
			RunOnUiThread(() => OpenNavigationMenuItem(Resource.Id.nav_subscription));
		}

		void OnClientDeviceConfigModified(object sender, EventArgs e)
		{
			// A device configuration change invalidates each kind of tile image in the current
			// zone.
			ZonesFragment?.InvalidateCurrentZoneLightImages();
			ZonesFragment?.InvalidateCurrentZoneMacrosImages();
			ZonesFragment?.InvalidateCurrentZoneTunerImages();
			ZonesFragment?.InvalidateCurrentZoneCustomTileImage();
		}

		void OnClientDeviceZoneModified(object sender, ZoneModifiedEventArgs e)
		{
			ZonesFragment?.InvalidateMenu();
		}

		/// <summary>
		/// Rebuilds the screen from the current project and theme.
		/// </summary>
		public Task ReloadAsync()
		{
			RunOnUiThread(() =>
			{
				// A screen already finishing is not reloaded again, so two quick events start one
				// new screen.
				if (Utils.IsFinishingOrDestroyed(this))
					return;
				// A fresh instance is started and this one finished, so OnCreate runs again
				// against the current project and theme.
				StartActivity(new Intent(this, typeof(AutomationActivity)));
				Finish();
			});
			// The work is only posted, so the task is done at once and not when the new screen is
			// up.
			return Task.CompletedTask;
		}

		/// <summary>
		/// The zone shown now; before the zone menu has one, the last shown zone or else the home.
		/// </summary>
		public Zone GetSelectedZone(bool orLastShown)
		{
			var project = Global.Project;
			// With no project or no home zone there is nothing to select.
			if (project?.Zone == null)
				return null;
			// Once the fragment has its view, its selection wins.
			if (ZonesFragment?.View != null)
				return ZonesFragment.GetSelectedZone();
			// Example: a saved id that fails to parse, or names no zone of the project, falls back
			// to the home zone.
			if (orLastShown && Guid.TryParse(prefs.GetLastZoneId(), out var zoneId) && project.Zones.TryGetValue(zoneId, out var zone))
				return zone;
			return project.Zone;
		}

		#endregion

		#region Licence, roles, preferences, updates

		public static int GetDaysToExpiryForProject(Project project)
		{
			// -1 means no controller to read the licence from.
			if (project?.Controller == null)
				return -1;

			// Zero is allowed for an expired licence, as in ProjectData.
			var days = (int)((project.Controller.LicenseExpireTimeLocal - DateTime.Now)?.TotalDays ?? 0);
			// Example: an expiry 2.7 days ahead gives 2; one already past gives a negative number
			// and so 0; no expiry time also gives 0.
			return days >= 0 ? days : 0;
		}

		public int GetDaysToExpiryForSelectedProject()
		{
			return GetDaysToExpiryForProject(Global.Project);
		}

		/// <summary>
		/// Asks the web service for the licence expiry and the subscription products, so the charts
		/// and the subscription view see what the licence says now and what can be bought.
		/// </summary>
		async Task CheckSubscriptionAsync()
		{
			try
			{
				await _webClient.GetProjectLicenseExpireTimeAsync(Global.Token, Global.Project).ConfigureAwait(false);
				// The products are stored as JSON in the preferences.
				prefs.SaveSubscriptions(JsonConvert.SerializeObject(await _webClient.GetSubscriptionProductsAsync(Global.Token, Global.Project.Id).ConfigureAwait(false)));
			}
			catch (Exception ex)
			{
				// A failure is only logged, and the stored products stay as they were.
				Logger.Debug($"AutomationActivity CheckSubscriptionAsync: {ex.Message}", DebugOptions.Api);
			}
		}

		/// <summary>
		/// Loads the users of the project, or of the residence in zone mode, with their invitations.
		/// </summary>
		public async Task LoadUserRoles()
		{
			var token = Global.Token;
			var project = Global.Project;
			// Without a session the roles stay as they were.
			if (token == null || project == null)
				return;

			try
			{
				// In zone mode the home zone's residents and invitations are read; otherwise the
				// project's users and invitations.
				if (prefs.IsZoneMode)
				{
					var residents = await _webClient.GetZoneResidentsAsync(token, project.Zone.Id).ConfigureAwait(false);
					var invitations = await _webClient.GetUserInvitationsZonesAsync(token, project.Zone.Id).ConfigureAwait(false);
					_roles = UserAccessControl.ConvertFrom(UserAccessControl.MapZoneRoles(residents.ToList()), invitations);
				}
				else
				{
					var users = await _webClient.GetProjectUsersAsync(token, project.Id).ConfigureAwait(false);
					var invitations = await _webClient.GetUserInvitationsAsync(token, project).ConfigureAwait(false);
					_roles = UserAccessControl.ConvertFrom(UserAccessControl.MapProjectRoles(users.ToList()), invitations);
				}

				var userId = prefs.UserId;
				// The user counts as owner when an entry with the stored user id has Owner or
				// ResidenceOwner; ids are compared as strings.
				UserIsOwner = _roles.Any(r => r.UserId?.ToString() == userId && (r.Role == UserRole.Owner || r.Role == UserRole.ResidenceOwner));
			}
			catch (Exception ex)
			{
				// On failure _roles and UserIsOwner keep their previous values.
				OnError(ex);
			}
		}

		public async Task<bool> UpdateProjectPreferencesAsync(bool isLoggingEnabled, bool isAdaptiveHeatingEnabled)
		{
			try
			{
				await _webClient.UpdateProjectPreferencesAsync(Global.Token, Global.Project.Id, isLoggingEnabled, isAdaptiveHeatingEnabled).ConfigureAwait(false);
				return true;
			}
			catch (Exception ex)
			{
				Logger.Debug($"AutomationActivity UpdateProjectPreferencesAsync: {ex.Message}", DebugOptions.Api);
				// On failure both waiting flags are cleared, so nothing waits for a profile or a
				// rehash.
				Global.HasToWaitForNewProfile = false;
				AppData.Global.IsAwaitingRehash = false;
				return false;
			}
		}

		/// <summary>
		/// Looks for new controller firmware; the updates view opens when there is any, or always when
		/// it is asked for from the menu.
		/// </summary>
		public async Task CheckSoftwareUpdateAsync(bool showView = false)
		{
			var projectUpdateManager = GetProjectUpdateManager();
			// Posted to the UI thread, since this method may run off it.
			RunOnUiThread(() => OnProgress(Resource.String.progress_wait));
			try
			{
				// During a firmware update no new check runs, and the pending count comes from the
				// earlier check.
				if (!projectUpdateManager.IsFirmwareUpdating)
					await projectUpdateManager.CheckForUpdatesAsync().ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// An error goes to OnError, and no view or toast follows.
				OnError(ex);
				return;
			}

			RunOnUiThread(() =>
			{
				DismissProgress();
				// Example: from the menu, showView is true and the view opens even with zero
				// pending; otherwise it opens only with pending updates, else a toast says there
				// are none.
				if (showView || projectUpdateManager.HowManyPendingUpdate() > 0)
				{
					// The stack is cleared so the updates view is the only view shown.
					while (_navigationViews.Count > 0)
						CloseNavigationView();
					ShowUpdatesView(false);
				}
				else
					Utils.ShowToast(this, Resource.String.updates_none);
			});
		}

		/// <summary>
		/// The updates view started the update; after it the next start shows what was updated.
		/// </summary>
		public void StartFirmwareUpdating(bool sendUpdatingToServer = true)
		{
			// The flag is kept for the project and read by the next OnCreate.
			AppData.Global.IsShowUpdatedScreen = true;
			// With false only the flag is set and nothing is sent.
			if (!sendUpdatingToServer)
				return;

			Task.Run(async () =>
			{
				try
				{
					await GetProjectUpdateManager().StartUpdatingAsync().ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					// The error is shown on the UI thread.
					RunOnUiThread(() => OnError(ex));
				}
			});
		}

		public void FirmwareUpdateFailed(ControllerFirmware FailedController)
		{
			RunOnUiThread(() => OnError(GetString(Resource.String.UpdatesFailed), FailedController.GetControllerName()));
		}

		#endregion

		#region Settings results

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// Only the background image picker's successful result with a URI goes on.
			if (requestCode != SettingsView.BackgroundImageRequestCode || resultCode != Result.Ok || data?.Data == null)
				return;

			Bitmap bitmap;
			// The stream is closed once the bitmap is decoded.
			using (var stream = ContentResolver.OpenInputStream(data.Data))
				bitmap = BitmapFactory.DecodeStream(stream);
			// The picked URI's text serves as the image id.
			var imageId = data.Data.ToString();
			var image = ApplicationPreferences.SaveBackgroundImage(imageId, bitmap);
			ApplicationPreferences.SaveBackgroundImageToRealm(imageId, image);
			SetBackgroundImage(image);
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			// An empty result, as from a cancelled request, counts as denied.
			var granted = grantResults.Length > 0 && grantResults[0] == Permission.Granted;
			if (requestCode == ZoneFragment.PERMISSIONS_REQUEST_EXTERNAL_STORAGE && granted)
				SetBackgroundImage(ApplicationPreferences.GetBackgroundImage());
			else if (requestCode == SettingsView.PERMISSIONS_REQUEST_EXTERNAL_STORAGE && !granted)
			{
				// Without the permission no image can be picked, so the background switch goes back off.
				var settingsView = _navigationViews.OfType<SettingsView>().FirstOrDefault();
				settingsView?.SetSwitchCheckedValue(settingsView.BackgroundSwitch, false);
			}
		}

		#endregion

		#region Profile, SIP, logging, logout

		async Task<Dictionary<string, string>> LoadUserInfoAsync()
		{
			try
			{
				var info = await Global.Token.GetUserInfoAsync().ConfigureAwait(false);
				// Each entry is kept as a string preference under its own key.
				foreach (var item in info)
					prefs.SaveString(item.Key, item.Value);
				return info;
			}
			catch (Exception ex)
			{
				Logger.Debug($"AutomationActivity LoadUserInfoAsync: {ex.Message}", DebugOptions.Api);
				// An empty dictionary on failure lets callers iterate and cache without a null
				// check.
				return new Dictionary<string, string>();
			}
		}

		/// <summary>
		/// The device configuration says whether this panel takes door calls; its SIP device is kept
		/// in the preferences and registered.
		/// </summary>
		async Task LoadDeviceConfigAsync()
		{
			try
			{
				var deviceConfig = await Global.Token.GetDeviceConfigAsync().ConfigureAwait(false);
				prefs.SaveSipDevice(deviceConfig.SipDevice);
			}
			catch (Exception ex)
			{
				Logger.Debug($"AutomationActivity LoadDeviceConfigAsync: {ex.Message}", DebugOptions.Sip);
			}

			// Registration runs when a SIP device is stored, even if this load failed and an
			// earlier one stored it.
			if (prefs.IsSipDeviceExists())
				StartReconnectSip(0, false, true);
		}

		/// <summary>
		/// Registers the SIP device again after reconnectTimeout ms; failed attempts are counted up to
		/// a limit unless saveTriedAttemptsCount starts the count anew.
		/// </summary>
		public void StartReconnectSip(int reconnectTimeout, bool saveTriedAttemptsCount, bool playSound)
		{
			_playCallSound = playSound;
			// False starts a fresh count, as at startup.
			if (!saveTriedAttemptsCount)
				_sipReconnectAttempts = 0;
			// Example: after ten counted attempts further retries return at once until a Connected
			// state or a fresh start resets the count.
			if (_sipReconnectAttempts >= SipReconnectAttemptsMax)
				return;
			_sipReconnectAttempts++;

			Task.Run(async () =>
			{
				// The delay runs on the thread pool, so the caller does not wait for it.
				await Task.Delay(reconnectTimeout).ConfigureAwait(false);
				var sipDevice = prefs.GetSipDevice();
				if (sipDevice == null || Utils.IsFinishingOrDestroyed(this))
					return;

				SipManager.Initialize();
				var sipManager = SipManager.Instance;
				// Each handler is removed before it is added, so repeated attempts never attach it
				// twice.
				sipManager.InviteIncoming -= OnSipInviteIncoming;
				sipManager.InviteIncoming += OnSipInviteIncoming;
				sipManager.InviteClosed -= OnSipInviteClosed;
				sipManager.InviteClosed += OnSipInviteClosed;
				sipManager.RegistrationStateChanged -= OnSipRegistrationStateChanged;
				sipManager.RegistrationStateChanged += OnSipRegistrationStateChanged;
				sipManager.ReconnectIsEnabled = true;
				// An existing registration is dropped before registering again.
				if (sipManager.RegistrationState == SipRegistrationState.Connected)
					sipManager.Unregister();
				sipManager.Register(sipDevice);
			});
		}

		void OnSipRegistrationStateChanged(object sender, int statusCode)
		{
			var sipManager = (SipManager)sender;
			// Connected resets the count; Disconnected with reconnect enabled retries after
			// SipReconnectTimeout, keeping the count.
			if (sipManager.RegistrationState == SipRegistrationState.Connected)
				_sipReconnectAttempts = 0;
			else if (sipManager.RegistrationState == SipRegistrationState.Disconnected && sipManager.ReconnectIsEnabled)
				StartReconnectSip(SipReconnectTimeout, true, _playCallSound);
		}

		void OnSipInviteIncoming(object sender, string callerName)
		{
			// The caller name is stored even when a call screen is already open, and no second one
			// starts.
			CallActivity.CallerName = callerName;
			if (CallActivity.Instance != null)
				return;

			var intent = new Intent(this, typeof(CallActivity));
			intent.PutExtra("isIncomingCall", true);
			intent.PutExtra("callerName", callerName);
			MediaHelper.SetIsPlaySound(intent, _playCallSound);
			// The sound choice covers this call only.
			_playCallSound = true;
			RunOnUiThread(() => StartActivity(intent));
		}

		void OnSipInviteClosed(object sender, EventArgs e) => CallActivity.Instance?.CloseCall();

		public void OnLoggingStarted()
		{
			RunOnUiThread(() => ToolbarInfo.Text = GetString(Resource.String.toolbar_logging));
		}

		public void OnLoggingStopped()
		{
			// The source is reset before the repaint, so the toolbar shows the link state again
			// instead of the logging text.
			LoggingSourceId = LoggingType.None;
			OnClientStateChanged();
		}

		/// <summary>
		/// What a support ticket tells about this panel, its project and its links.
		/// </summary>
		public Dictionary<string, string> GetAppInfoForFreshdeskTicket()
		{
			var project = Global.Project;
			// Missing project, token, controller or SIP manager leave null values in the fields.
			return new Dictionary<string, string>
			{
				{ "cf_app_version", Utils.GetClientVersion(this) },
				{ "cf_device", $"{Build.Manufacturer} {Build.Model}" },
				{ "cf_os_version", Build.VERSION.Release },
				{ "cf_user", prefs.EmailAddress },
				{ "cf_host", Global.Token?.Hostname },
				{ "cf_project_id", project?.Id.ToString() },
				{ "cf_project_name", project?.Name },
				{ "cf_controller_serial", project?.Controller?.SerialNumber },
				{ "cf_controller_mac", project?.Controller?.MacAddress },
				{ "cf_connection", (_client?.ConnectionLastState ?? MultiplexingClientConnectionState.NotConnected).ToString() },
				{ "cf_sip", SipManager.Instance?.RegistrationState.ToString() },
				{ "cf_support_tickets", prefs.SupportTicketsCount.ToString() }
			};
		}

		/// <summary>
		/// Ends the session: the token, the saved login, the profile and SIP data go, and the login
		/// screen opens.
		/// </summary>
		async Task LogoutAsync()
		{
			OnProgress(Resource.String.progress_wait);
			var token = Global.Token;
			try
			{
				// The SIP device is deleted on the server and the token revoked while the token
				// still exists.
				if (token != null)
				{
					if (prefs.IsSipDeviceExists())
						await token.DeleteSipDeviceAsync().ConfigureAwait(false);
					await token.RevokeAsync().ConfigureAwait(false);
				}
			}
			catch (Exception ex)
			{
				// A server failure is only logged; the local logout goes on.
				Logger.Debug($"AutomationActivity LogoutAsync: {ex.Message}", DebugOptions.Api);
			}

			FirebaseNotificationService.UnregisterFromPushNotifications();
			SipManager.Instance?.Destroy();
			_client?.Unsubscribe();
			// The shared client is cleared so the next OnCreate after login makes a new one.
			AppData.Global.Client = null;
			_loginManager.DeleteAll();
			prefs.RemoveProfileData();
			prefs.RemoveSipData();
			// Token and project are cleared after everything that reads them.
			Global.Token = null;
			Global.Project = null;

			RunOnUiThread(() =>
			{
				DismissProgress();
				// The login screen starts and this one finishes.
				StartActivity(new Intent(this, typeof(LoginActivity)));
				Finish();
			});
		}

		#endregion
	}
}
