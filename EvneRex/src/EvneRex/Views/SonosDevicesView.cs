/*
 * Setup screen that discovers Sonos players that are not yet bound and lists them. Tapping a row
 * plays a sound on that player, and NextClick is raised only once a row is selected. LoadDataAsync
 * shows progress and starts discovery with OnDiscoveryFinished as the callback. The callback
 * builds one row per unbound player in the helper's order and then, on the UI thread, shows either
 * the list or a not-found message. The adapter tracks the selection, and SelectedItem and
 * SelectedItemPosition read it from there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltelio;
using AndroidX.RecyclerView.Widget;

namespace EvneRex.Views {
    public class SonosDevicesView: BaseNavigationView {
        /// <summary>
        /// Rebuilt on each discovery callback, replacing the earlier list.
        /// </summary>
        List<ListItem> _items;
        ListAdapter _sonosDeviceListAdapter;

        [Bind(Resource.Id.selectDeviceContainer)]
        public RelativeLayout SelectDeviceContainer { get; private set; }

        [Bind(Resource.Id.selectDeviceText)]
        public TextView SelectDeviceText { get; private set; }

        [Bind(Resource.Id.selectDeviceHintText)]
        public TextView SelectDeviceHintText { get; private set; }

        [Bind(Resource.Id.deviceList)]
        public RecyclerView DeviceList { get; private set; }

        [Bind(Resource.Id.deviceNotFoundText)]
        public TextView DeviceNotFoundText { get; private set; }

        [Bind(Resource.Id.nextButton)]
        public Button NextButton { get; private set; }

        public ListItem SelectedItem => _sonosDeviceListAdapter.LastSelectedItem;

        public int SelectedItemPosition => _sonosDeviceListAdapter.LastSelectedItemPosition;

        public event EventHandler NextClick;

        public SonosDevicesView(AutomationActivity activity): base(activity, Resource.Layout.sonos_devices_view) {

            ResetVisibility();
            
            _sonosDeviceListAdapter = new ListAdapter(Context, Theme, Resource.Layout.list_item);
            _sonosDeviceListAdapter.ItemClick += OnDeviceClick;
            // Gives the last selected row the theme's selected-item background.
            _sonosDeviceListAdapter.SelectedItemBackgroundColor = Theme.SelectedListItemBackgroundColor;
            DeviceList.SetAdapter(_sonosDeviceListAdapter);
            DeviceList.SetLayoutManager(new LinearLayoutManager(Context));
            NextButton.Click += OnNextButtonClick;
        }

        async void OnDeviceClick(object sender, ListItemEventArgs e) {
            // The tapped position is passed as the player index, which matches because the rows
            // were built in the helper's unbound-player order.
            await Activity.SonosHelper.PlaySoundOnUnboundSonosAsync(e.Position).ConfigureAwait(false);
        }
        
        void OnNextButtonClick(object sender, EventArgs e) {
            // NextClick fires only when a row is selected; without one an alert is shown instead.
            if (SelectedItem == null) {
                Utils.ShowOkAlert(Activity, Context.GetString(Resource.String.device_add_alert_title),
                    Context.GetString(Resource.String.setup_no_sonos_not_selected));
            }
            else {
                NextClick?.Invoke(sender, e);
            }
        }

        void OnDiscoveryFinished() {
            _items = new List<ListItem>();
            foreach (SonosPlayer unboundPlayer in Activity.SonosHelper.SetupSonos.UnboundPlayers) {
                _items.Add(new ListItem {
                    Title = unboundPlayer.Name,
                    ItemType = ModalItemType.SectionItem
                });
            }

            Activity.RunOnUiThread(() => {
                Activity.DismissProgress();

                // Exactly one of the list container and the not-found message becomes visible once
                // discovery ends.
                if (_items.Count > 0) {
                    SelectDeviceContainer.Visibility = ViewStates.Visible;
                    DeviceNotFoundText.Visibility = ViewStates.Gone;
                }
                else {
                    SelectDeviceContainer.Visibility = ViewStates.Gone;
                    DeviceNotFoundText.Visibility = ViewStates.Visible;
                }
                
                _sonosDeviceListAdapter.UpdateItems(_items);
            });
        }

        void ResetVisibility() {
            // Both are hidden while discovery runs, so neither appears before the result is known.
            SelectDeviceContainer.Visibility = ViewStates.Gone;
            DeviceNotFoundText.Visibility = ViewStates.Gone;
        }

        protected override void SetTheme() {
            base.SetTheme();
            SelectDeviceText.SetTextColor(Theme.TextColor);
            DeviceNotFoundText.SetTextColor(Theme.TextColor);
            SelectDeviceHintText.SetTextColor(Theme.FootnoteColor);
            NextButton.SetBackgroundColor(Theme.MainColor);
        }

        public async Task LoadDataAsync() {
            Activity.RunOnUiThread(() => {
                ResetVisibility();
                Activity.OnProgress(Context.GetString(Resource.String.in_progress));
            });

            await Activity.SonosHelper.StartDiscoveryAsync(OnDiscoveryFinished).ConfigureAwait(false);
        }
    }
}
