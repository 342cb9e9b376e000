/*
 * Logs in, takes the account's single project and fetches its events, expecting exactly two
 * subjects in that order with the first strictly newer than the second.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Veltelio;
using Xunit;

namespace EvneRex.Tests
{
    // The events tile lists the project's events from the web service, newest first.
    public class EventsTests
    {
        [Fact]
        public async Task ProjectEventsComeNewestFirst()
        {
            var token = await StandInServer.LoginAsync();
            var webClient = new WebClient(token.Hostname);
            var project = (await webClient.GetProjectsAsync(token, "self")).Single();

            var events = await webClient.GetProjectEventsAsync(token, project, CancellationToken.None);

            Assert.Equal(new[] { "Back door", "House mode" }, events.Select(e => e.Subject));
            Assert.True(events[0].Timestamp > events[1].Timestamp);
        }
    }
}
