using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// The members the main screen uses for the users of a project or residence and for the
    /// project's preferences.
    /// </summary>
    public partial class WebClient
    {
        public Task<List<ProjectUserAccessItem>> GetProjectUsersAsync(Token token, Guid projectId) =>
            CallAsync(token, nameof(GetProjectUsersAsync), () => ProjectsClient.GetUsersAsync(projectId, _cancellation.Token));

        public Task<ICollection<GetZoneResidentItem>> GetZoneResidentsAsync(Token token, Guid zoneId) =>
            CallAsync(token, nameof(GetZoneResidentsAsync), () => ZonesClient.GetResidentsAsync(zoneId, _cancellation.Token));

        public Task UpdateProjectPreferencesAsync(Token token, Guid projectId, bool loggingEnabled, bool adaptiveHeatingEnabled) =>
            CallAsync(token, nameof(UpdateProjectPreferencesAsync), () => ProjectsClient.UpdateProjectPreferencesAsync(projectId,
                new ProjectPreferences { LoggingEnabled = loggingEnabled, AdaptiveHeatingEnabled = adaptiveHeatingEnabled }, _cancellation.Token));
    }
}
