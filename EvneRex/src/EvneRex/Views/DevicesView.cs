/*
 * Lists the Sonos zones that are bound to media, offers an add button, and lets the user remove a
 * zone with a long press and a confirmation dialog. LoadDataAsync clears the cached sections and
 * any pending deletion, shows progress, and passes OnLoadProjectSetupFinished to the Sonos helper
 * as a callback. That callback builds the list, stores it as the first section and updates the UI
 * through RunOnUiThread. A long press records the item and its position, and the view itself is
 * the dialog listener, so OnClick deletes only on the positive button and then clears the recorded
 * item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Veltelio.UnityWebService.Client;
using AndroidX.RecyclerView.Widget;
using DialogInterfaceOnClickListener = Android.Content.IDialogInterfaceOnClickListener;
using Android.Content.Res;

namespace EvneRex.Views {
    public class DevicesView: BaseNavigationView, IDialogInterfaceOnClickListener {

        /// <summary>
        /// Replaced in LoadDataAsync and filled by the load callback; index 0 holds the Sonos list
        /// that the adapter shows and that deletions edit.
        /// </summary>
        List<List<ListItem>> _items;
        ListItem _currentItem;
        /// <summary>
        /// A value of -1 means no item is waiting for delete confirmation; a long press sets it and
        /// every dialog answer resets it.
        /// </summary>
        int _currentItemPosition = -1;
        ListAdapter _musicDeviceListAdapter;

        [Bind(Resource.Id.addButtonContainer)]
        public LinearLayout AddButtonContainer { get; private set; }

        [Bind(Resource.Id.addButton)]
        public ImageView AddButton { get; private set; }

        [Bind(Resource.Id.addText)]
        public TextView AddText { get; private set; }

        [Bind(Resource.Id.musicText)]
        public TextView MusicText { get; private set; }

        [Bind(Resource.Id.musicDeviceList)]
        public RecyclerView MusicDeviceList { get; private set; }

        public event EventHandler<ListItemEventArgs> DeviceClick;
        
        public event EventHandler DeviceAddClick;

        public DevicesView(AutomationActivity activity): base(activity, Resource.Layout.devices_view) {

            // The music heading stays hidden until the load callback knows whether there are any
            // devices.
            ResetVisibility();

            AddButtonContainer.Click += OnDeviceAddClick;

            _musicDeviceListAdapter = new ListAdapter(Context, Activity.ThemeHelper, Resource.Layout.device_list_item);
            _musicDeviceListAdapter.ItemClick += OnDeviceClick;
            _musicDeviceListAdapter.ItemLongClick += OnDeviceLongClick;
            MusicDeviceList.SetAdapter(_musicDeviceListAdapter);
            MusicDeviceList.SetLayoutManager(new LinearLayoutManager(Context));
        }

        void OnDeviceAddClick(object sender, EventArgs e) {
            DeviceAddClick?.Invoke(sender, e);
        }

        void OnDeviceClick(object sender, ListItemEventArgs e) {
            DeviceClick?.Invoke(sender,e);
        }

        void OnDeviceLongClick(object sender, ListItemEventArgs e) {
            _currentItem = e.Item;
            _currentItemPosition = e.Position;
            // The view is passed as the listener for both the cancel and the delete buttons, so
            // both answers arrive in OnClick.
            Utils.ShowAlert(Activity, Context.GetString(Resource.String.device_add_alert_title),
                Context.GetString(Resource.String.device_delete_alert_message), 
                Context.GetString(Resource.String.cancel), this,
                Context.GetString(Resource.String.delete), this, true);
        }
        
        /// <summary>
        /// Emits one item for each entry in each bound zone's value list, and every item carries
        /// that zone's name as subtitle and its id, which DeleteDevice later passes to the helper.
        /// </summary>
        List<ListItem> GetSonosDevices() {
            var result = new List<ListItem>();
            foreach (var kvp in Activity.SonosHelper.GetAllBoundSonos()) {
                foreach (var sonosAux in kvp.Value) {
                    result.Add(new ListItem {
                        Title = Context.GetString(Resource.String.media_device_type_sonos),
                        ItemType = ModalItemType.SectionItem,
                        Subtitle = kvp.Key.Name,
                        ZoneId = kvp.Key.Id
                    });
                }
            }
            return result;
            
        }

        void DeleteDevice() {
            // Returns when no long press is pending or the stored position no longer fits the
            // first section, for example position 3 after the list has shrunk to 2 items.
            if (_currentItem == null || _items.Count == 0 || _currentItemPosition < 0 || _currentItemPosition >= _items[0].Count) {
                return;
            }
            if (_currentItem.ItemType == ModalItemType.SectionItem) {
                // Unbinds the zone first and then removes the row at the stored position, so the
                // local list follows the helper's state; the heading hides once the last row is
                // gone.
                Activity.SonosHelper.RemoveDeviceFromMedia(_currentItem.ZoneId.Value);
                List<ListItem> items = _items[0];
                items.RemoveAt(_currentItemPosition);
                MusicText.Visibility = items.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                _musicDeviceListAdapter.UpdateItems(items);
            }
            

        }

        void ResetCurrentItem() {
            _currentItem = null;
            _currentItemPosition = -1;
        }

        void ResetVisibility() {
            MusicText.Visibility = ViewStates.Gone;
        }

        void OnLoadProjectSetupFinished(ApiException ex) {
            List<ListItem> sonosItems = GetSonosDevices();
            // Appended to the list created in LoadDataAsync, so after one load it becomes section
            // 0.
            _items.Add(sonosItems);

            Activity.RunOnUiThread(() => {
                Activity.DismissProgress();
                MusicText.Visibility = sonosItems.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
                _musicDeviceListAdapter.UpdateItems(sonosItems);
            });
        }

        protected override void SetTheme() {
            base.SetTheme();
            AddButton.SetColorFilter(Theme.TextColor);
            AddText.SetTextColor(Theme.TextColor);
            MusicText.SetTextColor(Theme.TextColor);
        }

        public async Task LoadDataAsync() {
            _items = new List<List<ListItem>>();

            ResetCurrentItem();
            
            Activity.RunOnUiThread(() => {
                ResetVisibility();
                Activity.OnProgress(Context.GetString(Resource.String.send_device_loading_data));
            });

            // The UI reset above is posted with RunOnUiThread, and the result is applied in the
            // callback, which posts its own UI work the same way.
            await Activity.SonosHelper.LoadProjectSetupAsync(OnLoadProjectSetupFinished).ConfigureAwait(false);

        }

        public void OnClick(IDialogInterface dialog, int which) {
            if (which == (int) DialogButtonType.Positive) {
                DeleteDevice();
            }
            // Runs for both answers, so a cancelled or completed deletion never leaves a stale
            // item recorded.
            ResetCurrentItem();
        }
    }
}
