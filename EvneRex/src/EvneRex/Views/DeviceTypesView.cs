/*
 * Shows the list of device types the user can pick when adding a media device, currently a single
 * Sonos entry, and re-raises taps on it as DeviceTypeClick. The constructor builds the item
 * sections and connects the adapter to the bound RecyclerView. LoadData then pushes the first
 * section into the adapter, so nothing appears until it has been called after construction.
 */
using System;
using System.Collections.Generic;
using Android.Util;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace EvneRex.Views {
    public class DeviceTypesView: BaseNavigationView {
        /// <summary>
        /// Sections of list items; only the first section is ever shown, through LoadData.
        /// </summary>
        List<List<ListItem>> _items;
        ListAdapter _mediaDeviceTypeListAdapter;

        [Bind(Resource.Id.selectDeviceTypeContainer)]
        public RelativeLayout SelectDeviceTypeContainer { get; private set; }

        [Bind(Resource.Id.selectDeviceTypeText)]
        public TextView SelectDeviceTypeText { get; private set; }

        [Bind(Resource.Id.mediaText)]
        public TextView MediaText { get; private set; }

        [Bind(Resource.Id.mediaDeviceTypeList)]
        public RecyclerView MediaDeviceTypeList { get; private set; }

        public event EventHandler<ListItemEventArgs> DeviceTypeClick;

        public DeviceTypesView(AutomationActivity activity): base(activity, Resource.Layout.device_types_view) {

            _items = new List<List<ListItem>>();

            var sonosItems = new List<ListItem> {
                new ListItem {
                    Title = Activity.GetString(Resource.String.media_device_type_sonos),
                    ItemType = ModalItemType.SectionItem,
                    IsArrowVisible = true
                }
            };
            _items.Add(sonosItems);

            
            _mediaDeviceTypeListAdapter = new ListAdapter(Context, Activity.ThemeHelper, Resource.Layout.media_device_type_list_item);
            // The adapter's click is forwarded through OnDeviceTypeClick, so subscribers receive
            // the adapter as sender together with the clicked item and its position.
            _mediaDeviceTypeListAdapter.ItemClick += OnDeviceTypeClick;
            MediaDeviceTypeList.SetAdapter(_mediaDeviceTypeListAdapter);
            MediaDeviceTypeList.SetLayoutManager(new LinearLayoutManager(Context));
        }

        void OnDeviceTypeClick(object sender, ListItemEventArgs e) {
            DeviceTypeClick?.Invoke(sender, e);
        }

        protected override void SetTheme() {
            base.SetTheme();
            SelectDeviceTypeText.SetTextColor(Theme.TextColor);
            MediaText.SetTextColor(Theme.TextColor);
        }

        /// <summary>
        /// Rebinds the same prebuilt section on every call, so calling it again refreshes the list
        /// without rebuilding the items.
        /// </summary>
        public void LoadData() {
            _mediaDeviceTypeListAdapter.UpdateItems(_items[0]);
        }
    }
}
