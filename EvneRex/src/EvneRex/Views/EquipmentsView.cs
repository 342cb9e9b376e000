/*
 * Shows devices grouped for a status report in a list that the user can refresh by swiping down.
 * LoadData rebuilds the groups from ProjectData.Global and hands them to the adapter made in the
 * constructor, and a refresh just calls LoadData again.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Veltelio;

namespace EvneRex.Views
{
    public class EquipmentsView : BaseNavigationView
    {
        private EquipmentListsAdapter _equipmentListsAdapter;

        [Bind(Resource.Id.equipmentListsSwipeRefresh)]
        public SwipeRefreshLayout EquipmentListsSwipeRefresh { get; private set; }

        [Bind(Resource.Id.equipmentLists)]
        public RecyclerView EquipmentLists { get; private set; }

        public EquipmentsView(AutomationActivity activity)
           : base(activity, Resource.Layout.EquipmentsView)
        {
            EquipmentListsSwipeRefresh.Refresh += OnRefresh;

            _equipmentListsAdapter = new EquipmentListsAdapter(Context, Activity.ThemeHelper);
            EquipmentLists.SetAdapter(_equipmentListsAdapter);
            EquipmentLists.SetLayoutManager(new LinearLayoutManager(Context));
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            LoadData();
            // LoadData runs synchronously, so the spinner is cleared as soon as the adapter holds
            // the new items.
            EquipmentListsSwipeRefresh.Refreshing = false;
        }

        protected override void SetTheme()
        {
            base.SetTheme();
            EquipmentListsSwipeRefresh.SetColorSchemeColors((int)Theme.MainColor);
            EquipmentListsSwipeRefresh.SetProgressBackgroundColorSchemeColor((int)Color.Transparent);
        }

        public void LoadData()
        {
            var equipmentListItems = new List<EquipmentList>();
            var devicesDictionary = ProjectData.Global.GetDevicesForStatusReport();
            // Counts every dictionary entry, empty ones included, so each kept group's index
            // matches its position: entries with 2, 0 and 3 devices give groups with indexes 0 and
            // 2, and the empty one is left out.
            int optionsPanelIndex = 0;
            foreach (var item in devicesDictionary)
            {
                if (item.Value.Count > 0)
                {
                    equipmentListItems.Add(new EquipmentList(item.Key, item.Value, optionsPanelIndex));
                }
                optionsPanelIndex++;
            }
            _equipmentListsAdapter.UpdateItems(equipmentListItems);
        }
    }
}
