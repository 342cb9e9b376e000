/*
 * Turns the project's function, device and tile records into controller objects, actions, cameras
 * and custom tiles, and hangs each one on its zone. InitializeFunctions works in two passes: it
 * first creates every action and object by short id, then Link fills each object's properties by
 * reflection from those dictionaries. All zone lookups go through project.Zones, so
 * InitializeZones must run first. Each Initialize method clears or replaces what an earlier call
 * put in the zones, so a repeated call does not stack old entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// The controller objects, actions and custom tiles of a project, made from its functions,
    /// devices and tiles: each function names the class of its object (or "ControllerAction" /
    /// "SetControllerAction" for an action), its short id and its zone.
    /// </summary>
    public partial class Project
    {
        /// <summary>The controller objects by their short id.</summary>
        public Dictionary<int, ControllerObject> ControllerObjects { get; set; } = new Dictionary<int, ControllerObject>();

        /// <summary>The controller's actions (macros, set-memory actions) by their short id.</summary>
        public Dictionary<int, ControllerAction> ControllerActions { get; set; } = new Dictionary<int, ControllerAction>();

        public List<DeviceEntry> Devices { get; set; } = new List<DeviceEntry>();

        public static void InitializeFunctions(Project project, List<ProjectFunction> functions)
        {
            // New dictionaries and emptied zone lists make a second call start from nothing rather
            // than adding to the first call's objects.
            project.ControllerObjects = new Dictionary<int, ControllerObject>();
            project.ControllerActions = new Dictionary<int, ControllerAction>();
            foreach (var zone in project.Zones.Values)
                zone.ControllerObjects.Clear();

            foreach (var function in functions ?? new List<ProjectFunction>())
            {
                // Actions are matched by type name before the reflection lookup below, and a later
                // action with the same short id replaces the earlier one.
                if (function.Type == nameof(SetControllerAction))
                {
                    // The first two ShortIds become the constructor's second and third arguments,
                    // 0 when missing; for example ShortIds [12] gives 12 and 0.
                    project.ControllerActions[function.ShortId] = new SetControllerAction(function.ShortId,
                        function.ShortIds?.ElementAtOrDefault(0) ?? 0, function.ShortIds?.ElementAtOrDefault(1) ?? 0, function.Name);
                    continue;
                }
                if (function.Type == nameof(ControllerAction))
                {
                    project.ControllerActions[function.ShortId] = new ControllerAction(function.ShortId, function.Name) { FriendlyName = function.FriendlyName };
                    continue;
                }

                // The name is resolved only in ControllerObject's own assembly and namespace, so
                // "Dimmer" becomes Veltelio.Dimmer; unknown names and types that are not
                // ControllerObjects are skipped without error.
                var type = typeof(ControllerObject).Assembly.GetType(typeof(ControllerObject).Namespace + "." + function.Type);
                if (type == null || !typeof(ControllerObject).IsAssignableFrom(type))
                    continue;
                // The type needs a public constructor taking the id, name and friendly name, as
                // the shown classes have; the friendly name falls back to the name.
                var controllerObject = (ControllerObject)Activator.CreateInstance(type, (long)function.ShortId, function.Name, function.FriendlyName ?? function.Name);
                project.ControllerObjects[function.ShortId] = controllerObject;
                // An object with no zone, or a zone not in Zones, is kept only in
                // ControllerObjects.
                if (function.ZoneId.HasValue && project.Zones.TryGetValue(function.ZoneId.Value, out var zone))
                    zone.ControllerObjects.Add(controllerObject);
            }

            // Linking waits until every object and action exists, so a link may name a function
            // that appears later in the list.
            foreach (var function in functions ?? new List<ProjectFunction>())
                if (project.ControllerObjects.TryGetValue(function.ShortId, out var controllerObject))
                    Link(project, controllerObject, function);
        }

        /// <summary>
        /// Sets the object's parts (actions, objects, lists of them) from the function's links and
        /// its other properties from its settings.
        /// </summary>
        private static void Link(Project project, ControllerObject controllerObject, ProjectFunction function)
        {
            foreach (var link in function.Links ?? new Dictionary<string, List<int>>())
            {
                var property = controllerObject.GetType().GetProperty(link.Key);
                if (property == null)
                    continue;
                // Each linked id is looked up among the actions first, then among the objects; an
                // id found in neither is dropped.
                var parts = link.Value.Select(id => project.ControllerActions.TryGetValue(id, out var action) ? action
                    : project.ControllerObjects.TryGetValue(id, out var part) ? (object)part : null).Where(p => p != null).ToList();
                var listType = property.PropertyType.IsGenericType ? property.PropertyType.GetGenericArguments()[0] : null;
                // A list property gets a new list holding every part of its element type, which
                // replaces any earlier list. Any other property gets the first part that fits its
                // type. For example, OnAction linked to [5, 7], where 5 is a Dimmer and 7 an
                // action, gets action 7, and it stays unchanged when nothing fits.
                if (listType != null && typeof(System.Collections.IList).IsAssignableFrom(property.PropertyType))
                {
                    var list = (System.Collections.IList)Activator.CreateInstance(property.PropertyType);
                    foreach (var part in parts.Where(listType.IsInstanceOfType))
                        list.Add(part);
                    property.SetValue(controllerObject, list);
                }
                else if (parts.FirstOrDefault(property.PropertyType.IsInstanceOfType) is object part)
                    property.SetValue(controllerObject, part);
            }
            foreach (var setting in function.Settings ?? new Dictionary<string, Newtonsoft.Json.Linq.JToken>())
            {
                var property = controllerObject.GetType().GetProperty(setting.Key);
                // Json.NET converts each setting to the property's type; unknown or read-only keys
                // are skipped, and a value that cannot be converted throws.
                if (property?.CanWrite == true)
                    property.SetValue(controllerObject, setting.Value.ToObject(property.PropertyType));
            }
        }

        /// <summary>Keeps the devices; those with camera streams become the cameras of their zones.</summary>
        public static void InitializeDevices(Project project, List<DeviceEntry> devices, Token token)
        {
            project.Devices = devices ?? new List<DeviceEntry>();
            // Each zone's camera list is rebuilt from the devices in that zone that have at least
            // one stream, with empty video and image addresses left out.
            foreach (var zone in project.Zones.Values)
                zone.Cameras = project.Devices.Where(d => d.ZoneId == zone.Id && d.CameraStreams?.Any() == true).Select(d => new Camera
                {
                    Id = d.DeviceId,
                    Name = d.Name,
                    VideoStreams = d.CameraStreams.Select(c => c.Url).Where(u => !string.IsNullOrEmpty(u)).ToList(),
                    ImageStreams = d.CameraStreams.Select(c => c.ImageUrl).Where(u => !string.IsNullOrEmpty(u)).ToList()
                }).ToList();
        }

        public static void InitializeTiles(Project project, List<CustomTileDto> tiles)
        {
            foreach (var zone in project.Zones.Values)
                zone.CustomTiles.Clear();
            foreach (var tile in tiles ?? new List<CustomTileDto>())
            {
                // A tile with no zone, or a zone not in Zones, is not shown, but it is still kept
                // in the serialization below.
                if (!tile.ZoneId.HasValue || !project.Zones.TryGetValue(tile.ZoneId.Value, out var zone))
                    continue;
                // An element type string that does not parse falls back to StaticText.
                zone.CustomTiles.Add(new CustomTile
                {
                    TileId = tile.TileId,
                    Name = tile.Name,
                    Image = tile.Image,
                    Elements = (tile.Elements ?? new List<TileElementDto>()).Select(e => new TileElementSetup
                    {
                        Type = Enum.TryParse<TileElementSetup.ElementType>(e.Type, out var elementType) ? elementType : TileElementSetup.ElementType.StaticText,
                        Name = e.Name,
                        Option = e.Option,
                        Image = e.Image,
                        GridPos = e.GridPos,
                        HAlignment = e.HAlignment,
                        VAlignment = e.VAlignment,
                        ShortIds = e.ShortIds
                    }).ToList()
                });
            }
            // The tiles are stored exactly as received, including those skipped above.
            project.CustomTilesSerialization = Newtonsoft.Json.JsonConvert.SerializeObject(tiles);
        }
    }

    public partial class Zone
    {
        /// <summary>The controller objects of the zone's functions.</summary>
        public List<ControllerObject> ControllerObjects { get; } = new List<ControllerObject>();

        public List<CustomTile> CustomTiles { get; } = new List<CustomTile>();

        public List<Camera> Cameras { get; set; } = new List<Camera>();
    }
}
