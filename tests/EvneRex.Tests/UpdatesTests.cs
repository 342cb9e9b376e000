/*
 * Checks the progress bookkeeping of UpdateInfoManager and the whole update-all flow through the
 * app. The flow test starts its own web service and a ControllerServer and links billing and
 * project rebuilds between them. It loads the project and sets the global ProjectData and
 * controller client before opening the main screen. It then presses the update-all button and
 * waits for a new main activity whose updates view reports the project as updated. The servers are
 * kept in fields so that Dispose can shut them down after the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Widget;
using EvneRex.Managers;
using EvneRex.Views;
using Google.Android.Material.Navigation;
using StandIn.Server;
using Veltelio;
using Xunit;
using static EvneRex.Tests.AppHost;

namespace EvneRex.Tests
{
    /// <summary>
    /// Test classes in the "controller link" collection do not run in parallel with one another.
    /// </summary>
    [Collection("controller link")]
    public sealed class UpdatesTests : IDisposable
    {
        private WebService _service;
        private ControllerServer _controller;

        [Fact]
        public void ProjectRebuildProgressMovesOnlyUntilTheRebuildHasAStatus()
        {
            // Worked trace: 40 goes to the project-update entry; after its status is set to Error,
            // the 100 is not applied, so it stays at 40. The controller entry stays at 0 with its
            // firmware status.
            var manager = new UpdateInfoManager();
            var infos = new List<UpdateControllerInfo>
            {
                new UpdateControllerInfo { Mac = "controller", UpdateStatus = (int)UpdateStatus.UpdatingFirmware },
                new UpdateControllerInfo { Mac = "project_update", UpdateStatus = (int)UpdateStatus.None, IsProjectUpdate = true }
            };

            manager.ChangeProjectUpdatePercent(infos, 40);
            manager.ChangeProjectUpdateStatus(infos, UpdateStatus.Error);
            manager.ChangeProjectUpdatePercent(infos, 100);

            Assert.Equal(new[] { 0, 40 }, new[] { infos[0].Progress, infos[1].Progress });
            Assert.Equal((int)UpdateStatus.UpdatingFirmware, infos[0].UpdateStatus);
        }

        /// <summary>
        /// The last child is remembered before the menu item is selected. The wait, up to 10000 ms,
        /// ends only when the last child is an UpdatesView other than that one, so a view left from
        /// earlier is not returned.
        /// </summary>
        private static UpdatesView OpenUpdates(AutomationActivity main)
        {
            var container = main.FindViewById<FrameLayout>(Resource.Id.navigation_container);
            // The value is null when the container is still empty.
            var before = container.ChildCount > 0 ? container.GetChildAt(container.ChildCount - 1) : null;
            main.FindViewById<NavigationView>(Resource.Id.nav_view).PerformItemSelected(Resource.Id.nav_updates);
            Assert.True(HostEnvironment.RunUntil(() => container.ChildCount > 0 && container.GetChildAt(container.ChildCount - 1) is UpdatesView view && view != before, 10000));
            return (UpdatesView)container.GetChildAt(container.ChildCount - 1);
        }

        [Fact]
        public void UpdateAllEndsWithTheProjectRebuiltAndTheUpdatedControllersShown()
        {
            StartApp("updates");
            _service = StandInServer.StartOwn();
            _service.SetBillingPaid(true);
            _controller = ControllerServer.Start("localhost", ControllerLink.DataDirectory, CertificateStore.GetOrCreate("localhost").Certificate, new[] { ControllerServer.ControllerPort }, new[] { 3428 });
            // Billing is read through a lambda at call time, so the controller sees later changes
            // to the service's billing.
            _controller.IsBillingPaid = () => _service.BillingPaid;
            // When the service rebuilds the project, the controller pushes the new profile.
            _service.ProjectRebuilt = _controller.PushNewProfileAsync;
            // The test is synchronous, so the load blocks here until the project is available.
            var (token, project) = ControllerLink.LoadProjectAsync(_service.Host).GetAwaiter().GetResult();
            (ProjectData.Global.Token, ProjectData.Global.Project) = (token, project); // as MainActivity does, for the link's handshake
            AppData.Global.Client = MultiplexingControllerClientManager.GetClient(project, "localhost"); // the traffic server of the host name, without the service's port
            var first = OpenMainScreen(token, project);
            // The flow goes on only once the controller has received "unicode on".
            Assert.True(HostEnvironment.RunUntil(() => _controller.Received.Contains("unicode on"), 20000)); // logged in to the traffic server

            OpenUpdates(first).UpdatesAllButton.PerformClick();

            // A different AutomationActivity instance must appear; the main screen is replaced
            // after the rebuild. The wait lasts up to 30000 ms.
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is AutomationActivity main && main != first
                && main.FindViewById<FrameLayout>(Resource.Id.navigation_container).GetChildAt(0) is UpdatesView updated
                && updated.UpdatesPendingText.Text == main.GetString(Resource.String.UpdateProjectIsUpdated), 30000));
            var main = (AutomationActivity)HostEnvironment.CurrentActivity;
            var view = OpenUpdates(main);
            // The pending count in brackets must be 0 once everything is updated.
            Assert.Equal(main.GetString(Resource.String.UpdatesPendingText) + " (0)", view.UpdatesPendingText.Text);
            // The views under the list are searched for a text view showing the firmware version
            // 4.3.0.
            Assert.Contains(Tree(view.UpdatesList).OfType<TextView>(), t => t.Text == main.GetString(Resource.String.FirmVersion) + " 4.3.0");
        }

        public void Dispose()
        {
            // The app is stopped first, then the controller and the service; the null checks cover
            // tests that never started them.
            StopApp();
            _controller?.Dispose();
            _service?.Dispose();
        }
    }
}
