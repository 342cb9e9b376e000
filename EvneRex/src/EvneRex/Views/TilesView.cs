/*
 * Builds the favourites screen from the tiles stored for the current project prefix, keeping their
 * stored order, and hands the rows to the adapter on the UI thread. Each stored entry and each row
 * are matched by tile type, zone and Id together, so handlers re-read the stored list and find
 * entries by that key rather than by row position. Dragging, enabled through ItemTouchHelper, ends
 * in OnTileMoved, which swaps two stored entries and saves. A long press records the row in
 * _currentItemPosition and opens a confirm dialog; OnClick then asks the adapter to remove that
 * row, and OnTileRemoved deletes the matching stored entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using Android.Content;
using Android.Graphics;
using Actions = System.Action;

namespace EvneRex.Views
{
    /// <summary>
    /// Shows the saved favourite tiles in their stored order. Tiles can be dragged to reorder them,
    /// or long-pressed and confirmed to delete them. Each change is saved at once.
    /// </summary>
    public class TilesView : BaseNavigationView, IDialogInterfaceOnClickListener
    {
        /// <summary>
        /// Rows carry ItemType, ZoneId and Id, which every handler below uses to find the stored
        /// favourite.
        /// </summary>
        private ListAdapter _tileListAdapter;
        /// <summary>
        /// The favourites are never cached here; each handler loads them fresh and saves the whole
        /// list back.
        /// </summary>
        private ProfilePreferences _profilePreferences;

        [Bind(Resource.Id.addButtonContainer)]
        public LinearLayout AddButtonContainer { get; private set; }

        [Bind(Resource.Id.addButton)]
        public ImageView AddButton { get; private set; }

        [Bind(Resource.Id.addText)]
        public TextView AddText { get; private set; }

        [Bind(Resource.Id.tileList)]
        public RecyclerView TileList { get; private set; }

        public event EventHandler TileAddClick;
        /// <summary>
        /// Raised only for a tap on the macro row; taps on other rows do nothing.
        /// </summary>
        public event EventHandler MacroTileClick;

        /// <summary>
        /// Position of the row awaiting delete confirmation. -1 means none.
        /// </summary>
        private int _currentItemPosition = -1;

        public TilesView(AutomationActivity activity) : base(activity, Resource.Layout.screen_tiles) 
        {
            AddButtonContainer.Click += this.OnTileAddClick;
            _tileListAdapter = new ListAdapter(Context, Activity.ThemeHelper, Resource.Layout.listitem_tile);
            _tileListAdapter.ItemClick += this.OnTileClick;
            _tileListAdapter.ItemLongClick += this.OnTileLongClick;
            _tileListAdapter.ItemMoved += this.OnTileMoved;
            _tileListAdapter.ItemRemoved += this.OnTileRemoved;
            TileList.SetAdapter(_tileListAdapter);
            TileList.SetLayoutManager(new LinearLayoutManager(Context));
            var itemTouchHelperCallBack = new ItemTouchHelperCallback(_tileListAdapter, true, false);
            // Attaching the touch helper to the list makes drag gestures available, which lead to
            // the adapter's ItemMoved event.
            var itemTouchHelper = new ItemTouchHelper(itemTouchHelperCallBack);
            itemTouchHelper.AttachToRecyclerView(TileList);
            _profilePreferences = new ProfilePreferences();
        }

        private void OnTileAddClick(object sender, EventArgs e)
        {
            TileAddClick?.Invoke(sender, e);
        }

        private void OnTileClick(object sender, ListItemEventArgs e)
        {
            if (e.Item.ItemType == (int)TileType.UserDefinedMacro)
            {
                MacroTileClick?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnTileLongClick(object sender, ListItemEventArgs e)
        {
            // The macro tile cannot be deleted here; tapping it opens the macro screen instead.
            if (e.Item.ItemType == (int)TileType.UserDefinedMacro)
            {
                return;
            }

            // Kept because OnClick receives only the dialog and the button, not the row to delete.
            _currentItemPosition = e.Position;
            // This view is passed as the listener for both OK and Cancel, so either button ends up
            // in OnClick.
            Utils.ShowAlert(Activity, Context.GetString(Resource.String.Error), Context.GetString(Resource.String.ThisActionWillDeleteTheTile), Context.GetString(Resource.String.OK), this, Context.GetString(Resource.String.Cancel), this, true);
        }

        /// <summary>
        /// Swaps the two entries in the stored list. The stored indexes are looked up from the
        /// tiles themselves, because LoadData may skip a stored tile, for example one whose zone
        /// has been removed.
        /// </summary>
        private void OnTileMoved(object sender, ListItemMovedEventArgs e)
        {
            var id = AppData.Global.GetProjectPrefix();
            var favoriteTiles = _profilePreferences.GetFavoriteTiles(id);
            // If either the dragged row or its target has no stored match, nothing is swapped or
            // saved.
            var tileFrom = favoriteTiles.FirstOrDefault(t => (int)t.TileType == e.FromItem.ItemType && t.ZoneId == e.FromItem.ZoneId && t.Id == e.FromItem.Id);
            if (tileFrom != null)
            {
                var tileTo = favoriteTiles.FirstOrDefault(t => (int)t.TileType == e.ToItem.ItemType && t.ZoneId == e.ToItem.ZoneId && t.Id == e.ToItem.Id);
                if (tileTo != null)
                {
                    // Example: stored [A, B, C], A dragged onto C gives fromIndex 0 and toIndex 2,
                    // and the list becomes [C, B, A]; only the two entries trade places, the ones
                    // between do not shift.
                    var fromIndex = favoriteTiles.IndexOf(tileFrom);
                    var toIndex = favoriteTiles.IndexOf(tileTo);
                    favoriteTiles[toIndex] = tileFrom;
                    favoriteTiles[fromIndex] = tileTo;
                    _profilePreferences.SaveFavoriteTiles(favoriteTiles, id);
                }
            }
        }

        private void OnTileRemoved(object sender, ListItemEventArgs e)
        {
            var id = AppData.Global.GetProjectPrefix();
            var favoriteTiles = _profilePreferences.GetFavoriteTiles(id);
            // The first entry with the same type, zone and Id is removed; without a match nothing
            // is saved.
            var existingTile = favoriteTiles.FirstOrDefault(t => (int)t.TileType == e.Item.ItemType && t.ZoneId == e.Item.ZoneId && t.Id == e.Item.Id);
            if (existingTile != null)
            {
                favoriteTiles.Remove(existingTile);
                _profilePreferences.SaveFavoriteTiles(favoriteTiles, id);
            }
        }

        private void ResetCurrentItem()
        {
            _currentItemPosition = -1;
        }

        protected override void SetTheme()
        {
            base.SetTheme();

            AddButton.SetColorFilter(Theme.TextColor);
            AddText.SetTextColor(Theme.TextColor);
        }

        public void LoadData()
        {
            var items = new List<ListItem>();
            // Rows are rebuilt here, so a position left over from an earlier long press no longer
            // identifies a row.
            ResetCurrentItem();
            var id = AppData.Global.GetProjectPrefix();
            var favoriteTiles = _profilePreferences.GetFavoriteTiles(id);
            var project = Veltelio.ProjectData.Global.Project;
            foreach (var tile in favoriteTiles)
            {
                // A tile with a zone is shown only while its zone still exists in the project. It
                // stays in the stored list either way.
                if (tile.ZoneId.HasValue)
                {
                    // Checking the key first keeps the indexer from being reached for a zone that
                    // is no longer in the project.
                    if (project.Zones.ContainsKey(tile.ZoneId.Value))
                    {
                        var zone = project.Zones[tile.ZoneId.Value];
                        if (zone != null) 
                        {
                            var item = new ListItem
                            {
                                ItemType = (int)tile.TileType,
                                ZoneId = tile.ZoneId,
                                Id = tile.Id,
                                Subtitle = zone.Name, 
                                Title = ZonesHelper.GetTileItemTitle(tile.TileType)
                            };
                            if (tile.TileType == TileType.CustomTiles)
                            {
                                // The custom tile's name is appended only when it is still in the
                                // zone; otherwise the row keeps the generic title.
                                var customTile = (zone.CustomTiles)?.Where(c => c.TileId == tile.Id).FirstOrDefault();
                                if (customTile != null)
                                {
                                    item.Title += ": " + customTile.Name;
                                }
                            }
                            else if (tile.TileType == TileType.Camera)
                            {
                                // Same as for custom tiles: a camera that has left the zone leaves
                                // the generic title alone.
                                var cameraTile = (zone.Cameras)?.Where(c => c.Id == tile.Id).FirstOrDefault();
                                if (cameraTile != null)
                                {
                                    item.Title += ": " + cameraTile.Name;
                                }
                            }
                            items.Add(item);
                        }
                    }
                }
                else
                if (tile.TileType == TileType.UserDefinedMacro)
                {
                    // The row has no ZoneId or Id; it is the only row built with IsArrowVisible
                    // set.
                    var item = new ListItem
                    {
                        ItemType = (int)tile.TileType,
                        Title = tile.Title,
                        IsArrowVisible = true
                    };

                    // Falls back to the generic macros caption when the stored title is null or
                    // empty.
                    if (string.IsNullOrEmpty(item.Title))
                    {
                        item.Title = Context.GetString(Resource.String.Macros);
                    }

                    items.Add(item);
                }
            }

            // LoadData may run off the UI thread, so only the adapter update is posted back to it.
            Activity.RunOnUiThread(() =>
            {
                _tileListAdapter.UpdateItems(items);
            });
        }

        #region IDialogInterfaceOnClickListener

        public void OnClick(IDialogInterface dialog, [Android.Runtime.GeneratedEnum] int which)
        {
            // Any button other than Positive only clears the pending position.
            if (which == (int)DialogButtonType.Positive)
            {
                // The stored entry is not touched here; it is deleted in OnTileRemoved, which
                // handles the adapter's ItemRemoved event.
                _tileListAdapter.OnItemRemoved(_currentItemPosition);
            }
            // Runs after either button, so a cancelled delete leaves no pending position behind.
            ResetCurrentItem();
        }

        #endregion
    }
}
