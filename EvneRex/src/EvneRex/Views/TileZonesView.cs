/*
 * Lists the project's zones as indented rows with an arrow, and forwards a tap on a row as
 * TileZoneClick with the tapped item, whose ZoneId names the zone. LoadData rebuilds the rows from
 * the global project on each call. With hasMacros set, it keeps only the zones that
 * ZonesHelper.HasTileMacro accepts.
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
    public class TileZonesView : BaseNavigationView
    {
        private ListAdapter _zoneListAdapter;

        [Bind(Resource.Id.zoneText)]
        public TextView ZoneText { get; private set; }

        [Bind(Resource.Id.zoneList)]
        public RecyclerView ZoneList { get; private set; }

        public event EventHandler<ListItemEventArgs> TileZoneClick;

        public TileZonesView(AutomationActivity activity) : base(activity, Resource.Layout.screen_tilezones) 
        {
            _zoneListAdapter = new ListAdapter(Context, Theme, Resource.Layout.listitem_tilezone);
            // Row taps are relayed through OnTileZoneClick with the adapter's own sender and
            // arguments unchanged.
            _zoneListAdapter.ItemClick += OnTileZoneClick;
            ZoneList.SetAdapter(_zoneListAdapter);
            ZoneList.SetLayoutManager(new LinearLayoutManager(Context));
        }

        private void OnTileZoneClick(object sender, ListItemEventArgs e)
        {
            TileZoneClick?.Invoke(sender, e);
        }

        protected override void SetTheme()
        {
            base.SetTheme();
            ZoneText.SetTextColor(Theme.TextColor);
        }

        public void LoadData(bool hasMacros)
        {
            var items = new List<ListItem>();
            var project = Veltelio.ProjectData.Global.Project;
            if (project != null)
            {
                var zones = ZonesHelper.OrderedZones(project.Zone, true, false);
                foreach (var z in zones)
                {
                    // Zones without a macro tile are dropped only in macro mode; the indentation
                    // below matches DeviceZonesView: depth times three spaces, then depth bullets,
                    // two spaces and the name.
                    if (hasMacros && !ZonesHelper.HasTileMacro(z.zone))
                    {
                        continue;
                    }
                    
                    var title = string.Empty.PadLeft(z.depth * 3, ' ') + string.Empty.PadLeft(z.depth, '•') + "  " + z.zone.Name;
                    var item = new ListItem
                    {
                        Title = title,
                        ZoneId = z.zone.Id,
                        IsArrowVisible = true
                    };
                    items.Add(item);
                }
            }
            
            // Posted to the UI thread; when no project is loaded an empty list is posted, which
            // clears the rows.
            Activity.RunOnUiThread(() =>
            {
                _zoneListAdapter.UpdateItems(items);
            });
        }
    }
}
