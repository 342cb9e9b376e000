using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// A project (a home) of the signed-in user: its controller, its zone tree and the controller
    /// objects and custom tiles in the zones, built from the web service's answers, which are kept
    /// as serializations so that the project can be rebuilt without the web service.
    /// </summary>
    public partial class Project
    {
        /// <summary>
        /// A zone as the project endpoint returns it.
        /// </summary>
        public class ApiZone
        {
            public Guid ZoneId { get; set; }
            public Guid? ParentZoneId { get; set; }
            public string Name { get; set; }
            public string DisplayImage { get; set; }
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>The name of the site (the residence) the project is shown under.</summary>
        public string SiteName { get; set; }

        /// <summary>The project's primary controller (the first one listed).</summary>
        public UserProjectController Controller { get; set; }

        public List<ProjectController> ProjectControllers { get; set; }

        public List<ProjectGui> Guis { get; set; }

        /// <summary>The project's own zone, the root of the zone tree shown.</summary>
        public Zone Zone { get; set; }

        public Guid? ZoneId { get; set; }

        public Dictionary<Guid, Zone> Zones { get; set; } = new Dictionary<Guid, Zone>();

        /// <summary>UTC time of the project's last modification.</summary>
        public DateTime ProjectModifiedTimestamp { get; set; }

        public string YrWeatherUrl { get; set; }

        /// <summary>Addresses of other weather services, when the project names them; the weather tile shows with any of the three.</summary>
        public string WeatherUrl1 { get; set; }

        public string WeatherUrl2 { get; set; }

        public ProjectPosition Position { get; set; }

        public ProjectPreferences Preferences { get; set; }

        public ProjectAddressDto Address { get; set; }

        public ProjectRebuildAdvice? RebuildAdvice { get; set; }

        public List<UserProjectPermission> Permissions { get; set; }

        /// <summary>The project as the project list returned it (UserProjectsProject JSON).</summary>
        public string Serialization { get; set; }

        /// <summary>The project details with the zones, tiles and controllers (GetProjectDetailsResponse JSON).</summary>
        public string ZonesSerialization { get; set; }

        public string FunctionsSerialization { get; set; }

        public string DevicesSerialization { get; set; }

        public string CustomTilesSerialization { get; set; }

        public override string ToString() => Name + " (" + Id + ")";

        public static Project CreateFromApiProject(UserProjectsProject apiProject)
        {
            return new Project
            {
                Id = apiProject.ProjectId,
                Name = apiProject.Name,
                ZoneId = apiProject.ZoneId,
                ProjectModifiedTimestamp = apiProject.LastModifiedTimeUtc,
                Guis = apiProject.Guis,
                Controller = apiProject.Controllers?.FirstOrDefault(),
                Permissions = apiProject.Permissions,
                Serialization = apiProject.ToJson(),
                // The project's own zone as the list knows it, until the details give the tree.
                Zone = apiProject.ZoneId.HasValue
                    ? new Zone(new ProjectZone { ZoneId = apiProject.ZoneId.Value, Name = apiProject.Name, Type = UnityWebService.Client.ZoneType.Root })
                    : null
            };
        }

        public static IEnumerable<Project> MakeOldProjects(IEnumerable<UserProjectsProject> apiProjects)
        {
            return (apiProjects ?? Enumerable.Empty<UserProjectsProject>()).Select(CreateFromApiProject).ToList();
        }

        /// <summary>
        /// Builds the zone tree: every zone under its parent; the project's zone (or the zone with no
        /// parent) is the root.
        /// </summary>
        public static void InitializeZones(Project project, List<ProjectZone> zones)
        {
            project.Zones = (zones ?? new List<ProjectZone>()).ToDictionary(z => z.ZoneId, z => new Zone(z));
            foreach (var zone in project.Zones.Values)
            {
                if (zone.ParentId.HasValue && project.Zones.TryGetValue(zone.ParentId.Value, out var parent) && parent != zone)
                {
                    zone.Parent = parent;
                    parent.Children.Add(zone);
                }
            }
            foreach (var zone in project.Zones.Values)
                zone.Children.Sort((a, b) => Nullable.Compare(a.DisplaySortOrder, b.DisplaySortOrder));

            project.Zone = project.ZoneId.HasValue && project.Zones.TryGetValue(project.ZoneId.Value, out var own)
                ? own
                : project.Zones.Values.FirstOrDefault(z => z.Parent == null);
        }

        public static void InitializeControllers(Project project, List<ProjectController> controllers)
        {
            project.ProjectControllers = controllers;
            if (controllers?.Any() == true)
                project.Controller = controllers.First();
        }

        /// <summary>
        /// The forecast for the project's place (its position, else the given "lat,lng"), asked
        /// from the project's weather address; null when there is none or it cannot be had.
        /// </summary>
        public async Task<List<WeatherForecast>> GetWeatherForecastAsync(string defaultLatLng, int count, string userAgent)
        {
            if (string.IsNullOrWhiteSpace(YrWeatherUrl))
                return null;
            var latLng = Position != null
                ? Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + Position.Longitude.ToString(CultureInfo.InvariantCulture)
                : defaultLatLng;
            var parts = latLng.Split(',');
            var url = YrWeatherUrl + (YrWeatherUrl.Contains("?") ? "&" : "?") + "lat=" + parts[0].Trim() + "&lon=" + parts.ElementAtOrDefault(1)?.Trim();
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
                    var json = await httpClient.GetStringAsync(url).ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<List<WeatherForecast>>(json)?.Take(count).ToList();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
