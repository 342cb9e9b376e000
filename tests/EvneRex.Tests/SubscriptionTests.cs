/*
 * Drives a subscription purchase both through the app's screens and directly through the web
 * client. The screen test starts the app, marks the introduction as seen and logs in. It then
 * waits until the main screen has stored the products, opens the subscription view from the
 * navigation drawer and steps through its two buttons. The licence test runs a service of its own,
 * so switching billing to paid stays out of the shared service's state. Dispose stops the app
 * after each test.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using Google.Android.Material.Navigation;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xunit;
using static EvneRex.Tests.AppHost;

namespace EvneRex.Tests
{
    // Buying a subscription: the subscription view's year button shows the web service's product in
    // the invoice; the purchase is refused while the payment is not made; once it is, the project's
    // licence runs a year longer. Starting a trial is refused.
    [Collection("controller link")]
    public sealed class SubscriptionTests : IDisposable
    {
        [Fact]
        public void YearButtonShowsTheProductInTheInvoice()
        {
            StartApp("subscription");
            ApplicationPreferences.SaveIntroduction();
            LogIn();
            // An empty string is the not-yet-loaded state; the test waits up to 20000 ms for
            // anything else.
            Assert.True(HostEnvironment.RunUntil(() => new ProfilePreferences().GetSubscriptions() != "", 20000)); // the main screen has loaded the products
            var main = (AutomationActivity)HostEnvironment.CurrentActivity;
            main.FindViewById<NavigationView>(Resource.Id.nav_view).PerformItemSelected(Resource.Id.nav_subscription);
            // The subscription view is taken as the first child of the navigation container.
            var view = (SubscriptionView)main.FindViewById<FrameLayout>(Resource.Id.navigation_container).GetChildAt(0);
            // The view counts as filled once its text begins with the first subscription message.
            Assert.True(HostEnvironment.RunUntil(() => view.SubscriptionText.Text?.StartsWith(main.GetString(Resource.String.subscription_message_1)) == true, 10000));

            view.FirstStepButton.PerformClick();
            // The password goes in between the two steps, before the second button is pressed.
            view.PasswordEntry.Text = StandInServer.Password;
            view.SecondStepButton.PerformClick();

            // The text ahead of %name% is kept and %years% becomes 1, so only the part before the
            // name is compared.
            Assert.StartsWith(main.GetString(Resource.String.subscription_step2_text).Split("%name%")[0].Replace("%years%", "1"), view.SubscriptionText.Text); // "Invoice for 1 years to "
        }

        [Fact]
        public async Task SubscriptionExtendsTheLicenceOnlyWhenPaid()
        {
            using (var service = StandInServer.StartOwn())
            {
                var token = await StandInServer.LoginAsync(host: service.Host);
                var webClient = new WebClient(service.Host);
                var project = (await webClient.GetProjectsAsync(token, "self")).Single();
                var before = await webClient.GetProjectLicenseExpireTimeAsync(token, project);

                // While billing is unpaid, the year subscription is refused with status 402.
                var refused = await Assert.ThrowsAsync<ApiException>(() => webClient.AddSubscriptionAsync(token, project.Id, "year"));
                Assert.Equal(402, refused.StatusCode);
                // For the trial, only the exception type is checked, not its status.
                await Assert.ThrowsAsync<ApiException>(() => webClient.StartTrialSubscriptionAsync(token, project.Id));

                service.SetBillingPaid(true);
                await webClient.AddSubscriptionAsync(token, project.Id, "year");

                Assert.True(await webClient.GetProjectLicenseExpireTimeAsync(token, project) > before);
                // A fresh fetch of the expiry time must agree with the time on the project's
                // controller.
                Assert.Equal(project.Controller.LicenseExpireTimeLocal, await webClient.GetProjectLicenseExpireTimeAsync(token, project));
            }
        }

        public void Dispose()
        {
            StopApp();
        }
    }
}
