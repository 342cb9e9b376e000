/*
 * Represents one project zone, copied field by field from a web-service ProjectZone record, and
 * links zones into a tree through ParentId, Parent and Children; the constructor sets neither
 * Parent nor Children, which start null and empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// A zone of a project (house, floor, room, ...) in the project's zone tree, with the controller
    /// objects, cameras and custom tiles that belong to it.
    /// </summary>
    public partial class Zone
    {
        public Zone(ProjectZone zone)
        {
            Id = zone.ZoneId;
            ParentId = zone.ParentZoneId;
            Name = zone.Name;
            // Converts by numeric value through int, so a member of the record's type maps to the
            // ZoneType member with the same number.
            Type = (ZoneType)(int)zone.Type;
            // A null SubType maps to the ZoneSubType value 0.
            SubType = (ZoneSubType)(int)(zone.SubType ?? 0);
            DisplayImage = zone.DisplayImage;
            DisplaySortOrder = zone.DisplaySortOrder;
            IsVisible = zone.IsVisible;
            HasControlPermission = zone.HasControlPermission;
            Information = zone.Information;
        }

        public Guid Id { get; set; }

        public Guid? ParentId { get; set; }

        public string Name { get; set; }

        public ZoneType Type { get; set; }

        public ZoneSubType SubType { get; set; }

        public string DisplayImage { get; set; }

        public int? DisplaySortOrder { get; set; }

        public bool IsVisible { get; set; }

        public bool HasControlPermission { get; set; }

        public string Information { get; set; }

        public Zone Parent { get; set; }

        public List<Zone> Children { get; } = new List<Zone>();

        /// <summary>
        /// Lazy: reflects Children and IsVisible at the time the result is enumerated.
        /// </summary>
        public IEnumerable<Zone> GetVisibleChildren() => Children.Where(c => c.IsVisible);

        public override string ToString() => Name;
    }
}
