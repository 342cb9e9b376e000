/*
 * Lets the user choose which tiles of one zone, or which of its macros, become favorites, and
 * writes that choice back to the stored favorites of the current project. LoadData builds the rows
 * in one of two ways: from the zone's macros, or as one row per tile kind the zone's controller
 * objects support. Rows already among the favorites start selected. Tiles are keyed by type, zone
 * and Id, while macros are kept inside a single MacroTile. Next shows progress and merges the
 * selection into the stored list through SaveFavoriteTiles, then waits two seconds and raises
 * NextClick on the UI thread.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using Android.Graphics;
using Actions = System.Action;

namespace EvneRex.Views
{
    public class TileZoneTilesView : BaseNavigationView
    {
        private ListAdapter _tileListAdapter;
        /// <summary>
        /// Reads and writes the favorite tile list, keyed by the project prefix from AppData.
        /// </summary>
        private ProfilePreferences _profilePreferences;

        [Bind(Resource.Id.tileText)]
        public TextView TileText { get; private set; }

        [Bind(Resource.Id.tileList)]
        public RecyclerView TileList { get; private set; }

        [Bind(Resource.Id.nextButton)]
        public Button NextButton { get; private set; }

        public event EventHandler NextClick;

        public TileZoneTilesView(AutomationActivity activity) : base(activity, Resource.Layout.screen_tilezonetiles) 
        {
            _tileListAdapter = new ListAdapter(Context, Theme, Resource.Layout.listitem_zone);
            // Multiple selection is switched on here, unlike the zone pickers, and
            // SaveFavoriteTiles reads each row's IsSelected rather than a single last selection.
            _tileListAdapter.EnableMultipleSelect = true;
            _tileListAdapter.SelectedItemBackgroundColor = Theme.SelectedListItemBackgroundColor;
            TileList.SetAdapter(_tileListAdapter);
            TileList.SetLayoutManager(new LinearLayoutManager(Context));

            NextButton.Click += OnNextButtonClick;
            _profilePreferences = new ProfilePreferences();
        }

        private void SaveFavoriteTiles()
        {
            // Favorites are stored per project prefix, the same key LoadData reads with, so
            // loading and saving work on the same list.
            var id = AppData.Global.GetProjectPrefix();
            var favoriteTiles = _profilePreferences.GetFavoriteTiles(id);
            // All chosen macros share one MacroTile. If none is stored yet, a new one is appended
            // before the loop so selections have somewhere to go, and it is saved with the list
            // whatever it ends up holding.
            var macroTile = favoriteTiles.FirstOrDefault(x => x.TileType == TileType.UserDefinedMacro) as MacroTile;
            if (macroTile == null)
            {
                macroTile = new MacroTile();
                favoriteTiles.Add(macroTile);
            }
            
            // Only rows currently shown are reconciled: a selected row missing from favorites is
            // added and an unselected row that is present is removed. Favorites of other zones or
            // kinds not listed here are left as they are.
            foreach (var item in _tileListAdapter.Items)
            {
                var itemType = (TileType)item.ItemType;
                if (itemType == TileType.UserDefinedMacro)
                {
                    // The row Id holds the macro id that LoadData turned into a Guid-like value
                    // with Utils.ConvertLongToGuid; it is turned back into a long to match entries
                    // in Macros.
                    var macroId = Utils.ConvertGuidToLong(item.Id);
                    var existingMacro = macroTile.Macros.FirstOrDefault(m => m.Id == macroId);
                    if (existingMacro == null) 
                    {
                        if (item.IsSelected)
                        {
                            // The macro object is looked up again in the row's zone, whose ZoneId
                            // LoadData always sets for macro rows; if no macro with that id exists
                            // there, nothing is added.
                            var macro = Veltelio.ProjectData.Global.Project.Zones[item.ZoneId.Value].ControllerObjects.OfType<MacroControllerObjectAction>().FirstOrDefault(m => m.Id == macroId);
                            if (macro != null)
                            {
                                macroTile.Macros.Add(macro);
                            }
                        }
                    }
                    else
                    {
                        if (!item.IsSelected)
                        {
                            macroTile.Macros.Remove(existingMacro);
                        }
                    }
                    // Macro rows never become separate Tile entries; they only live in the
                    // MacroTile's Macros list.
                    continue;
                }

                // A tile matches on type, zone and Id together. Plain tile kinds leave Id at its
                // default, so they match on type and zone, while custom tiles and cameras also
                // differ by Id.
                var tile = favoriteTiles.FirstOrDefault(t => (int)t.TileType == item.ItemType && t.ZoneId == item.ZoneId && t.Id == item.Id);
                if (tile == null) 
                {
                    if (item.IsSelected)
                    {
                        favoriteTiles.Add(new Tile
                        {
                            TileType = itemType,
                            ZoneId = item.ZoneId,
                            Id = item.Id
                        });
                    }
                }
                else
                {
                    if (!item.IsSelected)
                    {
                        favoriteTiles.Remove(tile);
                    }
                }
            }
            _profilePreferences.SaveFavoriteTiles(favoriteTiles, id);
        }

        private async void OnNextButtonClick(object sender, EventArgs e)
        {
            Activity.OnProgress(Context.GetString(Resource.String.UpdatingYourData));
            SaveFavoriteTiles();
            // SaveFavoriteTiles has already run synchronously before this delay.
            // ConfigureAwait(false) lets the continuation resume on any thread, which is why
            // dismissing progress and raising NextClick are posted back with RunOnUiThread.
            await System.Threading.Tasks.Task.Delay(2000).ConfigureAwait(continueOnCapturedContext: false);
            Activity.RunOnUiThread(() =>
            {
                Activity.DismissProgress();
                NextClick?.Invoke(sender, e);
            });
        }

        protected override void SetTheme()
        {
            base.SetTheme();
            TileText.SetTextColor(Theme.TextColor);
            NextButton.SetBackgroundColor(Theme.MainColor);
        }
        
        public void LoadData(Guid zoneId, bool hasMacros)
        {
            var items = new List<ListItem>();
            // The zone is looked up by id in the project's Zones, and every row built below ends
            // up carrying this zone's Id.
            var zone = Veltelio.ProjectData.Global.Project.Zones[zoneId];
            var allObjects = zone.ControllerObjects;

            if (hasMacros)
            {
                TileText.Text = Context.GetString(Resource.String.MacrosZoneView);

                // Macros are listed by DisplayOrder, with ties broken by FriendlyName; a zone with
                // no macros yields an empty list.
                var macros = allObjects.OfType<MacroControllerObjectAction>().OrderBy(m => m.DisplayOrder).ThenBy(o => o.FriendlyName);
                if (macros.Any())
                {
                    var id = AppData.Global.GetProjectPrefix();
                    // A missing MacroTile is replaced by an empty one only locally, so every macro
                    // starts unselected; nothing is saved here.
                    var existingMacroTile = _profilePreferences.GetFavoriteTiles(id).FirstOrDefault(x => x.TileType == TileType.UserDefinedMacro) as MacroTile;
                    if (existingMacroTile == null)
                    {
                        existingMacroTile = new MacroTile();
                    }
                    foreach (var macro in macros)
                    {
                        // The macro's long id rides in the row's Id through
                        // Utils.ConvertLongToGuid, and SaveFavoriteTiles converts it back.
                        var item = new ListItem
                        {
                            ItemType = (int)TileType.UserDefinedMacro,
                            Title = macro.FriendlyName,
                            ZoneId = zone.Id,
                            Id = Utils.ConvertLongToGuid(macro.Id)
                        };
                        // A row starts selected when the stored MacroTile already holds a macro
                        // with the same long id.
                        item.IsSelected = existingMacroTile.Macros.FirstOrDefault(m => m.Id == macro.Id) != null;
                        items.Add(item);
                    }
                }
            }
            else
            {
                TileText.Text = Context.GetString(Resource.String.TilesZoneView);

                // One row is added for each tile kind the zone supports, in this fixed order,
                // which becomes the list order. Only ItemType is set here; titles, zone and
                // selection are filled in once the list is complete.
                if (allObjects.OfType<HouseModus>().Any())
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.HouseModus
                    });
                }

                if (allObjects.OfType<CarCharger>().Any())
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.CarCharger
                    });
                }

                if (allObjects.OfType<RoomLightModus>().Any())
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Lighting
                    });
                }
                // A lighting-source row appears for any dimmer, or for an on/off switch whose type
                // is LightBulb.
                if (allObjects.Where(o => o is Dimmer || o is OnOffSwitch onOffSwitch && onOffSwitch.OnOffSwitchType == OnOffSwitchType.LightBulb).Any()) 
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.LightingSrc
                    });
                }
                var roomLightModus = allObjects.OfType<RoomLightModus>().FirstOrDefault();
                // Only the first RoomLightModus is checked; a missing modus or a null scene list
                // counts as zero scenes, so no Scenarios row.
                if ((roomLightModus?.CustomLightScenes?.Count() ?? 0) > 0)
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Scenarios
                    });
                }
                if (ZonesHelper.HasTileMacro(zone))
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Macro
                    });
                }
                if (ZonesHelper.HasTileHeatingHouse(zone))
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.HeatingHouse
                    });
                }
                if (allObjects.OfType<Thermostat>().Any())
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Heating
                    });
                }
                if (allObjects.OfType<HeatingPump>().Any())
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.HeatingPump
                    });
                }
                if (allObjects.OfType<Blinds>().Any(b => b.BlindsType == BlindsType.Simple))
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Blinds
                    });
                }
                if (allObjects.OfType<Blinds>().Any(b => b.BlindsType == BlindsType.Motorized))
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.MotorizedBlinds
                    });
                }
                // Visible binary inputs of type OutputStatus make a Control row. The Status row
                // below takes visible inputs of every other type except Watt, so one zone can show
                // both.
                if (allObjects.OfType<BinaryInput>().Any(b => b.BinaryInputType == BinaryInputType.OutputStatus && !b.IsNotShow))
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Control
                    });
                }
                var customTiles = zone.CustomTiles;
                if (customTiles?.Any() == true)
                {
                    // Each custom tile gets its own row, keeping its name and TileId so favorites
                    // can tell them apart.
                    foreach (var customTile in zone.CustomTiles)
                    {
                        items.Add(new ListItem
                        {
                            Title = customTile.Name,
                            ItemType = (int)TileType.CustomTiles,
                            Id = customTile.TileId
                        });
                    }
                }
                if (allObjects.OfType<Tuner>().Any())
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Tuner
                    });
                }
                if (allObjects.OfType<AppleTV>().Any())
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.AppleTV
                    });
                }
                if (ZonesHelper.HasTileCharts(zone)) 
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Charts
                    });
                }
                if (allObjects.OfType<GoogleTimer>().Any())
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.GoogleCalendar
                    });
                }
                if (allObjects.OfType<BinaryInput>().Any(b => b.BinaryInputType != BinaryInputType.OutputStatus && b.BinaryInputType != BinaryInputType.Watt && !b.IsNotShow))
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Status
                    });
                }
                if (ZonesHelper.HasTileEvents(zone))
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Events
                    });
                }
                var cameras = zone.Cameras;
                if (cameras?.Any() == true)
                {
                    // Likewise one row per camera, keyed by the camera's Id.
                    foreach (var camera in zone.Cameras)
                    {
                        items.Add(new ListItem
                        {
                            Title = camera.Name,
                            ItemType = (int)TileType.Camera,
                            Id = camera.Id
                        });
                    }
                }
                if (ZonesHelper.HasTileWeather(zone))
                {
                    items.Add(new ListItem
                    {
                        ItemType = (int)TileType.Weather
                    });
                }

                var id = AppData.Global.GetProjectPrefix();
                var favoriteTiles = _profilePreferences.GetFavoriteTiles(id);
                foreach (var item in items) 
                {
                    var tileType = (TileType)item.ItemType;
                    // Custom tile and camera rows put the kind's title before their own name, so a
                    // camera named Gate becomes "<camera title>: Gate". Every other row's title is
                    // replaced by the kind's title alone.
                    if (tileType == TileType.CustomTiles || tileType == TileType.Camera)
                    {
                        item.Title = ZonesHelper.GetTileItemTitle(tileType) + ": " + item.Title;
                    }
                    else
                    {
                        item.Title = ZonesHelper.GetTileItemTitle(tileType);
                    }
                    item.ZoneId = zone.Id;
                    // A row starts selected when a stored favorite has the same type, zone and Id,
                    // the same key SaveFavoriteTiles matches on.
                    item.IsSelected = favoriteTiles.FirstOrDefault(t => (int)t.TileType == item.ItemType && t.ZoneId == item.ZoneId && t.Id == item.Id) != null;
                }
            }
            
            // Macro rows and tile rows both reach the adapter through this single UI-thread post;
            // a zone with nothing to show yields an empty list.
            Activity.RunOnUiThread(() =>
            {
                _tileListAdapter.UpdateItems(items);
            });
        }
    }
}
