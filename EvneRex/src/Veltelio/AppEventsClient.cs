using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Veltelio.UnityWebService.Client;
using System;

namespace Veltelio
{
    /// <summary>
    /// An application client for interacting with the Unity Events API.
    /// </summary>
    public class AppEventsClient : AppBaseClient
    {
        private EventsClient _client;

        private IWebClientCallback _webClient;

        /// <summary>
        /// Gets the unity events API client.
        /// </summary>
        private EventsClient Client
        {
            get
            {
                // Built lazily from the base URL given at construction; later changes to that URL
                // are not picked up by this instance.
                if (_client == null)
                {
                    _client = new EventsClient(_apiBaseUrl, _httpClient);
                }
                return _client;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AppEventsClient"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        /// <param name="apiBaseUrl">The API base URL.</param>
        /// <param name="webClient">The web client.</param>
        public AppEventsClient(IVeltelioHttpClient httpClient, string apiBaseUrl, IWebClientCallback webClient) :
            base(httpClient, apiBaseUrl)
        {
            _webClient = webClient;
        }

        /// <summary>
        /// Gets the journal config data
        /// </summary>
        /// <param name="cancellationToken">Token to cancel the task</param>
        /// <returns>Journal config</returns>
        public async Task<ICollection<JournalSiteConfigEntry>> GetJournalConfigAsync(CancellationToken cancellationToken)
        {
            // Self identifies the current user's site or user to the API, as set up by the base
            // client.
            return await Client.GetSiteJournalConfigAsync(Self, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates an event journal entry
        /// </summary>
        /// <param name="eventId">Event id</param>
        /// <param name="createEventJournalEntryRequest">Journal entry</param>
        /// <param name="cancellationToken">Token to cancel the task</param>
        /// <returns>Task</returns>
        public async Task CreateJournalEntryAsync(Guid eventId, CreateEventJournalEntryRequest createEventJournalEntryRequest, CancellationToken cancellationToken)
        {
            await Client.CreateJournalEntryAsync(eventId, createEventJournalEntryRequest, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the site historic events.
        /// </summary>
        /// <param name="performedByUserIdentifier">The user id who performed the event</param>
        /// <param name="zoneIdentifier">The event's zone.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get event history response</returns>
        public async Task<GetEventHistoryResponse> GetSiteHistoricEventsAsync(
            string performedByUserIdentifier,
            string zoneIdentifier,
            CancellationToken cancellationToken,
            int? pageNumber = 1,
            int? pageSize = 20)
        {
            // History is limited to alarm events, so other categories never appear in the result.
            var eventCategories = new List<EventCategory>{ EventCategory.Alarm }; // only include alarm
            // The defaults ask for page 1 of 20 items; the last filter is always passed as an
            // empty string.
            return await Client.GetSiteHistoricEventsAsync(
                Self,
                eventCategories,
                pageNumber,
                pageSize,
                performedByUserIdentifier,
                zoneIdentifier,
                string.Empty,
                cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the active alarms.
        /// </summary>
        /// <param name="include">Additional metadata to return.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get active alarms response</returns>
        public async Task<GetActiveAlarmsResponse> GetActiveEventsAsync(string include, CancellationToken cancellationToken)
        {
            // The include string is forwarded unchanged and decides which extra metadata comes
            // back.
            return await Client.GetActiveEventsAsync(include, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the event details.
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="include">Additional metadata to return.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get event details response</returns>
        public async Task<GetEventDetailsResponse> GetEventDetailsAsync(Guid eventId, string include, CancellationToken cancellationToken)
        {
            return await Client.GetEventDetailsAsync(eventId, include, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the event rules description.
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The get event rules description</returns>
        public async Task<GetEventRulesDescriptionResponse> GetEventRulesDescriptionAsync(Guid eventId, CancellationToken cancellationToken)
        {
            return await Client.GetEventRulesDescriptionAsync(eventId, cancellationToken).ConfigureAwait(false);
        }
    }
}
