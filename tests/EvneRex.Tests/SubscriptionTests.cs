using System;
using System.Linq;
using System.Threading.Tasks;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xunit;

namespace EvneRex.Tests
{
    // Buying a subscription: refused while the payment is not made; once it is, the project's
    // licence runs a year longer. Starting a trial is refused.
    public class SubscriptionTests
    {
        [Fact]
        public async Task SubscriptionExtendsTheLicenceOnlyWhenPaid()
        {
            using (var service = StandInServer.StartOwn())
            {
                var token = await StandInServer.LoginAsync(host: service.Host);
                var webClient = new WebClient(service.Host);
                var project = (await webClient.GetProjectsAsync(token, "self")).Single();
                var before = await webClient.GetProjectLicenseExpireTimeAsync(token, project);

                var refused = await Assert.ThrowsAsync<ApiException>(() => webClient.AddSubscriptionAsync(token, project.Id, "year"));
                Assert.Equal(402, refused.StatusCode);
                await Assert.ThrowsAsync<ApiException>(() => webClient.StartTrialSubscriptionAsync(token, project.Id));

                service.SetBillingPaid(true);
                await webClient.AddSubscriptionAsync(token, project.Id, "year");

                Assert.True(await webClient.GetProjectLicenseExpireTimeAsync(token, project) > before);
                Assert.Equal(project.Controller.LicenseExpireTimeLocal, await webClient.GetProjectLicenseExpireTimeAsync(token, project));
            }
        }
    }
}
