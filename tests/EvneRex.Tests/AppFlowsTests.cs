/*
 * Drives the app's main-screen flows against a controller server on this machine: logout, the
 * introduction on a first login, alarm and countdown dialogs, pushed events, a modified project,
 * an expired subscription and a dropped controller link. xUnit builds a new instance for each
 * test, so the constructor starts the app with a fresh data folder and Dispose stops it. Most
 * tests open the main screen through OpenMainScreen, which starts the server, loads the project
 * and hands over to AppHost. They then push changes from the server and poll the host with
 * RunUntil until the screen shows them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EvneRex.PortSip;
using EvneRex.Views;
using Google.Android.Material.Navigation;
using StandIn.Server;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xunit;
using static EvneRex.Tests.AppHost;

namespace EvneRex.Tests
{
    // The app's flows around the main screen on the stand-ins: logout, the introduction on a first
    // login, alarms, events, a modified project, an expired subscription and the controller link.
    [Collection("controller link")]
    public sealed class AppFlowsTests : IDisposable
    {
        /// <summary>
        /// Set by OpenMainScreen and replaced in the link test; it stays null in the login tests,
        /// so Dispose uses ?.
        /// </summary>
        private ControllerServer _controller;

        public AppFlowsTests()
        {
            StartApp("app-flows");
        }

        /// <summary>
        /// Null while the current activity is not an AutomationActivity, such as the login or
        /// introduction screen, so the waits use ?. on it.
        /// </summary>
        private static AutomationActivity Main => HostEnvironment.CurrentActivity as AutomationActivity;

        /// <summary>The main screen for a kept login, with the controller and, when asked, the traffic server on this machine.</summary>
        private AutomationActivity OpenMainScreen(bool traffic = false, bool paid = false)
        {
            // With traffic the server gets a certificate for localhost and also listens on port
            // 3428; without it, there is no certificate and only the controller port.
            _controller = ControllerServer.Start("localhost", ControllerLink.DataDirectory, traffic ? CertificateStore.GetOrCreate("localhost").Certificate : null,
                new[] { ControllerServer.ControllerPort }, traffic ? new[] { 3428 } : new int[0]);
            // Only ExpiredSubscriptionOpensTheSubscriptionView opens the screen with traffic on
            // and paid left false.
            _controller.IsBillingPaid = () => paid;
            // Blocks on the load because this helper and the tests that call it are synchronous.
            var (token, project) = ControllerLink.LoadProjectAsync().GetAwaiter().GetResult();
            (ProjectData.Global.Token, ProjectData.Global.Project) = (token, project); // as MainActivity does, for the link's handshake
            if (traffic) // the traffic server of the web service's host name, without its port
                AppData.Global.Client = MultiplexingControllerClientManager.GetClient(project, "localhost");
            return AppHost.OpenMainScreen(token, project);
        }

        [Fact]
        public void LogoutEndsTheSessionAndTheNextStartShowsTheLogin()
        {
            // Marks the introduction as seen, so the login leads to the main screen;
            // FirstLoginShowsTheIntroductionAndItsLastPageOpensTheMainScreen removes this flag
            // instead.
            ApplicationPreferences.SaveIntroduction();
            LogIn();
            Assert.True(HostEnvironment.RunUntil(() => Main?.FindViewById<GridLayout>(Resource.Id.zone_grid)?.ChildCount > 0, 20000));
            var prefs = new ProfilePreferences();
            // SIP registration and the stored email address are what the logout is checked to
            // clear at the end.
            Assert.True(HostEnvironment.RunUntil(() => SipManager.Instance?.RegistrationState == SipRegistrationState.Connected && prefs.EmailAddress != null, 20000));

            Main.FindViewById<NavigationView>(Resource.Id.nav_view).PerformItemSelected(Resource.Id.nav_logout);
            // Lets the menu selection put up its confirmation before the last showing dialog is
            // looked for.
            HostEnvironment.RunPending();
            HostEnvironment.Dialogs.OfType<Android.App.AlertDialog>().Last(d => d.IsShowing).ClickButton(DialogButtonType.Positive);

            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is LoginActivity, 10000));
            Assert.Null(new LoginManager().GetFirst());
            Assert.False(prefs.IsSipDeviceExists());
            Assert.Null(prefs.EmailAddress);
            // The login screen that logout opened is kept so that the restart below can be told
            // apart from it.
            var loginScreen = HostEnvironment.CurrentActivity;
            HostEnvironment.StartActivity(typeof(MainActivity));
            // A new LoginActivity, not the main screen, proves that no kept login survived.
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is LoginActivity && HostEnvironment.CurrentActivity != loginScreen, 5000));
        }

        [Fact]
        public void FirstLoginShowsTheIntroductionAndItsLastPageOpensTheMainScreen()
        {
            // As on a new install: the app opens its preferences once per process, so the flag an earlier test set is taken out.
            ((ISharedPreferences)typeof(ApplicationPreferences).GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Edit().Remove("introduction_key").Commit();
            LogIn();
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is IntroductionActivity, 20000));
            var intro = HostEnvironment.CurrentActivity;
            var next = intro.FindViewById<TextView>(Resource.Id.right_btn);
            // Taps next until the introduction activity is left; the cap of 20 ends the loop if it
            // never is.
            for (var i = 0; i < 20 && HostEnvironment.CurrentActivity == intro; i++)
            {
                next.PerformClick();
                HostEnvironment.RunPending();
            }

            // The last page must lead to a filled main screen with SIP connected, and the
            // introduction flag must be stored again.
            Assert.True(HostEnvironment.RunUntil(() => Main?.FindViewById<GridLayout>(Resource.Id.zone_grid)?.ChildCount > 0 && SipManager.Instance?.RegistrationState == SipRegistrationState.Connected, 20000));
            Assert.True(ApplicationPreferences.GetIntroduction());
        }

        [Fact]
        public void ControllerAlarmShowsTheAlarmDialogItsCancelClosesItAndItsCountdownCounts()
        {
            OpenMainScreen();
            // Any received message shows the panel's link is open, so pushes can reach it.
            Assert.True(HostEnvironment.RunUntil(() => _controller.Received.Any(), 10000)); // the panel's link is served, so pushes reach it
            // Object 1501's first value is set to the Active code as a string, then pushed.
            var alarm = _controller.Data.Objects.Single(o => o.Id == 1501);
            alarm.Values[0] = ((int)AlarmStateCodes.Active).ToString();
            var triggered = Main.GetString(Resource.String.alarm_triggered);
            _controller.PushAsync(alarm).Wait();
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.Dialogs.OfType<Android.App.AlertDialog>().Any(d => d.IsShowing && d.Message == triggered), 10000));

            // The Inactive code must close every dialog, not only the alarm one.
            alarm.Values[0] = ((int)AlarmStateCodes.Inactive).ToString();
            _controller.PushAsync(alarm).Wait();
            Assert.True(HostEnvironment.RunUntil(() => !HostEnvironment.Dialogs.Any(d => d.IsShowing), 10000));

            // Object 1502 is pushed as 30, but the expected text is formatted with 29, so the
            // match comes only after the dialog has counted down one step.
            var countdown = _controller.Data.Objects.Single(o => o.Id == 1502);
            countdown.Values[0] = "30";
            _controller.PushAsync(countdown).Wait();
            var counted = Main.GetString(Resource.String.alarm_countdown, 29);
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.Dialogs.OfType<Android.App.AlertDialog>().Any(d => d.IsShowing && d.Message == counted), 10000));
        }

        [Fact]
        public void PushedEventShowsInTheEventsTile()
        {
            OpenMainScreen(true, true);
            Assert.True(HostEnvironment.RunUntil(() => _controller.Received.Contains("unicode on"), 20000)); // logged in, so pushes reach it
            // Tree walks the decor view depth first; Single requires exactly one events tile.
            var events = Tree(Main.Window.DecorView).OfType<EventView>().Single();

            _controller.PushEventAsync(DateTime.UtcNow, "Garage door", "The garage door was opened").Wait();

            // The search is kept inside the events tile, so the same text elsewhere on the screen
            // would not count.
            Assert.True(HostEnvironment.RunUntil(() => Tree(events).OfType<TextView>().Any(t => t.Text == "The garage door was opened"), 10000));
        }

        [Fact]
        public void ProjectModifiedReloadsTheMainScreen()
        {
            // The first main screen is kept so that the reload can be seen as a new activity.
            var first = OpenMainScreen(true, true);
            Assert.True(HostEnvironment.RunUntil(() => _controller.Received.Contains("unicode on"), 20000)); // logged in, so pushes reach it

            var project = ProjectData.Global.Project;

            // A modification time a minute after now is pushed for the open project.
            _controller.PushProjectModifiedAsync(project.Id, DateTime.UtcNow.AddMinutes(1)).Wait();

            // Passes only when a different AutomationActivity has filled its zone grid.
            Assert.True(HostEnvironment.RunUntil(() => Main != null && Main != first && Main.FindViewById<GridLayout>(Resource.Id.zone_grid)?.ChildCount > 0, 20000));
            // The reload must also replace the global project object.
            Assert.NotSame(project, ProjectData.Global.Project);
            // This wait has no timeout argument; on failure it reports the message given.
            Assert.True(HostEnvironment.RunUntil(() => Main.FindViewById(Resource.Id.rehashing_container).Visibility == ViewStates.Gone), "the loading view stays");
        }

        [Fact]
        public void ExpiredSubscriptionOpensTheSubscriptionView()
        {
            // Traffic is on but billing is left unpaid.
            OpenMainScreen(true);
            var container = Main.FindViewById<FrameLayout>(Resource.Id.navigation_container);

            // The navigation container must hold exactly one child, the subscription view.
            Assert.True(HostEnvironment.RunUntil(() => container.ChildCount == 1 && container.GetChildAt(0) is SubscriptionView, 20000));
            var view = (SubscriptionView)container.GetChildAt(0);
            Assert.True(HostEnvironment.RunUntil(() => view.SubscriptionText.Text?.StartsWith(Main.GetString(Resource.String.subscription_message_1)) == true, 10000)); // the days left and the renewal
        }

        [Fact]
        public void ControllerLinkDropAndReconnectShowInTheToolbar()
        {
            var activity = OpenMainScreen();
            var info = activity.FindViewById<TextView>(Resource.Id.toolbar_info);
            var connected = activity.GetString(Resource.String.toolbar_connected_local);
            // Object 601's Received flag shows that the link has delivered state, not just
            // connected.
            var houseModus = ProjectData.Global.Project.ControllerObjects[601];
            Assert.True(HostEnvironment.RunUntil(() => info.Text == connected && houseModus.DataState.HasFlag(ControllerObjectDataState.Received), 10000));

            // The link drops; the panel finds out when it next writes to it (a tap, else a ping).
            _controller.Dispose();
            // The second VerticalButtonView inside the grid's single HousemodusView; each tap
            // writes to the link.
            var button = Tree(Tree(activity.FindViewById(Resource.Id.zone_grid)).OfType<HousemodusView>().Single()).OfType<VerticalButtonView>().ElementAt(1);
            // Up to five taps, each given 500 ms for the toolbar text to change; the loop stops at
            // the first change.
            for (var i = 0; i < 5 && info.Text == connected; i++)
            {
                button.PerformClick();
                HostEnvironment.RunUntil(() => info.Text != connected, 500);
            }
            Assert.NotEqual(connected, info.Text);
            // The server is restarted on the same controller port, with no certificate and no
            // extra port, as in a plain OpenMainScreen.
            _controller = ControllerServer.Start("localhost", ControllerLink.DataDirectory, null, new[] { ControllerServer.ControllerPort }, new int[0]);

            // The toolbar text is the failure message, showing which state it was left in.
            Assert.True(HostEnvironment.RunUntil(() => info.Text == connected, 20000), info.Text);
        }

        public void Dispose()
        {
            // The app's link is unsubscribed in StopApp before the server it talks to is disposed.
            StopApp();
            _controller?.Dispose();
        }
    }
}
