/*
 * Wraps a ProjectsClient that is created on first use from the base class's URL and http client
 * and then reused. One method forwards event-parameter lookups. The other loads a project in three
 * sequential requests (details, functions, then devices), copies each result into the supplied
 * Project, and stores each response's JSON on it. A missing zone or function list raises
 * NoAccessToProjectException.
 */
using System.Threading;
using System.Threading.Tasks;

using Veltelio.UnityWebService.Client;
using System;
using Newtonsoft.Json;

namespace Veltelio
{
    /// <summary>
    /// An application client for interacting with the Unity Projects API.
    /// </summary>
    public class AppProjectsClient : AppBaseClient
    {
        private ProjectsClient _client;

        private IWebClientCallback _webClient;

        /// <summary>
        /// Gets the unity projects API client.
        /// </summary>
        private ProjectsClient Client { 
            get {
                // The first access builds the ProjectsClient, and every later access on this
                // instance returns that same object.
                if (_client == null) {
                    _client = new ProjectsClient(_apiBaseUrl, _httpClient);
                }
                return _client;
            } 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppProjectsClient"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="apiBaseUrl">The API base URL.</param>
        /// <param name="webClient">The web client.</param>
        public AppProjectsClient(IVeltelioHttpClient httpClient, string apiBaseUrl, IWebClientCallback webClient) : 
            base (httpClient, apiBaseUrl)
        {
            _webClient = webClient;
        }

        /// <summary>
        /// Gets the current project parameters.
        /// </summary>
        public async Task<GetProjectEventParametersResponse> GetProjectEventParametersAsync(Guid projectId, Guid zoneId, CancellationToken cancellationToken)
        {
            return await Client.GetProjectEventParametersAsync(projectId, zoneId, true, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the project details, functions, and device if applicable.
        /// </summary>
        public async Task<GetProjectDetailsResponse> GetProjectDetailsAsync(Token token, Project project)
        {
            // The include list asks for address, zones, custom tiles, all controllers and
            // preferences in this one response, so the steps below read these from projectResponse
            // without further requests.
            var projectResponse = await Client.GetProjectDetailsAsync(project.Id, include: "address,zones,CustomTiles,controllers-all,preferences");

            // A null zone list counts as no access, and it is checked before any field of project
            // is assigned.
            if (projectResponse.Zones == null)
            {
                throw new NoAccessToProjectException("Sorry, you don't have access to control this project");
            }

            // The favorite zone is appended before InitializeZones and ToJson run, so both the
            // project's zones and ZonesSerialization include it.
            var favoriteZone = WebClient.AddReservedZones("favorite", projectResponse.ZoneId);
            favoriteZone.DisplayImage = "favorite.png";
            projectResponse.Zones.Add(favoriteZone);

            project.YrWeatherUrl = projectResponse.YrWeatherUrl;
            project.ProjectControllers = projectResponse.Controllers;
            Project.InitializeZones(project, projectResponse.Zones);
            project.ZonesSerialization = projectResponse.ToJson();
            project.RebuildAdvice = projectResponse.RebuildAdvice;
            project.Preferences = projectResponse.Preferences;
            project.Position = projectResponse.Position;
            project.Address = projectResponse.Address;

            // get functions
            var functionsResponse = await Client.GetProjectFunctionsAsync(project.Id);

            // By this point the zone, address and preference fields have already been written to
            // project, so this exception leaves it partly updated.
            if (functionsResponse.Functions == null)
            {
                throw new NoAccessToProjectException("Sorry, you don't have access to control this project");
            }

            Project.InitializeFunctions(project, functionsResponse.Functions);
            project.FunctionsSerialization = functionsResponse.ToJson();

            // get devices
            var devicesResponse = await Client.GetDevicesAsync(project.Id, "camerastreams");
            // Devices are requested with the camerastreams include, and the caller's token is
            // handed on to device initialization.
            Project.InitializeDevices(project, devicesResponse.Devices, token);
            project.DevicesSerialization = devicesResponse.ToJson();

            // get tiles
            Project.InitializeTiles(project, projectResponse.CustomTiles);

            // The returned response still carries the appended favorite zone.
            return projectResponse;
        }
    }
}
