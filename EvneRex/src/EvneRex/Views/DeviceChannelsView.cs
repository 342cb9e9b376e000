/*
 * Shows the channels assigned to a device's zone next to a searchable list of all channels, from
 * which several can be picked before NextClick is raised. LoadDataAsync stores the device item,
 * fills the assigned list from the local Sonos setup, then fetches the full list through the
 * activity's web client; search edits fetch it again. A long-press on an assigned channel opens a
 * confirmation dialog whose buttons come back to this view's OnClick, with the stored position
 * linking the two. On Next the adapter's selected positions are copied, and SelectedChannels maps
 * them back to channel objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using Veltelio.UnityWebService.Client;

namespace EvneRex.Views
{
    /// <summary>
    /// Acts as its own dialog listener, so the delete confirmation's OK and cancel buttons both
    /// arrive at OnClick.
    /// </summary>
    public class DeviceChannelsView : BaseNavigationView, IDialogInterfaceOnClickListener
    {
        /// <summary>
        /// Set by LoadDataAsync; DeleteDeviceChannel reads ZoneId.Value, which holds because the
        /// assigned list only has items to long-press when the device has a zone.
        /// </summary>
        private ListItem _deviceItem;

        private ListAdapter _deviceChannelListAdapter;
        private List<ListItem> _deviceChannelItems;
        /// <summary>
        /// Carries the long-pressed position from the long-press handler to the dialog click; set
        /// back to -1 once a dialog button is handled.
        /// </summary>
        private int _deviceChannelCurrentItemPosition;
        private ListAdapter _channelListAdapter;
        private List<ListItem> _channelItems;
        /// <summary>
        /// Replaced as a whole on each load, so positions stored earlier may point past its end.
        /// </summary>
        private List<RadioChannel> _channels;
        /// <summary>
        /// Positions in _channels as they stood when Next was pressed.
        /// </summary>
        private int[] _channelPositions;

        [Bind(Resource.Id.deviceChannelContainer)]
        public LinearLayout DeviceChannelContainer { get; private set; }

        [Bind(Resource.Id.deviceChannelText)]
        public TextView DeviceChannelText { get; private set; }

        [Bind(Resource.Id.deviceChannelList)]
        public RecyclerView DeviceChannelList { get; private set; }

        [Bind(Resource.Id.channelContainer)]
        public LinearLayout ChannelContainer { get; private set; }

        [Bind(Resource.Id.channelText)]
        public TextView ChannelText { get; private set; }

        [Bind(Resource.Id.searchTextInput)]
        public EditText ChannelSearchTextInput { get; private set; }

        [Bind(Resource.Id.channelList)]
        public RecyclerView ChannelList { get; private set; }

        [Bind(Resource.Id.nextButton)]
        public Button NextButton { get; private set; }

        public List<RadioChannel> SelectedChannels
        {
            // Positions are checked against the current channel list, since a search may have
            // shortened it after the positions were stored.
            get
            {
                var result = new List<RadioChannel>();
                var channelCount = _channels.Count;
                // For example, stored positions {1, 5} against a list of 4 channels return only
                // the channel at index 1.
                foreach (var position in _channelPositions)
                {
                    if (position < channelCount)
                    {
                        result.Add(_channels[position]);
                    }
                }
                return result;
            }
        }

        public DeviceChannelsView(AutomationActivity activity) : base(activity, Resource.Layout.DeviceChannelsView)
        {
            // The assigned list reacts only to long-press for deletion; the full list below allows
            // multiple selection and highlights selected items.
            _deviceChannelListAdapter = new ListAdapter(Context, Theme, Resource.Layout.ListItemView);
            _deviceChannelListAdapter.ItemLongClick += OnDeviceChannelLongClick;
            DeviceChannelList.SetAdapter(_deviceChannelListAdapter);
            DeviceChannelList.SetLayoutManager(new LinearLayoutManager(Context));

            _channelListAdapter = new ListAdapter(Context, Theme, Resource.Layout.ListItemView);
            _channelListAdapter.EnableMultipleSelect = true;
            _channelListAdapter.SelectedItemBackgroundColor = Theme.SelectedListItemBackgroundColor;
            ChannelList.SetAdapter(_channelListAdapter);
            ChannelList.SetLayoutManager(new LinearLayoutManager(Context));
            // Every text change can start a request, so a request may finish after a later one and
            // overwrite its results.
            ChannelSearchTextInput.TextChanged += OnChannelSearchTextChanged;
            
            NextButton.Click += OnNextButtonClick;
        }

        private async System.Threading.Tasks.Task LoadChannelsAsync(string searchText)
        {
            // An empty search is sent as null, asking for the unfiltered list.
            _channels = await Activity._webClient.GetChannelsAsync(!string.IsNullOrEmpty(searchText) ? searchText : null).ConfigureAwait(false);
            int channelCount = _channels.Count;
            // Above 20 results only the last entry is dropped; e.g. 21 results give 20, while 25
            // give 24.
            if (channelCount > 20)
            {
                _channels.RemoveAt(channelCount - 1);
            }
            _channelItems = new List<ListItem>();
            foreach (var item in _channels)
            {
                _channelItems.Add(new ListItem { Title = item.Name });
            }
            // The await above uses ConfigureAwait(false) and may resume off the UI thread, so the
            // views are updated through RunOnUiThread.
            Activity.RunOnUiThread(() =>
            {
                // An empty result hides the whole channel section, not just the list.
                ChannelContainer.Visibility = _channelItems.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
                _channelListAdapter.UpdateItems(_channelItems);
            });
        }

        private void LoadDeviceChannels()
        {
            _deviceChannelItems = new List<ListItem>();
            // A device without a zone shows no assigned channels and the section is hidden.
            if (_deviceItem.ZoneId.HasValue)
            {
                // Assigned channels are read per zone, so devices sharing a zone show the same
                // list.
                var mediaChannels = Activity.SonosHelper.SetupSonos.GetMediaChannelsForPlayerInZone(_deviceItem.ZoneId.Value);
                if (mediaChannels != null)
                {
                    foreach (var item in mediaChannels)
                    {
                        _deviceChannelItems.Add(new ListItem { Title = item.Name });
                    }
                }
            }
            // Marshalled for the same reason as in LoadChannelsAsync, since LoadDataAsync may be
            // called off the UI thread.
            Activity.RunOnUiThread(() =>
            {
                DeviceChannelContainer.Visibility = _deviceChannelItems.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
                _deviceChannelListAdapter.UpdateItems(_deviceChannelItems);
            });
        }

        private void DeleteDeviceChannel(int position)
        {
            // The position is removed both from the stored zone channels and from the shown list,
            // so both must stay in the same order.
            Activity.SonosHelper.SetupSonos.RemoveChannelFromMedia(_deviceItem.ZoneId.Value, position);
            // Runs from the dialog click on the UI thread, so the views are updated directly.
            _deviceChannelItems.RemoveAt(position);
            DeviceChannelContainer.Visibility = _deviceChannelItems.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
            _deviceChannelListAdapter.UpdateItems(_deviceChannelItems);
        }

        private void OnNextButtonClick(object sender, EventArgs e)
        {
            // The selection is copied before NextClick so SelectedChannels reflects what was
            // chosen at that moment.
            _channelPositions = _channelListAdapter.SelectedItemPositions;
            NextClick?.Invoke(sender, e);
        }

        public async Task LoadDataAsync(ListItem deviceItem)
        {
            _deviceItem = deviceItem;
            // The device title becomes the screen title before any channel data is loaded.
            Title.Text = _deviceItem.Title;

            LoadDeviceChannels();
            // Assigned channels come from local setup; only the full channel list needs a network
            // call.
            await LoadChannelsAsync(string.Empty).ConfigureAwait(false);
        }
        
        private async void OnChannelSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.Text?.ToString() ?? string.Empty;
            // Searches start at three characters; clearing the field reloads the full list, and
            // one or two characters change nothing. A failed request leaves the list as it was.
            try
            {
                if (text.Length >= 3)
                {
                    // Lowercased before it is sent, so the search does not depend on the letter
                    // case typed.
                    var searchText = text.ToLower();
                    await LoadChannelsAsync(searchText).ConfigureAwait(false);
                }
                else if (text.Length == 0)
                {
                    await LoadChannelsAsync(string.Empty).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only written to the console, so the user sees no error.
                Console.WriteLine(ex.ToString());
            }
        }

        private void OnDeviceChannelLongClick(object sender, ListItemEventArgs e)
        {
            // Stored instead of deleting at once, so nothing is removed until the user confirms.
            _deviceChannelCurrentItemPosition = e.Position;
            Utils.ShowAlert(Activity, Context.GetString(Resource.String.areYouSureToDelete), Context.GetString(Resource.String.message), Context.GetString(Resource.String.ok), this, Context.GetString(Resource.String.cancel), this, true);
        }

        /// <summary>
        /// Raised only after OnNextButtonClick has copied the selected positions, so handlers can
        /// read SelectedChannels.
        /// </summary>
        public event EventHandler NextClick;

        protected override void SetTheme()
        {
            base.SetTheme();
            DeviceChannelText.SetTextColor(Theme.TextColor);
            ChannelText.SetTextColor(Theme.TextColor);
            NextButton.SetBackgroundColor(Theme.MainColor);
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            switch (which)
            {
                // Only the positive button deletes; cancel and any other button just clear the
                // stored position.
                case (int)DialogButtonType.Positive:
                    DeleteDeviceChannel(_deviceChannelCurrentItemPosition);
                    break;
            }
            // Reset after any button so a later click without a long-press deletes nothing.
            _deviceChannelCurrentItemPosition = -1;
        }
    }
}
