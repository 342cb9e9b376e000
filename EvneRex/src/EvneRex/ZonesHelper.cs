/*
 * Static helpers that turn a zone tree into the flat list the navigation menu binds, order a
 * project's zones, and decide which tiles a zone offers. OrderedZones walks visible children
 * depth-first, so every parent entry is directly followed by its subtree. The HasTile checks read
 * the zone and the global project; HasTileCharts also leaves the zone set as active on the shared
 * metrics instance. CorrelateWithSiteAsync narrows a project list to those with a residency and
 * falls back to the unchanged list on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Veltelio;
using Veltelio.UnityWebService;
using Veltelio.UnityWebService.Client;

namespace EvneRex
{
    public class ZonesHelper
    {
        /// <summary>
        /// Example: root R with visible children A (with children A1 and A2) and B gives R 0, A 0,
        /// A1 1, A2 1, B 0; with depthWithParent, every depth except the root's is one higher. The
        /// root entry is always first, at depth 0, with no parent and hasChildrens false. Only
        /// GetVisibleChildren is followed, so hidden zones and their subtrees are left out.
        /// </summary>
        public static List<ZoneNavigation> OrderedZones(Zone parentZone, bool depthWithParent = false, bool skipNoAccessZones = false)
        {
            List<ZoneNavigation> combinedZones = new List<ZoneNavigation>();
            Action<List<Zone>, int, Zone> recursiveCombination = null;

            recursiveCombination = (zones, level, parent) =>
            {
                foreach (var child in zones)
                {
                    List<Zone> childrens = child.GetVisibleChildren().ToList();
                    combinedZones.Add(new ZoneNavigation(child, level, childrens.Count > 0, parent));

                    if (childrens.Count > 0)
                    {
                        recursiveCombination(childrens, level + 1, child);
                    }
                }
            };

            int depth = depthWithParent ? 1 : 0;
            combinedZones.Add(new ZoneNavigation(parentZone, 0, false, null));
            recursiveCombination(parentZone.GetVisibleChildren().ToList(), depth, parentZone);
            return combinedZones;
        }

        /// <summary>
        /// Returns all of the project's zones sorted ascending by DisplaySortOrder. OrderBy is
        /// stable, so ties keep the dictionary's enumeration order.
        /// </summary>
        public static List<Zone> CombineByOrder(Project project)
        {
            List<Zone> result = new List<Zone>();
            foreach (var zone in project.Zones.OrderBy(Z => Z.Value.DisplaySortOrder))
            {
                result.Add(zone.Value);
            }

            return result;
        }

        /// <summary>
        /// True only when the zone and every visible descendant have no controller objects, custom
        /// tiles or cameras; a null camera collection counts as none. Each call carries its own
        /// emptiness flag: a zone without visible children returns that flag, and otherwise the
        /// flag is ANDed with each child's result. The &amp;= does not short-circuit, so the whole
        /// visible subtree is visited.
        /// </summary>
        private static bool AreAllChildrenEmpty(Zone zone)
        {
            Func<Zone, bool, bool> recursiveCheck = null;

            recursiveCheck = (zoneIn, previousEmpty) =>
            {
                if (zoneIn.GetVisibleChildren().Count() == 0)
                    return previousEmpty;

                var iterationPreviousEmpty = previousEmpty;
                foreach (var child in zoneIn.GetVisibleChildren())
                {
                    iterationPreviousEmpty &= recursiveCheck(child, !child.ControllerObjects.Any() && !child.CustomTiles.Any() && !(child.Cameras?.Any() ?? false));
                }

                return iterationPreviousEmpty;
            };

            return recursiveCheck(zone, !zone.ControllerObjects.Any() && !zone.CustomTiles.Any() && !(zone.Cameras?.Any() ?? false));
        }

        public static bool HasTileMacro(Zone zone)
        {
            return zone.ControllerObjects.OfType<MacroControllerObjectAction>().Any();
        }

        public static bool HasTileCharts(Zone zone)
        {
            // Side effect: the shared metrics instance keeps this zone as its active zone after
            // the call returns.
            ProjectMetrics.Instance().ActiveZone = zone;

            bool hasOutsideTemperatureAndMainMeter = false;
            bool hasRoomTemperatureAndHeatPower = false;
            bool hasEnergyDistribution = false;

            // Exceptions from the metric lookups are logged, and the affected flags stay false.
            try
            {
                hasOutsideTemperatureAndMainMeter = ProjectMetrics.Instance().GetGroupOfMetrics(ChartMetricsGroup.OutsideTemperatureAndMainMeter, zone)?.Any() ?? false;
                hasRoomTemperatureAndHeatPower = ProjectMetrics.Instance().GetGroupOfMetrics(ChartMetricsGroup.RoomTemperatureAndHeatPower, zone)?.Any() ?? false;
                hasEnergyDistribution = ProjectMetrics.Instance().GetGroupOfMetrics(ChartMetricsGroup.EnergyDistribution, zone)?.Any() ?? false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            // A meter reader or a missing parent forces this flag on, so a zone with no parent
            // always returns true.
            if (zone.ControllerObjects.OfType<MeterReader>().FirstOrDefault() != null)
                hasOutsideTemperatureAndMainMeter = true;
            if (zone.Parent == null)
                hasOutsideTemperatureAndMainMeter = true;

            var isParentNullAndHasOutsideTemperatureAndMainMeterFalse = zone.Parent == null && !hasOutsideTemperatureAndMainMeter;
            var isParentNunNullAndHasRoomTemperatureAndHeatPowerFalse = zone.Parent != null && !hasRoomTemperatureAndHeatPower;
            // A child zone returns false only when it lacks room-temperature and heat-power
            // metrics and also lacks either energy-distribution metrics or children. Example: no
            // room metrics, energy distribution present and two children gives true.
            var hasEnergyDistributionAndChildrenZero = zone.Parent != null && (!hasEnergyDistribution || !(zone.Children?.Count() > 0));

            if (isParentNullAndHasOutsideTemperatureAndMainMeterFalse || (isParentNunNullAndHasRoomTemperatureAndHeatPowerFalse && hasEnergyDistributionAndChildrenZero))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies to the project's root zone (compared by reference) and to any zone with
        /// children. For the root, the modus is built from the whole project; for other zones, from
        /// the zone itself. The tile exists when there is a house thermostat mode and at least one
        /// thermostat group, and the repeated condition guarantees houseModus was created before it
        /// is read.
        /// </summary>
        public static bool HasTileHeatingHouse(Zone zone)
        {
            HeatingHouseModus houseModus = null;

            if (zone == Veltelio.ProjectData.Global.Project.Zone || zone.Children.Any())
            {
                if (zone == Veltelio.ProjectData.Global.Project.Zone)
                {
                    houseModus = new HeatingHouseModus(Veltelio.ProjectData.Global.Project);
                }
                else
                {
                    houseModus = new HeatingHouseModus(zone);
                }
            }

            if ((zone == Veltelio.ProjectData.Global.Project.Zone || zone.Children.Any())
                && houseModus.HouseThermostatModus != null && houseModus.ThermostatGroups.Count() != 0)
                return true;

            return false;
        }

        /// <summary>
        /// Only the project's root zone, compared by Id, can have a weather tile, and only when at
        /// least one of the three weather URLs is non-blank.
        /// </summary>
        public static bool HasTileWeather(Zone zone)
        {
            if (Veltelio.ProjectData.Global.Project.Zone.Id != zone.Id)
                return false;

            var hasYr = !string.IsNullOrWhiteSpace(Veltelio.ProjectData.Global.Project.YrWeatherUrl);
            var hasWeatherUrl1 = !string.IsNullOrWhiteSpace(Veltelio.ProjectData.Global.Project.WeatherUrl1);
            var hasWeatherUrl2 = !string.IsNullOrWhiteSpace(Veltelio.ProjectData.Global.Project.WeatherUrl2);
            return (hasYr || hasWeatherUrl1 || hasWeatherUrl2);
        }

        public static bool HasTileEvents(Zone zone)
        {
            if (Veltelio.ProjectData.Global.Project.Zone.Id == zone.Id)
                return true;
            return false;
        }

        /// <summary>
        /// Tile types without a case leave resourceId at 0 and return an empty string instead of a
        /// resource lookup.
        /// </summary>
        public static string GetTileItemTitle(TileType tileType)
        {
            int resourceId = 0;
            switch (tileType)
            {
                case TileType.HouseModus:
                    resourceId = Resource.String.tile_house_modus;
                    break;
                case TileType.Lighting:
                    resourceId = Resource.String.tile_lighting;
                    break;
                case TileType.LightingSrc:
                    resourceId = Resource.String.tile_light_src;
                    break;
                case TileType.Scenarios:
                    resourceId = Resource.String.tile_scenarios;
                    break;
                case TileType.Macro:
                    resourceId = Resource.String.tile_macro;
                    break;
                case TileType.HeatingHouse:
                    resourceId = Resource.String.tile_heating_separation;
                    break;
                case TileType.Heating:
                    resourceId = Resource.String.tile_heating;
                    break;
                case TileType.HeatingPump:
                    resourceId = Resource.String.tile_heating_pump;
                    break;
                case TileType.Blinds:
                    resourceId = Resource.String.tile_blinds;
                    break;
                case TileType.Control:
                    resourceId = Resource.String.tile_control;
                    break;
                case TileType.CustomTiles:
                    resourceId = Resource.String.tile_level;
                    break;
                case TileType.Tuner:
                    resourceId = Resource.String.tile_tuner;
                    break;
                case TileType.AppleTV:
                    resourceId = Resource.String.tile_apple_tv;
                    break;
                case TileType.Charts:
                    resourceId = Resource.String.tile_charts;
                    break;
                case TileType.GoogleCalendar:
                    resourceId = Resource.String.tile_google_calendar;
                    break;
                case TileType.Status:
                    resourceId = Resource.String.tile_status;
                    break;
                case TileType.Camera:
                    resourceId = Resource.String.tile_camera;
                    break;
                case TileType.Weather:
                    resourceId = Resource.String.tile_weather;
                    break;
                case TileType.Events:
                    resourceId = Resource.String.tile_events;
                    break;
                case TileType.CarCharger:
                    resourceId = Resource.String.tile_ev_charger;
                    break;
                case TileType.MotorizedBlinds:
                    resourceId = Resource.String.tile_motorized_blinds;
                    break;
            }

            return resourceId > 0 ? Application.Context.GetString(resourceId) : string.Empty;
        }

        /// <summary>
        /// Keeps only projects whose root zone Id is a residency key and copies the residency's
        /// second item into SiteName. Zone mode is on only when residencies were returned; if none
        /// come back, merging stays null and every project is returned. Any exception is logged and
        /// also yields the original list. Example: three projects, with residencies keyed to two of
        /// their root zones, yields those two, each with a site name.
        /// </summary>
        internal static async Task<IEnumerable<Project>> CorrelateWithSiteAsync(IEnumerable<Project> projects, Token token)
        {
            List<Project> merging = null;
            var isZoneMode = false;

            try
            {
                var residencies = await token.GetResidenciesAsync().ConfigureAwait(false);
                var merged = projects.Where(p => residencies.Any(k => k.Key == p.Zone.Id)).ToList();

                if (residencies != null && residencies.Any())
                {
                    isZoneMode = true;
                    for (int i = 0; i < merged.Count; i++)
                    {
                        merged[i].SiteName = residencies[merged[i].Zone.Id].Item2;
                    }

                    merging = merged;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            // The mode is written to a new ProfilePreferences instance on every call, including
            // after a failure.
            var profilePreferences = new ProfilePreferences();
            profilePreferences.IsZoneMode = isZoneMode;

            return merging ?? projects;
        }

        /// <summary>
        /// Null input gives null output; Parent is rendered through its own ToString.
        /// </summary>
        internal static string ZoneToString(Zone s)
        {
            if (s == null)
                return null;
            return $"[Id = {s.Id}, Name = {s.Name}, Type = {s.Type}, SubType = {s.SubType}, Parent = {s.Parent}, HasControlPermission = {s.HasControlPermission}]";
        }
    }
}
