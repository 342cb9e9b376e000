using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    /// <summary>
    /// An application client for interacting with the Unity User API.
    /// </summary>
    public class AppUsersClient : AppBaseClient
    {
        private UsersClient _client;

        private IWebClientCallback _webClient;

        /// <summary>
        /// Gets the unity user API client.
        /// </summary>
        private UsersClient Client { 
            get {
                if (_client == null) {
                    _client = new UsersClient(_apiBaseUrl, _httpClient);
                }
                return _client;
            } 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppUsersClient"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="apiBaseUrl">The API base URL.</param>
        /// <param name="webClient">The web client.</param>
        public AppUsersClient(IVeltelioHttpClient httpClient, string apiBaseUrl, IWebClientCallback webClient) : 
            base (httpClient, apiBaseUrl)
        {
            _webClient = webClient;
        }

        /// <summary>
        /// Returns an empty dictionary when no user comes back. Nested values may be null, because
        /// of the null-conditional calls.
        /// </summary>
        public async Task<Dictionary<string, string>> GetUserDetailsAsync()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            // Not cancellable and not using ConfigureAwait(false), unlike the other calls.
            var user = await Client.GetUserDetailsAsync(Self, "address", CancellationToken.None);
            if (user != null)
            {
                // Add throws on a duplicate key; the keys are fixed and different, so each is
                // added once.
                dict.Add("UserIdKey", user.UserId.ToString());
                dict.Add("NameKey", user.Name?.ToString());
                dict.Add("UserNameKey", user.Username?.ToString());
                dict.Add("EmailAddressKey", user.EmailAddress?.ToString());
                dict.Add("LanguageCodeKey", user.LanguageCode?.ToString());
                dict.Add("PhoneNumberKey", user.PhoneNumber?.ToString());
                dict.Add("AddressLine1Key", user.BillingAddress?.AddressLine1?.ToString());
                dict.Add("AddressLine2Key", user.BillingAddress?.AddressLine2?.ToString());
                dict.Add("PostalCodeKey", user.BillingAddress?.PostalCode?.ToString());
                dict.Add("PostalAreaKey", user.BillingAddress?.PostalArea?.ToString());
                dict.Add("CountryKey", user.BillingAddress?.Country?.ToString());
            }

            return dict;
        }

        public async Task<IEnumerable<Project>> GetProjectsAsync(string siteId, bool installerProjectsOnly = false)
        {
            // The projects include guis and controllers; a null Projects list is passed on to
            // MakeOldProjects.
            var response = await Client.GetUserProjectsAsync(this.Self, "guis,controllers", installerProjectsOnly, siteId);
            return Project.MakeOldProjects(response.Projects);
        }

        /// <summary>
        /// Gets the user details.
        /// </summary>
        /// <param name="include">The include filter.</param>
        /// <param name="userId">The user id filter.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get user details response</returns>
        public async Task<GetUserDetailsResponse> GetUserDetailsAsync(
            string include,
            CancellationToken cancellationToken,
            string userId = null)
        {
            // Without a userId the current user is asked for.
            return await Client.GetUserDetailsAsync(userId ?? Self, include, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the user site information.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get user site info response</returns>
        public async Task<GetUserSiteInfoResponse> GetUserSiteInfoAsync(CancellationToken cancellationToken)
        {
            // The current user is passed as both arguments.
            return await Client.GetUserSiteInfoAsync(Self, Self, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the relative notification rule.
        /// </summary>
        /// <param name="residentId">The resident user identifier.</param>
        /// <param name="relativeUserId">The relative user identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get relative rule response</returns>
        public async Task<GetRelativeNotificationRuleResponse> GetResidentRelativeNotificationRuleAsync(
            System.Guid residentId,
            string relativeUserId,
            CancellationToken cancellationToken)
        {
            // The argument order on the underlying client is relative first, then resident, which
            // is the reverse of this method's parameters.
            return await Client.GetResidentRelativeNotificationRuleAsync(relativeUserId, residentId, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the relatives availabilities.
        /// </summary>
        /// <param name="relatives">Relative users.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get relatives availabilities response</returns>
        public async Task<List<GetUserAvailabilityResponse>> GetRelativesAvailabilityAsync(
            ICollection<ResidentRelativeEntry> relatives,
            CancellationToken cancellationToken)
        {
            List<GetUserAvailabilityResponse> availabilities = new List<GetUserAvailabilityResponse>();

            // One request per relative, done one after another; total time grows with the number
            // of relatives, and an exception stops the loop.
            foreach (var relative in relatives)
            {
                var response = await Client.GetUserAvailabilityAsync(relative.UserId.ToString(), cancellationToken).ConfigureAwait(false);
                // Null responses are dropped, so the result can be shorter than the list and its
                // indexes may not line up with it.
                if(response != null)
                    availabilities.Add(response);
            }

            return availabilities;
        }

        /// <summary>
        /// Sets the resident notification rule.
        /// </summary>
        /// <param name="relativeUserId">The relative user identifier.</param>
        /// <param name="residentId">The resident identifier.</param>
        /// <param name="relativeRule">The relative rule.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The set notification rule response</returns>
        public async Task SetResidentRelativeNotificationRuleAsync(
            string relativeUserId,
            System.Guid residentId,
            RelativeRule relativeRule,
            CancellationToken cancellationToken)
        {
            await Client.SetResidentRelativeNotificationRuleAsync(relativeUserId, residentId, relativeRule, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the user availability.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task with availability response</returns>
        public async Task<GetUserAvailabilityResponse> GetUserAvailabilityAsync(CancellationToken cancellationToken)
        {
            return await Client.GetUserAvailabilityAsync(Self, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the user availability.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        /// <param name="awayUntilUtc">The away until UTC in UTC format.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task with the settings for the API request</returns>
        public async Task<AvailabilitySettings> SetUserAvailabilityAsync(bool isEnabled, DateTime? awayUntilUtc, CancellationToken cancellationToken)
        {
            // FromUtc is local midnight converted to UTC; for example, at UTC+2 it becomes 22:00
            // UTC the day before.
            var availability = new AvailabilitySettings()
            {
                Availability = isEnabled ? Availability.Available : Availability.Unavailable,
                FromUtc = DateTime.Today.ToUniversalTime(),
                ToUtc = awayUntilUtc
            };

            await Client.SetUserAvailabilityAsync(Self, availability, cancellationToken).ConfigureAwait(false);

            // Returns the settings that were sent, not data read back from the server.
            return availability;
        }

        /// <summary>
        /// Gets the resident relatives.
        /// </summary>
        /// <param name="residentUserId">The resident user identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task with the relative residents</returns>
        public async Task<ICollection<ResidentRelativeEntry>> GetRelativeResidentRelativesAsync(System.Guid residentUserId, CancellationToken cancellationToken)
        {
            // The include adds each relative's availability and notification rule.
            return await Client.GetResidentRelativesAsync(Self, residentUserId, "availability,notificationrule", cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the resident call options.
        /// </summary>
        /// <param name="residentUserId">The resident user identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task with the call options</returns>
        public async Task<ICollection<CallOption>> GetResidentCallOptionsAsync(System.Guid residentUserId, CancellationToken cancellationToken)
        {
            return await Client.GetResidentCallOptionsAsync(Self, residentUserId, cancellationToken).ConfigureAwait(false);
        }


    }
}
