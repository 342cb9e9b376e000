/*
 * Gathers the heating of a zone tree. The house or area modus comes only from the starting zone.
 * AddGroups then walks that zone and every descendant depth-first, adding one group for each zone
 * that holds a Thermostat or a SavingFunction. The groups are then sorted by Position, and the
 * names of the house modes that have an action are listed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Veltelio
{
    /// <summary>
    /// The heating of a house or area: its heating modus and one HeatingHouseGroup for each zone
    /// below it that has a thermostat or a saving function.
    /// </summary>
    public class HeatingHouseModus
    {
        public HeatingHouseModus(Project project) : this(project.Zone)
        {
        }

        public HeatingHouseModus(Zone zone)
        {
            HouseThermostatModus = zone.ControllerObjects.OfType<HouseThermostatModus>().FirstOrDefault();
            AddGroups(zone);
            // OrderBy is stable, so groups with the same Position keep their depth-first order.
            ThermostatGroups = ThermostatGroups.OrderBy(g => g.Position).ToList();
            // Actions is null without a house modus. Otherwise the names follow the order Comfort,
            // Saving, FrostProtection and skip any null action, so only Saving and FrostProtection
            // set gives "Saving" and "FrostProtection".
            Actions = HouseThermostatModus == null ? null : new[]
            {
                (HouseThermostatModus.ComfortAction, HouseThermostatModusType.Comfort),
                (HouseThermostatModus.SavingAction, HouseThermostatModusType.Saving),
                (HouseThermostatModus.FrostProtectionAction, HouseThermostatModusType.FrostProtection)
            }.Where(a => a.Item1 != null).Select(a => a.Item2.ToString()).ToList();
        }

        public HouseThermostatModus HouseThermostatModus { get; protected set; }
        public List<HeatingHouseGroup> ThermostatGroups { get; protected set; } = new List<HeatingHouseGroup>();
        public List<string> Actions { get; protected set; }

        void AddGroups(Zone zone)
        {
            var objects = zone.ControllerObjects.ToList();
            // Where a zone has several objects of one type, the last one is taken; ZoneWarning and
            // HeatRelay take the first.
            var thermostat = objects.OfType<Thermostat>().LastOrDefault();
            var savingFunction = objects.OfType<SavingFunction>().LastOrDefault();
            if (thermostat != null || savingFunction != null)
            {
                var zoneWarnings = objects.OfType<ZoneWarning>().ToList();
                // ThermostatModus prefers the last one that is not a saving function and falls
                // back to the last of any kind. A null DisplaySortOrder becomes Position 0.
                var group = new HeatingHouseGroup
                {
                    ZoneId = zone.Id,
                    Name = zone.Name,
                    Position = (int?)zone.DisplaySortOrder ?? 0,
                    Thermostat = thermostat,
                    ThermostatModus = objects.OfType<ThermostatModus>().LastOrDefault(m => !m.IsSavingFunction) ?? objects.OfType<ThermostatModus>().LastOrDefault(),
                    ThermostatScheduler = objects.OfType<ThermostatScheduler>().LastOrDefault(),
                    ThermostatModusSettings = objects.OfType<ThermostatModusSettings>().LastOrDefault(),
                    MinMaxSensor = objects.OfType<MinMaxSensor>().LastOrDefault(),
                    ZoneWarning = zoneWarnings.FirstOrDefault(),
                    ZoneWarnings = zoneWarnings,
                    SavingFunction = savingFunction,
                    HeatRelay = objects.OfType<HeatRelay>().FirstOrDefault()
                };
                // Null when the group has no ThermostatModus.
                group.Actions = group.ThermostatModus?.GetActionsList();
                ThermostatGroups.Add(group);
            }
            // A null Children list counts as no children.
            foreach (var child in zone.Children ?? Enumerable.Empty<Zone>())
                AddGroups(child);
        }
    }
}
