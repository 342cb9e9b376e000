/*
 * Shows the project's zones as an indented list so the user can pick a zone for one device, with
 * that device's current zone preselected. LoadData takes the device's ListItem and rebuilds the
 * zone rows from the global project. It then hands the rows to the adapter on the UI thread. The
 * choice is read back through SelectedZoneId, which comes from the adapter's last selected item.
 * The Next button raises NextClick only once a zone is chosen, and otherwise shows an error alert.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using Android.Graphics;
using Actions = System.Action;

namespace EvneRex.Views
{
    public class DeviceZonesView : BaseNavigationView
    {
        /// <summary>
        /// The device being placed; its Title heads the screen and its ZoneId decides which zone
        /// row starts selected.
        /// </summary>
        private ListItem _deviceItem;
        private List<ListItem> _items;
        private ListAdapter _zoneListAdapter;

        [Bind(Resource.Id.zoneText)]
        public TextView ZoneText { get; private set; }

        [Bind(Resource.Id.zoneList)]
        public RecyclerView ZoneList { get; private set; }

        [Bind(Resource.Id.nextButton)]
        public Button NextButton { get; private set; }

        /// <summary>
        /// Null when the adapter has no last selected item, which is the case OnNextButtonClick
        /// checks before letting navigation go on.
        /// </summary>
        public Guid? SelectedZoneId => _zoneListAdapter.LastSelectedItem?.ZoneId;

        public event EventHandler NextClick;

        public DeviceZonesView(AutomationActivity activity) : base(activity, Resource.Layout.screen_devicezones) 
        {
            _zoneListAdapter = new ListAdapter(Context, Theme, Resource.Layout.listitem_zone);
            _zoneListAdapter.SelectedItemBackgroundColor = Theme.SelectedListItemBackgroundColor;
            ZoneList.SetAdapter(_zoneListAdapter);
            ZoneList.SetLayoutManager(new LinearLayoutManager(Context));

            NextButton.Click += OnNextButtonClick;
        }

        private void OnNextButtonClick(object sender, EventArgs e)
        {
            if (!SelectedZoneId.HasValue)
            {
                Utils.ShowOkAlert(Activity, Context.GetString(Resource.String.Error), Context.GetString(Resource.String.ZoneNotSelected), true, null, null);
                return;
            }

            NextClick?.Invoke(sender, e);
        }

        protected override void SetTheme()
        {
            base.SetTheme();
            ZoneText.SetTextColor(Theme.TextColor);
            NextButton.SetBackgroundColor(Theme.MainColor);
        }

        public void LoadData(ListItem deviceItem)
        {
            _deviceItem = deviceItem;
            Title.Text = _deviceItem.Title;
            _items = new List<ListItem>();
            var project = Veltelio.ProjectData.Global.Project;
            if (project != null)
            {
                var zones = ZonesHelper.OrderedZones(project.Zone, true, false);
                foreach (var z in zones)
                {
                    // Indents by nesting depth: depth 2 gives six spaces, two bullets, two spaces,
                    // then the name, while a top-level zone at depth 0 is just two spaces and the
                    // name.
                    var title = string.Empty.PadLeft(z.depth * 3, ' ') + string.Empty.PadLeft(z.depth, '•') + "  " + z.zone.Name;
                    var isSelected = false;
                    // A device with no zone yet leaves every row unselected.
                    if (_deviceItem.ZoneId.HasValue)
                    {
                        isSelected = z.zone.Id == _deviceItem.ZoneId.Value;
                    }
                    var item = new ListItem
                    {
                        Title = title,
                        IsSelected = isSelected,
                        ZoneId = z.zone.Id
                    };
                    _items.Add(item);
                }
            }
            
            // The adapter update is posted to the UI thread, so LoadData can be called off it;
            // with no project loaded an empty list is still posted, which clears the rows.
            Activity.RunOnUiThread(() =>
            {
                _zoneListAdapter.UpdateItems(_items);
            });
        }
    }
}
