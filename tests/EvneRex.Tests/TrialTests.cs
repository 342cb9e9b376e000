using System;
using System.Threading.Tasks;
using EvneRex.Managers;
using Veltelio;
using Xunit;

namespace EvneRex.Tests
{
    public class TrialTests
    {
        [Fact]
        public async Task TrialStartIsRecordedForTheProjectOnce()
        {
            var token = await StandInServer.LoginAsync();
            var projectId = Guid.NewGuid();
            Assert.False(new TrialManager().DoesAlreadyExist(projectId));

            new TrialManager().SendStartTrialTimeIfNeeded(projectId, new WebClient(StandInServer.Host), token);

            // A later start (a new manager on a new Realm) finds the record and sends nothing.
            Assert.True(new TrialManager().DoesAlreadyExist(projectId));
        }
    }
}
