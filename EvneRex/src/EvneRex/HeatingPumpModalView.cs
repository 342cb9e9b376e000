/*
 * Hosts the heating pump modal, in which a menu with a settings tab and a scheduler tab switches
 * between the HeatingPumpModalItemView editor and a ManagementView for the pump's thermostat
 * scheduler. SetParams applies the theme, builds the scheduler and the menu adapter, hides the
 * menu when the pump has no scheduler, and subscribes the editor. OnDestroyView tears both
 * children down. Timeline clicks from the management view are passed on to parentDelegate together
 * with this modal's scheduler.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using EvneRex.Views;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace EvneRex
{
    /// <summary>
    /// Registered under a Java class name so layouts can create it.
    /// </summary>
    [Register("com.veltelio.HeatingPumpModalView")]
    public class HeatingPumpModalView : RelativeLayout, IHeatingModalMenuAdapter, IManagementView
    {
        private ThemeHelper _themeHelper;
        private Activity _context;
        private ModalMenuAdapter _heatingPumpAdapter;
        private MultiplexingControllerClientManager _client;

        private bool _isTablet;
        private Scheduler scheduler;
        private ThermostatModusSettings _thermostatModusSettings;

        /// <summary>
        /// Receives timeline clicks forwarded by OnTimelineClick; when it is null, those clicks are
        /// dropped.
        /// </summary>
        internal IHeatingPumpModalView parentDelegate;

        /// <summary>
        /// Filled by Utils.InitializeBindings; both the tablet layout and the phone layout must
        /// contain these IDs.
        /// </summary>
        [Bind(Resource.Id.container)]
		public View Container { get; private set; }

		[Bind(Resource.Id.modal)]
		public ModalView Modal { get; private set; }

		[Bind(Resource.Id.menu_list)]
		public RecyclerView MenuList { get; private set; }

		[Bind(Resource.Id.content_container)]
		public HeatingPumpModalItemView ContentContainer { get; private set; }

		[Bind(Resource.Id.management_view)]
		public EvneRex.Views.ManagementView ManagementView { get; private set; }

		public HeatingPumpModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public HeatingPumpModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HeatingPumpModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            _isTablet = ScreenHelper.IsTablet;

            int resource = _isTablet ? Resource.Layout.HeatingPumpModalView : Resource.Layout.HeatingPumpPhoneModalView;

            Inflate(context, resource, this);

            Utils.InitializeBindings(this);

            // Tablets show the menu as a vertical list and phones as a horizontal strip.
            var layoutManager = _isTablet ? new LinearLayoutManager(context) as RecyclerView.LayoutManager
                : new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false) as RecyclerView.LayoutManager;

            MenuList.SetLayoutManager(layoutManager);
        }

		/// <summary>
		/// Needs a non-null heatingPump, whose ThermostatScheduler is read directly. The activity
		/// supplies strings and the UI thread for the rest of the class.
		/// </summary>
		public void SetParams(EventHandler onExitClick, Activity activity, MultiplexingControllerClientManager client,
			HeatingPump heatingPump, ThemeHelper themeHelper)
		{
			_themeHelper = themeHelper;
			_thermostatModusSettings = null;
			_client = client;
			_context = activity;

			Modal.SetParams(_themeHelper, _context.GetString(Resource.String.heating_pump_header),
				Resource.Drawable.ic_lightning, onExitClick, null);

			// Built from ThermostatScheduler even when that is null; in that case the menu is
			// hidden further down, so the scheduler tab cannot be reached.
			scheduler = new Scheduler(ManagementType.Thermostat, heatingPump.ThermostatScheduler, null, null);
			ManagementView.SetParams(client, scheduler, _themeHelper);
			// Lets the management view send timeline clicks back to this modal's OnTimelineClick.
			ManagementView.parentDelegate = this;
			ManagementView.OnResetView();

			Container.SetBackgroundColor(new Color(_themeHelper.GetModalBackgroundColor()));

			MenuList.SetBackgroundColor
				(new Color(_themeHelper.GetModalZoneBackgroundColor(!_isTablet)));

			// Phones in the dark theme override the container colour set just above.
			if (!_isTablet && _themeHelper.IsDarkTheme())
			{
				Container.SetBackgroundColor(new Color(ContextCompat.GetColor(this.Context, Resource.Color.dark_background_color)));
				Modal.SetDarkBackground();
			}

			// The tab order fixes the positions handled in OnMenuItemClicked: 0 is settings and 1
			// is the scheduler.
			List<string> tabList = new List<string>
			{
				_context.GetString(Resource.String.generic_menu_settings),
				_context.GetString(Resource.String.generic_menu_scheduler)
			};

			// Configures the editor before Subscribe, which relies on its client and pump being
			// set.
			ContentContainer.setParams(client, heatingPump, _themeHelper);

			_heatingPumpAdapter = new ModalMenuAdapter(_context, _themeHelper, tabList, ScreenHelper.GetScreenWidth(_context));
			_heatingPumpAdapter.parentDelegate = this;
			MenuList.SetAdapter(_heatingPumpAdapter);
			MenuList.Visibility = ViewStates.Visible;

			// Without a scheduler only the settings content is left, so the tab is hidden and the
			// menu list is removed.
			if (heatingPump.ThermostatScheduler == null)
			{
				_heatingPumpAdapter.HideScheduler();
				MenuList.Visibility = ViewStates.Gone;
			}

			// The scheduler view starts Invisible, which keeps its layout space, while
			// OnMenuItemClicked later uses Gone.
			ManagementView.Visibility = ViewStates.Invisible;
			ContentContainer.Visibility = ViewStates.Visible;

			Subscribe();
		}

		public void RedrawView()
		{
			ManagementView.RedrawView();
		}

		/// <summary>
		/// Closes any open tooltip, then shows the content for tab 0 or tab 1; any other position
		/// changes nothing.
		/// </summary>
		public void OnMenuItemClicked(int position)
		{
			ManagementView.HideTooltip();

			switch (position)
			{
				case 0:
					ContentContainer.Visibility = ViewStates.Visible;
					ManagementView.Visibility = ViewStates.Gone;
					break;
				case 1:
					ContentContainer.Visibility = ViewStates.Gone;
					ManagementView.Visibility = ViewStates.Visible;
					break;
			}
		}

		public void OnDestroyView()
		{
			if (_thermostatModusSettings != null)
			{
				_thermostatModusSettings.Update -= OnUpdateThermostatSettings;
			}

			ManagementView?.OnDestroyView();
			ContentContainer?.OnDestroyView();
		}

		/// <summary>
		/// With no client, returns before anything is subscribed, including the editor.
		/// </summary>
		private void Subscribe()
		{
			if (_client == null)
				return;

			if (_thermostatModusSettings != null)
			{
				OnUpdateThermostatSettings(_thermostatModusSettings, new UpdateEventArgs());
				_thermostatModusSettings.Update += OnUpdateThermostatSettings;
				_client?.RegisterAndSubscribeToObjectAsync(_thermostatModusSettings, false);
			}

			ContentContainer?.Subscribe();
		}

		/// <summary>
		/// Adds this modal's scheduler to the click before passing it to parentDelegate.
		/// </summary>
		public void OnTimelineClick(EventHandler onSaveClick, Rule ActiveRule = null, EventHandler onDeleteClick = null, EventHandler onEditClick = null)
		{
			parentDelegate?.OnTimelineClick(scheduler, onSaveClick, ActiveRule, onDeleteClick, onEditClick);
		}

		private void OnUpdateThermostatSettings(object sender, UpdateEventArgs e)
		{
			if (sender is ThermostatModusSettings)
			{
				_context.RunOnUiThread(() =>
				{
				});
			}
		}
	}
}
