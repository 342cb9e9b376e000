/*
 * Hosts the zone screen: a horizontal zone menu (a RecyclerView plus a parent-indicator view) on
 * top and a child ZoneFragment below that shows the selected zone's tiles. Selecting a zone in the
 * menu goes through OnZoneSelected, which saves the choice, closes open modals, scrolls the menu
 * and tells the child fragment to redraw. Tiles in the child fragment call back through the
 * implemented interfaces to open full-screen modal views, which are created lazily, added once to
 * the parent container, and shown or hidden with the toolbar toggled in step. A cancellable
 * background loop, started in OnStart and stopped in OnStop, can return the menu to the first zone
 * every ten minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content.PM;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Graphics;
using AndroidX.AppCompat.App;
using Veltelio;
using static Veltelio.ProjectData;
using EvneRex.Views;
using Exception = System.Exception;
using String = System.String;

namespace EvneRex
{
    public class ZonesFragment : AndroidX.Fragment.App.Fragment, IZoneNavigationAdapter, IZoneFragment, IHeatingModalView, IHeatingmodusModalView, IHeatingPumpModalView, ILightingModalView, IBlindsModalView
    {
        /// <summary>
        /// Horizontal zone menu; its top margin is animated by ScrolledDown and ScrolledUp to
        /// partly slide it off the top.
        /// </summary>
        private RecyclerView _zonesMenu;
        private RelativeLayout _parentContainer;
        private View _modalViewBackground;

        /// <summary>
        /// Each modal container below stays null until its Toggle method first opens it; after that
        /// it is kept and only its Visibility changes, until OnDestroyView sets them all back to
        /// null.
        /// </summary>
        private CalendarModalView _calendarModalContainer;
        private EventsModalView _eventsModalContainer;
        private StatusesModalView _statusesModalContainer;
        private LightingModalView _lightingModalContainer;
        private CameraModalView _cameraModalContainer;
        private HousemodusModalView _housemodusModalContainer;
        private HeatingModalView _heatingModalContainer;
        private HeatingmodusModalView _heatingmodusModalContainer;
        private HeatingModalAddSchedulerView _heatingModalAddSchedulerContainer;
        private HeatingPumpModalView _heatingPumpModalContainer;
        private BlindsModalView _blindsModalContainer;
        private WeatherModalView _weatherContainer;
        private MacroModalView _macroContainer;
        private ChartsView _chartsViewModal;

        private ZoneNavigationAdapter _zoneNavigationAdapter;
        /// <summary>
        /// Indicator that shows the parent of the selected nested zone while the menu is scrolled;
        /// its selection, visibility and X position are set from OnZoneSelected and
        /// ScrollToPositionWithOffset.
        /// </summary>
        private ZoneListParentItemView _zoneListParentView;
        private ZoneOnScrollListener onScrollListener;
        /// <summary>
        /// Flattened zone list backing the menu; the adapter's selected position is an index into
        /// it, and each entry carries the zone, its depth and its parent.
        /// </summary>
        private List<ZoneNavigation> _orderedZones;

        private MultiplexingControllerClientManager _client;
        private Project _project;
        private Token _token;
        private ZoneFragment _currentZoneFragment;
        private bool _isTablet;

        /// <summary>
        /// True while the menu has zero top margin; guards ScrolledDown and ScrolledUp so each runs
        /// its animation only on a real state change.
        /// </summary>
        private bool zonesMenuIsFull = true;

        private WebClient webClient;
        /// <summary>
        /// Set once ReSelectLastZone has fired, so that method reselects at most once per fragment
        /// instance.
        /// </summary>
        private bool _lastZoneIsReSelected;

        public ProfilePreferences prefs;
        private ThemeHelper themeHelper;

        /// <summary>
        /// Non-null exactly while the return-to-home loop is meant to run; the loop checks it on
        /// every pass and StopReturnToHomeIterate nulls it.
        /// </summary>
        private CancellationTokenSource _returnToHomeCancellationTokenSource;
        /// <summary>
        /// Orientation saved before a camera or chart modal forces landscape, restored by
        /// ResetScreenOrientation.
        /// </summary>
        private ScreenOrientation _screenOrientation;
        /// <summary>
        /// Set by ShowModalView and cleared by HideModalView, so it reflects the most recent show
        /// or hide call rather than a count of visible modals.
        /// </summary>
        private bool _isModalViewOpened;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Asks the hosting AutomationActivity, if that is the host, to show its loading state
            // before the layout is built.
            ShowLoadingView();

            var view = inflater.Inflate(Resource.Layout.layout_zone_fragment, container, false);
            _zonesMenu = view.FindViewById<RecyclerView>(Resource.Id.zones_menu);
            _zoneListParentView = view.FindViewById<ZoneListParentItemView>(Resource.Id.item_layout_parent_indicator);

            // The menu scrolls horizontally and is not reversed, so adapter position 0 is the
            // leftmost zone.
            LinearLayoutManagerWithSmoothScroller layoutManager = new LinearLayoutManagerWithSmoothScroller(Activity, LinearLayoutManager.Horizontal, false);
            prefs = new ProfilePreferences();
            themeHelper = new ThemeHelper(Context, prefs.RetrieveTheme());
            _zonesMenu.SetBackgroundColor(new Color(themeHelper.GetTileBackgroundColor()));

            _zonesMenu.SetLayoutManager(layoutManager);
            _isTablet = ScreenHelper.IsTablet;
            _parentContainer = view.FindViewById<RelativeLayout>(Resource.Id.zone_container);
            _modalViewBackground = view.FindViewById(Resource.Id.modal_view_background);

            _modalViewBackground.SetBackgroundColor(new Color(themeHelper.GetBackgroundColor()));
            _token = Global.Token;
            _project = Global.Project;

            // Without a project or zones the view is returned bare: no adapter, scroll listener or
            // parent-click handler is set up.
            if (_project?.Zone == null)
            {
                return view;
            }

            // Builds the flattened, ordered zone list that both the adapter and the selection
            // helpers index by position.
            _orderedZones = ZonesHelper.OrderedZones(_project.Zone, false, true);
            _zoneNavigationAdapter = new ZoneNavigationAdapter(Android.App.Application.Context, _orderedZones, themeHelper);
            _zoneNavigationAdapter.parentDelegate = this;
            _zonesMenu.SetAdapter(_zoneNavigationAdapter);

            _zoneListParentView.SetParams(themeHelper);

            // The scroll listener gets the layout manager, indicator and adapter so it can track
            // the menu position against the parent indicator.
            onScrollListener = new ZoneOnScrollListener(layoutManager, _zoneListParentView, _zoneNavigationAdapter);
            _zonesMenu.AddOnScrollListener(onScrollListener);

            // Sizes the parent indicator to the navigation dimensions computed for this screen.
            ScreenSizingConfig sizingConfig = ScreenHelper.PopulateScreenSizingConfig(Context);
            _zoneListParentView.LayoutParameters.Height = sizingConfig.NavigationHeight;
            _zoneListParentView.LayoutParameters.Width = sizingConfig.NavigationWidth;
            _zoneListParentView.RequestLayout();
            // Removing before adding keeps a single subscription if this code runs again on the
            // same indicator view.
            _zoneListParentView.Click -= OnParentListItemClick;
            _zoneListParentView.Click += OnParentListItemClick;

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The child fragment is attached after a 100 ms delay rather than right away.
            OpenZoneFragment(100);
        }

        /// <summary>
        /// Posts to the main looper after delay ms, reusing the existing child fragment if one
        /// exists. If this fragment is not yet added, it retries with 400 ms more each time (100,
        /// 500, 900 ms and so on) until it is, then replaces the container content with
        /// CommitAllowingStateLoss so a commit after state saving does not throw.
        /// </summary>
        private void OpenZoneFragment(int delay)
        {
            new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                if (_currentZoneFragment == null)
                {
                    _currentZoneFragment = new ZoneFragment();
                }

                // The back-reference is set on every attempt, so a reused child fragment also
                // points to this instance.
                _currentZoneFragment.zonesDelegate = this;

                if (!IsAdded)
                {
                    OpenZoneFragment(delay + 400);
                    return;
                }

                ChildFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.zone_fragment_container, _currentZoneFragment)
                    .CommitAllowingStateLoss();
            }, delay);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Token and project are only filled from Global when still null, keeping values
            // already held.
            _token = _token ?? Global.Token;
            _project = _project ?? Global.Project;

            // The client is taken from AppData.Global.Client first; only if that is also null is
            // one obtained for the project and the token's host name.
            if (_client == null)
            {
                _client = AppData.Global.Client;
            }

            if (_client == null)
            {
                _client = MultiplexingControllerClientManager.GetClient(_project, _token.Hostname);
            }

            // A camera modal that was visible when the fragment paused has its stream restarted on
            // resume.
            if (_cameraModalContainer?.Visibility == ViewStates.Visible)
            {
                _cameraModalContainer?.StartView();
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            // Paired with StopReturnToHomeIterate in OnStop, so the return-to-home timer runs only
            // while the fragment is started.
            StartReturnToHomeIterate();
        }

        /// <summary>
        /// Lets the host inject the web client and controller client; OnResume keeps this client
        /// because it only replaces a null one.
        /// </summary>
        public void SetWebClient(WebClient webClient, MultiplexingControllerClientManager client)
        {
            this.webClient = webClient;
            _client = client;
        }

        /// <summary>
        /// Acts only on tablets or when the camera modal is visible. On a tablet the current zone
        /// is reloaded without closing modals (closeModals false); in either case every visible
        /// modal that supports it is redrawn, and the camera modal is asked to lay itself out
        /// again.
        /// </summary>
        public void InvalidateLayout()
        {

            if (_isTablet || _cameraModalContainer?.Visibility == ViewStates.Visible)
            {
                //If its a tablet just reload the zone fragment and regenerate all tiles
                if (_isTablet)
                {
                    OnZoneSelected(GetSelectedZone(), GetSelectedZoneDepth(), false);
                }

                if (_heatingModalContainer?.Visibility == ViewStates.Visible)
                {
                    _heatingModalContainer?.RedrawView();
                }

                if (_lightingModalContainer?.Visibility == ViewStates.Visible)
                {
                    _lightingModalContainer?.RedrawView();
                }

                if (_cameraModalContainer?.Visibility == ViewStates.Visible)
                {
                    _cameraModalContainer?.LayoutNeeded();
                    
                }

                if (_blindsModalContainer?.Visibility == ViewStates.Visible)
                {
                    _blindsModalContainer?.RedrawView();
                }

                if (_weatherContainer?.Visibility == ViewStates.Visible)
                {
                    _weatherContainer?.RedrawView();
                }

                if (_macroContainer?.Visibility == ViewStates.Visible)
                {
                    _macroContainer?.RedrawView();
                }
            }
        }

        public void InvalidateMenu()
        {
            // Each Invalidate method below marshals its work onto the UI thread and does nothing
            // while the fragment has no Activity.
            Activity?.RunOnUiThread(() =>
            {
                _zoneNavigationAdapter?.NotifyDataSetChanged();
            });
        }

        public void InvalidateCurrentZoneLightImages()
        {
            Activity?.RunOnUiThread(() =>
            {
                _currentZoneFragment?.InvalidateLightImages();
            });
        }

        public void InvalidateCurrentZoneMacrosImages()
        {
            Activity?.RunOnUiThread(() =>
            {
                _currentZoneFragment?.InvalidateMacrosImages();
            });
        }

        public void InvalidateCurrentZoneTunerImages()
        {
            Activity?.RunOnUiThread(() =>
            {
                _currentZoneFragment?.InvalidateTunerImages();
            });
        }

        public void InvalidateCurrentZoneCustomTileImage()
        {
            Activity?.RunOnUiThread(() => {
                _currentZoneFragment?.InvalidateCustomTileImage();
            });
        }

        /// <summary>
        /// Reselects the current zone once, and only after the child fragment reports at least one
        /// ordered tile; the flag stops further calls from repeating it.
        /// </summary>
        public void ReSelectLastZone()
        {
            if (_currentZoneFragment != null && !_lastZoneIsReSelected && _currentZoneFragment.SetTilesWithOrderCount > 0)
            {
                _lastZoneIsReSelected = true;
                OnZoneSelected(GetSelectedZone(), GetSelectedZoneDepth());
            }
        }
        /// <summary>
        /// Reloads the home view on the UI thread only when the selected zone is top-level (no
        /// Parent) and the favorite tiles have been marked modified for the current project prefix;
        /// OnZoneSelected clears that mark.
        /// </summary>
        public void ReloadHomeIfNeeded()
        {
            if (_currentZoneFragment != null && prefs != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    Zone zone = GetSelectedZone();
                    if (zone.Parent == null && prefs.IsFavoriteTilesModified(AppData.Global.GetProjectPrefix()))
                    {
                        OnZoneSelected(zone, GetSelectedZoneDepth());
                    }
                });
            }
        }

        /// <summary>
        /// Central selection path. It stores the zone id as the last zone, closes modals if asked,
        /// destroys both chart views, sets the metrics' active zone, and then after a delay scrolls
        /// the menu and indicator to fit the selection and redraws the child fragment. The delay is
        /// 100 ms, or 350 ms when CloseModals actually hid something.
        /// </summary>
        public void OnZoneSelected(Zone zone, int depth, bool closeModals = true)
        {
            prefs.SaveLastZoneId(zone.Id.ToString());
            int delay = 100;

            if (closeModals && CloseModals())
            {
                delay = 350;
            }

            // Dropping the chart modal here means the next OnChartExpandClick builds a fresh one
            // for the new zone, since ToggleChartsViewModal uses the zone only at construction.
            DestroyChartsViewModal();
            _currentZoneFragment?.DestroyChartsView();

            ProjectMetrics.Instance().ActiveZone = zone;

            // Opening a top-level zone clears the favorites-modified mark on a worker thread,
            // which is what ReloadHomeIfNeeded checks.
            if (zone.Parent == null)
            {
                Task.Run(() =>
                {
                    prefs?.SaveIsFavoriteTilesModified(false, AppData.Global.GetProjectPrefix());
                }).ConfigureAwait(false);
            }

            LinearLayoutManager layoutManager = _zonesMenu.GetLayoutManager() as LinearLayoutManager;

            _zonesMenu.PostDelayed(() =>
            {
                // Inside the posted action: select the zone in the indicator, put the scroll
                // listener in self mode and reset the adapter's remembered child before deciding
                // how to scroll.
                _zoneListParentView.SetSelection(zone.Id);
                onScrollListener.SelfMode = true;
                _zoneNavigationAdapter.ResetLastSelectedChild();

                var firstVisible = layoutManager.FindFirstCompletelyVisibleItemPosition();
                var lastVisible = layoutManager.FindLastCompletelyVisibleItemPosition();
                // Example: selected position 4 with 3 children gives 7; with completely visible
                // items 2 to 6, 7 is past lastVisible, so the first branch pins position 4 to the
                // left edge.
                var nextItemsStart = _zoneNavigationAdapter.GetSelectedPosition + zone.Children.Count();
                // Branches for a zone with children: pin the selection left when that end index is
                // outside the visible range or the selection is left of it, smooth-scroll when the
                // selection is past the right edge, otherwise configure the indicator without
                // scrolling.
                if (zone.Children.Count() > 0 && (firstVisible > nextItemsStart || nextItemsStart > lastVisible) ) {
                    ScrollToPositionWithOffset(zone, depth);
                } else if(zone.Children.Count() > 0 && _zoneNavigationAdapter.GetSelectedPosition < firstVisible) 
                {
                    ScrollToPositionWithOffset(zone, depth);
                } 
                else if (zone.Children.Count() > 0 && _zoneNavigationAdapter.GetSelectedPosition > lastVisible)
                {
                    _zonesMenu.SmoothScrollToPosition(_zoneNavigationAdapter.GetSelectedPosition);
                }
                else if (zone.Children.Count() > 0)
                {
                    ScrollToPositionWithOffset(zone, depth, false);
                }
                else if (depth > 0 && zone.Children.Count() == 0)
                {
                    onScrollListener.SelfMode = false;
                    ScrollToPositionWithOffset(zone.Parent, depth-1);
                    if (firstVisible > _zoneNavigationAdapter.GetSelectedParentPosition)
                    {
                        _zoneListParentView.Visibility = ViewStates.Visible;
                    }

                    // A negative X left over from scrolling would push the indicator partly off
                    // screen, so it is clamped to 0.
                    if (_zoneListParentView.GetX() < 0)
                    {
                        _zoneListParentView.SetX(0);
                    }

                    // Runs after ScrollToPositionWithOffset, so it overrides the parent id that
                    // call may have set, passing a default Guid instead.
                    _zoneListParentView.SetSelection(new Guid());
                }

                // Restores the full menu without animation so a newly selected zone is not shown
                // with the menu slid up.
                ScrolledUp(false);
                _currentZoneFragment?.RedrawViews(zone);

                (Activity as AutomationActivity)?.SubscribeOutsideTemperature();
            }, delay);
        }

        /// <summary>
        /// Waits ten minutes per pass; cancelling the token makes Task.Delay throw, and the catch
        /// ends the loop, as does a null token source at the start of a pass. After each wait it
        /// switches to the UI thread and, if the back-to-home preference is on and the menu is not
        /// already at position 0, selects position 0 and runs OnZoneSelected for it.
        /// </summary>
        private async Task ReturnToHomeIterateAsync()
        {
            while (true)
            {
                try
                {
                    if (_returnToHomeCancellationTokenSource == null)
                    {
                        break;
                    }
                    // ConfigureAwait(false) lets the loop continue on a pool thread, which is why
                    // the selection work below goes through RunOnUiThread.
                    await Task.Delay(TimeSpan.FromMinutes(10), _returnToHomeCancellationTokenSource.Token).ConfigureAwait(false);
                }
                catch
                {
                    break;
                }

                Activity.RunOnUiThread(() =>
                {
                    if (ApplicationPreferences.GetBackToHome() && _zoneNavigationAdapter != null && _zoneNavigationAdapter.GetSelectedPosition != 0)
                    {
                        _zoneNavigationAdapter.SetSelectedValues(0);
                        OnZoneSelected(GetSelectedZone(), GetSelectedZoneDepth());
                    }
                });
            }
        }

        /// <summary>
        /// Starts the loop only when none is running and the back-to-home preference is on; the
        /// token source doubles as the running flag.
        /// </summary>
        public void StartReturnToHomeIterate()
        {
            if (_returnToHomeCancellationTokenSource == null && ApplicationPreferences.GetBackToHome())
            {
                _returnToHomeCancellationTokenSource = new CancellationTokenSource();
                Task.Run(ReturnToHomeIterateAsync).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Cancel ends the pending delay, then the source is disposed and nulled so a later
        /// StartReturnToHomeIterate can create a new one.
        /// </summary>
        public void StopReturnToHomeIterate()
        {
            if (_returnToHomeCancellationTokenSource != null)
            {
                _returnToHomeCancellationTokenSource.Cancel();
                _returnToHomeCancellationTokenSource.Dispose();
                _returnToHomeCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Hides the indicator, optionally pins the adapter's selected position to offset 0 at the
        /// left edge, then either sets up the indicator for a nested zone with children and
        /// activates the scroll listener, or leaves the indicator hidden and deactivates it.
        /// Top-level zones always take the second path.
        /// </summary>
        private void ScrollToPositionWithOffset(Zone zone, int depth, bool scrollTo = true)
        {
            _zoneListParentView.Visibility = ViewStates.Gone;

            if (scrollTo)
            {
                (_zonesMenu.GetLayoutManager() as LinearLayoutManager).ScrollToPositionWithOffset(
                    _zoneNavigationAdapter.GetSelectedPosition, 0);
            }

            if (zone.Children.Count() > 0 && zone.Parent != null)
            {
                _zoneListParentView.SetZone(zone, depth);
                _zoneListParentView.SetSelection(zone.Id);
                _zoneNavigationAdapter.CalculateLastSelectedChild();
                onScrollListener.Activated = true;
            }
            else
            {
                _zoneListParentView.Visibility = ViewStates.Gone;
                onScrollListener.Activated = false;
            }
        }
        /// <summary>
        /// Forwards a click on the parent indicator to the adapter with a target position in Tag:
        /// the current selection when the indicator is selected, otherwise the index of the
        /// selected zone's parent in the ordered list (FindIndex gives -1 when no entry matches).
        /// </summary>
        private void OnParentListItemClick(object sender, EventArgs eventArgs)
        {
            
            if (_zoneListParentView.IsSelected())
            {
          
                _zoneListParentView.Tag = _zoneNavigationAdapter.GetSelectedPosition;
        
            }
            else
            {
   
                _zoneListParentView.Tag =  _orderedZones.FindIndex((ZoneNavigation arg) => {
                    return arg.zone.Id == _orderedZones[_zoneNavigationAdapter.GetSelectedPosition].parent.Id;
                });

            }
            _zoneNavigationAdapter.OnClick(_zoneListParentView, eventArgs);
        }

        /// <summary>
        /// Both selection helpers read the ordered list at the adapter's selected position, so they
        /// require the adapter to exist and that position to be in range.
        /// </summary>
        public Zone GetSelectedZone()
        {
            return _orderedZones[_zoneNavigationAdapter.GetSelectedPosition].zone;
        }

        public int GetSelectedZoneDepth()
        {
            return _orderedZones[_zoneNavigationAdapter.GetSelectedPosition].depth;
        }

        public void OnActivityResume()
        {
        }

        public void SetBackgroundImage(byte[] image)
        {
            _currentZoneFragment?.SetBackgroundImage(image);
        }

        /// <summary>
        /// Modals that hold resources get OnDestroyView, the chart modal is destroyed, and all
        /// containers are nulled so the Toggle methods build new ones for the next view hierarchy.
        /// </summary>
        public override void OnDestroyView()
        {
            _statusesModalContainer?.OnDestroyView();
            _housemodusModalContainer?.OnDestroyView();
            _heatingModalContainer?.OnDestroyView();
            _heatingmodusModalContainer?.OnDestroyView();
            _blindsModalContainer?.OnDestroyView();
            DestroyChartsViewModal();
            _calendarModalContainer = null;
            _eventsModalContainer = null;
            _statusesModalContainer = null;
            _lightingModalContainer = null;
            _cameraModalContainer = null;
            _housemodusModalContainer = null;
            _heatingModalContainer = null;
            _heatingmodusModalContainer = null;
            _heatingModalAddSchedulerContainer = null;
            _heatingPumpModalContainer = null;
            _blindsModalContainer = null;
            _weatherContainer = null;
            _macroContainer = null;
            _isModalViewOpened = false;
            base.OnDestroyView();
        }

        public override void OnStop()
        {
            base.OnStop();
            // Video is stopped when the fragment stops; OnResume restarts it if the camera modal
            // is still visible.
            _cameraModalContainer?.StopVideo();
            StopReturnToHomeIterate();
        }

        /// <summary>
        /// Every Toggle method follows one pattern: create the container and add it to the parent
        /// layout on first use, then on open show it and pass fresh parameters with a close
        /// callback that calls the same Toggle method with false, and on close hide it.
        /// </summary>
        private void ToggleCalendarModalView(bool open, GoogleTimer timer = null)
        {
            if (_calendarModalContainer == null)
            {
                _calendarModalContainer = new CalendarModalView(Context);
                _parentContainer.AddView(_calendarModalContainer);
            }

            if (open)
            {
                ShowModalView(_calendarModalContainer);
                _calendarModalContainer.SetParams(timer, delegate (object sender, EventArgs e)
                {
                    ToggleCalendarModalView(false);
                }, themeHelper);
            }
            else
            {
                HideModalView(_calendarModalContainer);
            }
        }

        public void OnCalendarExpandClick(GoogleTimer timer)
        {
            ToggleCalendarModalView(true, timer);
        }
        
        
        private void ToggleEventsModalView(bool open, List<Event> events = null)
        {
            if (_eventsModalContainer == null)
            {
                _eventsModalContainer = new EventsModalView(Context);
                _parentContainer.AddView(_eventsModalContainer);
            }

            if (open)
            {
                ShowModalView(_eventsModalContainer);
                // Opening goes through OnReceivedEvent so the same code fills the modal on open
                // and on later updates.
                OnReceivedEvent(events);
            }
            else
            {
                HideModalView(_eventsModalContainer);
            }
        }

        public void OnEventExpandClick(List<Event> events)
        {
            ToggleEventsModalView(true, events);
        }

        /// <summary>
        /// Incoming events are applied only while the events modal is visible; otherwise they are
        /// dropped.
        /// </summary>
        public void OnReceivedEvent(List<Event> events)
        {
            if (_eventsModalContainer?.Visibility == ViewStates.Visible)
            {
                _eventsModalContainer.SetParams(events, delegate (object sender, EventArgs e)
                {
                    ToggleEventsModalView(false);
                }, themeHelper);
            }
        }

        private void ToggleStatusesModalView(bool open, List<BinaryInput> statuses = null, string title = null, BinaryType inputType = BinaryType.Status)
        {
            if (_statusesModalContainer == null)
            {
                _statusesModalContainer = new StatusesModalView(Context);
                _parentContainer.AddView(_statusesModalContainer);
            }

            if (open)
            {
                ShowModalView(_statusesModalContainer);
                _statusesModalContainer.SetParams(statuses, delegate (object sender, EventArgs e)
                {
                    ToggleStatusesModalView(false);
                }, _client, title, inputType, themeHelper);
            }
            else
            {
                HideModalView(_statusesModalContainer);
            }
        }

        public void OnStatusExpandClick(List<BinaryInput> statuses, string title, BinaryType inputType)
        {
            ToggleStatusesModalView(true, statuses, title, inputType);
        }

        private void ToggleLightingModalView(bool open, List<ControllerObject> lights = null, RoomLightModus roomLightModus = null,
            LightScheduler scheduler = null, Java.Lang.Boolean noSaveButton = null)
        {
            if (_lightingModalContainer == null)
            {
                _lightingModalContainer = new LightingModalView(Context);
                _lightingModalContainer.parentDelegate = this;
                _parentContainer.AddView(_lightingModalContainer);
            }

            if (open)
            {
                ShowModalView(_lightingModalContainer);
                _lightingModalContainer.SetParams(lights, delegate (object o, EventArgs e)
                {
                    ToggleLightingModalView(false);
                }, _client, roomLightModus, scheduler, noSaveButton, themeHelper);
            }
            else
            {
                HideModalView(_lightingModalContainer);
            }
        }

        public void OnLightsExpandClick(List<ControllerObject> lights, RoomLightModus roomLightModus, LightScheduler scheduler, Java.Lang.Boolean noSaveButton)
        {
            ToggleLightingModalView(true, lights, roomLightModus, scheduler, noSaveButton);
        }

        private void ToggleCameraModalView(bool open, int top = 0, Veltelio.Camera camera = null, double ratio = 1, bool isPlaying = false)
        {
            if (_cameraModalContainer == null)
            {
                _cameraModalContainer = new CameraModalView(Context);
                _parentContainer.AddView(_cameraModalContainer);
            }

            if (open)
            {
                // The current orientation is saved before forcing landscape so closing can restore
                // it.
                SetLandscapeScreenOrientation();

                ShowModalView(_cameraModalContainer);

                _cameraModalContainer.SetParams(camera, delegate (object sender, EventArgs e)
                {
                    ToggleCameraModalView(false, top);
                }, _client, ratio, isPlaying, _project, _token, themeHelper);
            }
            else
            {
                // Closing restores orientation, hides the camera view and its container, then has
                // the child fragment restart its inline cameras.
                ResetScreenOrientation();
                _cameraModalContainer.Hide();
                HideModalView(_cameraModalContainer);
                _currentZoneFragment.StartCameras();
            }
        }

        public void OnCameraExpandClick(Veltelio.Camera camera, double ratio, bool isPlaying, int top)
        {
            ToggleCameraModalView(true, top, camera, ratio, isPlaying);
        }

        private void ToggleHousemodusModalView(bool open, HouseModus housemodus = null)
        {
            if (_housemodusModalContainer == null)
            {
                _housemodusModalContainer = new HousemodusModalView(Context);
                _parentContainer.AddView(_housemodusModalContainer);
            }

            if (open)
            {
                ShowModalView(_housemodusModalContainer);
                _housemodusModalContainer.SetParams(housemodus, delegate (object sender, EventArgs e)
                {
                    ToggleHousemodusModalView(false);
                }, Activity, _client, _project, themeHelper);
            }
            else
            {
                HideModalView(_housemodusModalContainer);
            }
        }

        public void OnHousemodusSettingsClick(HouseModus houseModus)
        {
            ToggleHousemodusModalView(true, houseModus);
        }

        private void ToggleHeatingModalView(bool open, HeatingHouseGroup heatingHouseGroup = null)
        {
            if (_heatingModalContainer == null)
            {
                // The Activity is preferred as context when available, falling back to the
                // fragment's Context.
                _heatingModalContainer = new HeatingModalView(Activity ?? Context);
                _heatingModalContainer.parentDelegate = this;
                _parentContainer.AddView(_heatingModalContainer);
            }

            if (open)
            {
                // Brought to front because this modal can be opened from the heatingmodus modal,
                // which then stays visible underneath.
                _heatingModalContainer.BringToFront();
                ShowModalView(_heatingModalContainer);
                _heatingModalContainer.SetParams(heatingHouseGroup, _client, themeHelper, delegate (object sender, EventArgs e)
                {
                    ToggleHeatingModalView(false);
                });
            }
            else
            {
                // If the heatingmodus modal is still visible, the toolbar stays hidden, since that
                // modal is still covering the screen.
                bool toggleToolbar = true;

                if (_heatingmodusModalContainer != null)
                {
                    toggleToolbar = _heatingmodusModalContainer.Visibility != ViewStates.Visible;
                }

                HideModalView(_heatingModalContainer, toggleToolbar);
            }
        }

        public void OnHeatingSettingsClick(HeatingHouseGroup heatingHouseGroup)
        {
            ToggleHeatingModalView(true, heatingHouseGroup);
        }

        /// <summary>
        /// The schedule editor is drawn on top of the other modals; on open it reads managementType
        /// from the scheduler, and on close the toolbar is never touched, leaving it as the
        /// underlying modal set it.
        /// </summary>
        private void ToggleHeatingModalAddSchedularView(bool open, Scheduler scheduler = null,EventHandler onSaveClick = null, Rule ActiveRule = null, EventHandler onDeleteClick = null, EventHandler onEditClick = null)
        {
            if (_heatingModalAddSchedulerContainer == null)
            {
                _heatingModalAddSchedulerContainer = new HeatingModalAddSchedulerView(Context);
                _parentContainer.AddView(_heatingModalAddSchedulerContainer);
            }
            if (open)
            {
                _heatingModalAddSchedulerContainer.BringToFront();

                ShowModalView(_heatingModalAddSchedulerContainer);
                _heatingModalAddSchedulerContainer.SetParams(delegate (object sender, EventArgs e)
                {
                    ToggleHeatingModalAddSchedularView(false);
                }, onDeleteClick, onSaveClick, onEditClick, Activity, ActiveRule, themeHelper, scheduler.managementType) ;
            }
            else
            {
                 HideModalView(_heatingModalAddSchedulerContainer, false);
            }
        }

        public void OnTimelineClick(Scheduler scheduler, EventHandler onSaveClick, Rule ActiveRule, EventHandler onDeleteClick, EventHandler onEditClick)
        {
            ToggleHeatingModalAddSchedularView(true, scheduler, onSaveClick, ActiveRule, onDeleteClick, onEditClick);
        }



        private void ToggleHeatingmodusModalView(bool open, HeatingHouseModus heatingHouseModus = null)
        {
            if (_heatingmodusModalContainer == null)
            {
                _heatingmodusModalContainer = new HeatingmodusModalView(Context);
                _heatingmodusModalContainer.parentDelegate = this;
                _parentContainer.AddView(_heatingmodusModalContainer);
            }

            if (open)
            {
                ShowModalView(_heatingmodusModalContainer);
                // The zone is read from the child fragment before SetParams; its upper-cased name
                // is appended to the modal title afterwards.
                Zone currentZone = _currentZoneFragment.GetCurrentZone();
                _heatingmodusModalContainer.SetParams(delegate (object sender, EventArgs e)
                {
                    ToggleHeatingmodusModalView(false);
                }, Activity, _client, heatingHouseModus, themeHelper);

                _heatingmodusModalContainer.Modal.ModalTitle.Text += ": " + currentZone.Name.ToUpper();
            }
            else
            {
                HideModalView(_heatingmodusModalContainer);
            }
        }

        public void OnHeatingmodusExpandClick(HeatingHouseModus heatingHouseModus)
        {
            ToggleHeatingmodusModalView(true, heatingHouseModus);
        }

        /// <summary>
        /// Lets the heatingmodus modal open the heating modal over itself; the heating close path
        /// then keeps the toolbar hidden.
        /// </summary>
        public void ExpandHeatingModalFromHeatingmodus(HeatingHouseGroup heatingHouseGroup)
        {
            ToggleHeatingModalView(true, heatingHouseGroup);
        }

        private void ToggleHeatingPumpModalView(bool open, HeatingPump heatingPump = null)
        {
            if (_heatingPumpModalContainer == null)
            {
                _heatingPumpModalContainer = new HeatingPumpModalView(Context);
                _heatingPumpModalContainer.parentDelegate = this;
                _parentContainer.AddView(_heatingPumpModalContainer);
            }

            if (open)
            {
                ShowModalView(_heatingPumpModalContainer);
                _heatingPumpModalContainer.SetParams(delegate (object sender, EventArgs e)
                {
                    ToggleHeatingPumpModalView(false);
                }, Activity, _client, heatingPump, themeHelper);
            }
            else
            {
                HideModalView(_heatingPumpModalContainer);
            }
        }

        public void OnHeatingPumpExpandClick(HeatingPump heatingPump)
        {
            ToggleHeatingPumpModalView(true, heatingPump);
        }

        private void ToggleBlindsModalView(bool open, List<Blinds> blinds = null, UBlindsScheduler scheduler = null, BlindsLightSensor lightSensor = null, BlindsType blindsType = BlindsType.Simple)
        {
            if (_blindsModalContainer == null)
            {
                _blindsModalContainer = new BlindsModalView(Context);
                _blindsModalContainer.parentDelegate = this;
                _parentContainer.AddView(_blindsModalContainer);
            }

            if (open)
            {
                ShowModalView(_blindsModalContainer);
                _blindsModalContainer.SetParams(delegate (object sender, EventArgs e)
                {
                    ToggleBlindsModalView(false, null);
                }, _client, themeHelper, blinds, scheduler, lightSensor, blindsType);
            }
            else
            {
                HideModalView(_blindsModalContainer);
            }
        }

        public void OnBlindsExpandClick(List<Blinds> blinds, UBlindsScheduler scheduler, BlindsLightSensor lightSensor, BlindsType blindsType)
        {
            ToggleBlindsModalView(true, blinds, scheduler, lightSensor, blindsType);
        }


        private void ToggleMacroModalView(bool open, List<MacroControllerObjectAction> macros = null)
        {
            if (_macroContainer == null)
            {
                _macroContainer = new MacroModalView(Context);
                _parentContainer.AddView(_macroContainer);
            }

            if (open)
            {
                ShowModalView(_macroContainer);
                _macroContainer.SetParams(delegate (object sender, EventArgs e)
                {
                    ToggleMacroModalView(false);
                }, macros, _client, themeHelper);
            }
            else
            {
                HideModalView(_macroContainer);
            }
        }

        public void OnMacroExpandClick(List<MacroControllerObjectAction> macros)
        {
            ToggleMacroModalView(true, macros);
        }

        private void ToggleWeatherModalView(bool open, List<WeatherForecast> weathers = null)
        {
            if (_weatherContainer == null)
            {
                _weatherContainer = new WeatherModalView(Context);
                _parentContainer.AddView(_weatherContainer);
            }
            if (open)
            {
                ShowModalView(_weatherContainer);
                _weatherContainer.SetParams(weathers, delegate (object sender, EventArgs e)
                {
                    ToggleWeatherModalView(false);
                }, themeHelper);
            }
            else
            {
                HideModalView(_weatherContainer);
            }
        }

        public void OnWeatherExpandClick(List<WeatherForecast> weathers)
        {
            ToggleWeatherModalView(true, weathers);
        }

        /// <summary>
        /// Pushes new forecasts only into a visible weather modal; hidden or uncreated modals
        /// ignore them.
        /// </summary>
        public void UpdateWeathers(List<WeatherForecast> weathers)
        {
            if (_weatherContainer != null && _weatherContainer.Visibility == ViewStates.Visible)
            {
                _weatherContainer?.UpdateWeather(weathers);
            }
        }

        private void ShowLoadingView()
        {
            if (Activity is AutomationActivity automationActivity)
            {
                automationActivity.ShowRehashingView(RehashingViewState.Loading);
            }
        }

        /// <summary>
        /// Saves the requested orientation every time, but forces landscape only on phones that are
        /// not old wall panels; tablets keep their orientation.
        /// </summary>
        private void SetLandscapeScreenOrientation()
        {
            _screenOrientation = Activity.RequestedOrientation;

            if (!_isTablet && !ScreenHelper.IsOldWallPanel)
            {
                Activity.RequestedOrientation = ScreenOrientation.Landscape;
            }
        }

        /// <summary>
        /// Restores the saved orientation only on the same devices that were forced, and only if it
        /// differs from the current one.
        /// </summary>
        private void ResetScreenOrientation()
        {
            if (!_isTablet && !ScreenHelper.IsOldWallPanel && _screenOrientation != Activity.RequestedOrientation)
            {
                Activity.RequestedOrientation = _screenOrientation;
            }
        }

        public bool IsModalViewOpened()
        {
            return _isModalViewOpened;
        }

        /// <summary>
        /// Hides every visible modal, schedule editor first and charts last, and reports whether
        /// any was visible. Because heating is closed before heatingmodus, the heating close keeps
        /// the toolbar hidden and the later heatingmodus close shows it again.
        /// </summary>
        public bool CloseModals()
        {
            bool closedAnyModals = false;

            if (_heatingModalAddSchedulerContainer?.Visibility == ViewStates.Visible)
            {
                ToggleHeatingModalAddSchedularView(false);
                closedAnyModals = true;
            }

            if (_calendarModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleCalendarModalView(false);
                closedAnyModals = true;
            }

            if (_eventsModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleEventsModalView(false);
                closedAnyModals = true;
            }

            if (_statusesModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleStatusesModalView(false);
                closedAnyModals = true;
            }

            if (_lightingModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleLightingModalView(false);
                closedAnyModals = true;
            }

            if (_cameraModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleCameraModalView(false);
                closedAnyModals = true;
            }

            if (_housemodusModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleHousemodusModalView(false);
                closedAnyModals = true;
            }

            if (_heatingModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleHeatingModalView(false);
                closedAnyModals = true;
            }

            if (_heatingPumpModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleHeatingPumpModalView(false);
                closedAnyModals = true;
            }

            if (_heatingmodusModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleHeatingmodusModalView(false);
                closedAnyModals = true;
            }

            if (_blindsModalContainer?.Visibility == ViewStates.Visible)
            {
                ToggleBlindsModalView(false);
                closedAnyModals = true;
            }

            if (_weatherContainer?.Visibility == ViewStates.Visible)
            {
                ToggleWeatherModalView(false);
                closedAnyModals = true;
            }

            if (_macroContainer?.Visibility == ViewStates.Visible)
            {
                ToggleMacroModalView(false);
                closedAnyModals = true;
            }

            if (_chartsViewModal?.Visibility == ViewStates.Visible)
            {
                ToggleChartsViewModal(false);
                closedAnyModals = true;
            }

            return closedAnyModals;
        }

        /// <summary>
        /// Hides the toolbar, makes the view visible if it is not already, and marks a modal as
        /// open.
        /// </summary>
        private void ShowModalView(View view)
        {
            ToggleToolbar(false);

            if (view.Visibility != ViewStates.Visible)
            {
                view.Visibility = ViewStates.Visible;
            }
            _isModalViewOpened = true;
        }

        /// <summary>
        /// Shows the toolbar unless told not to, hides the view, and lets views that implement
        /// IDestroyable release their resources; the open flag is cleared even when view is null.
        /// </summary>
        private void HideModalView(View view, bool toggleToolbar = true)
        {
            if (view != null)
            {
                if (toggleToolbar)
                {
                    ToggleToolbar(true);
                }

                view.Visibility = ViewStates.Gone;

                (view as IDestroyable)?.OnDestroyView();
            }
            _isModalViewOpened = false;
        }

        /// <summary>
        /// The cast assumes the host is an AutomationActivity.
        /// </summary>
        private void ToggleToolbar(bool show)
        {
            ((AutomationActivity)Activity).ToggleToolbar(show);
        }

        /// <summary>
        /// The chart view is built, subscribed, loaded and added only on first use, with the zone
        /// given at that moment. Opening forces landscape like the camera modal; closing clears the
        /// min/max items from SmartMetrics and restores orientation before hiding.
        /// </summary>
        private void ToggleChartsViewModal(bool open, Zone zone = null)
        {
            if (_chartsViewModal == null)
            {
               
                _chartsViewModal = new ChartsView(Activity ?? Context, themeHelper, true, zone);
                _chartsViewModal.ExpandClick += OnChartCollapseClick;
                _chartsViewModal.LoadData();
                _parentContainer.AddView(_chartsViewModal);
            }

            if (open)
            {
                SetLandscapeScreenOrientation();
                ShowModalView(_chartsViewModal);
            }
            else
            {
                SmartMetrics.RemoveAllMinMaxItems();
                ResetScreenOrientation();
                HideModalView(_chartsViewModal);
            }
        }

        private void OnChartCollapseClick(object sender, EventArgs e)
        {
            ToggleChartsViewModal(false);
        }

        public void OnChartExpandClick(Zone zone)
        {
            ToggleChartsViewModal(true, zone);
        }

        /// <summary>
        /// Releases the chart modal entirely so the next open builds it with the current zone.
        /// </summary>
        public void DestroyChartsViewModal()
        {
            _chartsViewModal?.OnDestroyView();
            _chartsViewModal = null;
        }

        /// <summary>
        /// Returns the chart modal while it is visible, otherwise the child fragment's inline chart
        /// view, or null when there is no child fragment.
        /// </summary>
        public ChartsView ChartsView
        {
            get
            {
                if (_chartsViewModal != null && _chartsViewModal.Visibility == ViewStates.Visible)
                {
                    return _chartsViewModal;
                }
                return _currentZoneFragment?.ChartsView;
            }
        }

        /// <summary>
        /// Slides the menu and indicator up to 60% of the menu height off screen over 300 ms, once
        /// per transition from full to collapsed.
        /// </summary>
        public void ScrolledDown()
        {
            if (zonesMenuIsFull)
            {
                _zonesMenu.Animate().SetDuration(300).SetUpdateListener(new AnimatorUpdateListener(false, _zonesMenu, _zoneListParentView)).Start();
                
                zonesMenuIsFull = false;
            }
        }

        public void ScrolledUp(bool animate = true)
        {
            if (!zonesMenuIsFull)
            {
                // With animate false the margins are reset to zero at once and both views re-laid
                // out, which OnZoneSelected uses.
                if (animate)
                {
                    _zonesMenu.Animate().SetDuration(300).SetUpdateListener(new AnimatorUpdateListener(true, _zonesMenu, _zoneListParentView)).Start();
                }
                else
                {
                    ((_zonesMenu.LayoutParameters as RelativeLayout.LayoutParams)).SetMargins(0, 0, 0, 0);
                    _zonesMenu.RequestLayout();
                    ((_zoneListParentView.LayoutParameters as RelativeLayout.LayoutParams)).SetMargins(0, 0, 0, 0);
                    _zoneListParentView.RequestLayout();
                }
          
                zonesMenuIsFull = true;
            }
        }

        /// <summary>
        /// Drives the top margins of the menu and the parent indicator together while the view
        /// animator runs, using its animated value as a 0 to 1 fraction.
        /// </summary>
        private class AnimatorUpdateListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
        {
            private bool up;
            private View view;
            private View parentIndicatorView;
            private RelativeLayout.LayoutParams param;
            private RelativeLayout.LayoutParams parentParam;
            private double max;
           
            public AnimatorUpdateListener(bool up, View view, View parentIndicatorView)
            {
                this.up = up;
                this.view = view;
                this.parentIndicatorView = parentIndicatorView;
                // Layout params are captured once, so updates mutate the same objects the views
                // already hold.
                this.param = view.LayoutParameters as RelativeLayout.LayoutParams;
                parentParam = parentIndicatorView.LayoutParameters as RelativeLayout.LayoutParams;
                // Collapsed margin, fixed from the height at construction; for a 100 px menu it is
                // -60.
                this.max = view.Height * -0.6;
            }
            public void OnAnimationUpdate(ValueAnimator valueAnimator)
            {
                float value = (float)valueAnimator.AnimatedValue;
                if (this.up)
                {
                    // Expanding: with max -60, value 0 gives -60 and value 1 gives 0, bringing the
                    // menu back fully.
                    param.SetMargins(0, (int)(max - value * max), 0, 0);
                    parentParam.SetMargins(0, (int)(max - value * max), 0, 0);

                }
                else
                {
                    // Collapsing: value 0 gives 0 and value 1 gives -60, sliding the menu up.
                    param.SetMargins(0, (int)(value * max), 0, 0);
                    parentParam.SetMargins(0, (int)(value * max), 0, 0);
                }
                // Both views must request layout on every frame for the changed margins to take
                // effect.
                this.view.RequestLayout();
                this.parentIndicatorView.RequestLayout();
            }
        }
    }
}
