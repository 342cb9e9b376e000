/*
 * Each test starts the app and starts a ControllerServer on the app's controller port, then loads
 * the project and opens the main screen. From there it drives the screen through its views and
 * checks both what is shown and the server's data. Views are found by searching Tree(view) by
 * type. Grid looks up the zone grid of the current activity, so it is null whenever an activity
 * other than AutomationActivity is in front. Dispose stops the app before disposing the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Navigation;
using StandIn.Server;
using Veltelio;
using Xunit;
using static EvneRex.Tests.AppHost;

namespace EvneRex.Tests
{
    // The main screen on the stand-ins, opened for a logged-in project as MainActivity does: the
    // project's zones and tiles, the drawer opening each view, and a tile reaching the controller.
    [Collection("controller link")]
    public sealed class MainScreenTests : IDisposable
    {
        private readonly ControllerServer _controller;
        private readonly AutomationActivity _activity;

        public MainScreenTests()
        {
            StartApp("main-screen");
            // Uses ControllerServer.ControllerPort rather than a free port, with no traffic ports,
            // so the app's own connection finds it.
            _controller = ControllerServer.Start("localhost", ControllerLink.DataDirectory, null, new[] { ControllerServer.ControllerPort }, new int[0]);

            var (token, project) = ControllerLink.LoadProjectAsync().GetAwaiter().GetResult();
            _activity = OpenMainScreen(token, project);
        }

        private static GridLayout Grid => (HostEnvironment.CurrentActivity as AutomationActivity)?.FindViewById<GridLayout>(Resource.Id.zone_grid);

        [Fact]
        public void MainScreenShowsTheZonesAndTheHomeTiles()
        {
            var texts = Tree(_activity.FindViewById(Resource.Id.zones_menu)).OfType<TextView>().Select(t => t.Text).ToList();
            Assert.Contains("Living room", texts);
            Assert.Contains("Kitchen", texts);
            // Requires a HousemodusView directly in the grid, not merely somewhere below it.
            Assert.Contains(Tree(Grid).OfType<HousemodusView>(), v => v.Parent == Grid);
        }

        [Fact]
        public void DrawerOpensEachView()
        {
            var navigation = _activity.FindViewById<NavigationView>(Resource.Id.nav_view);
            var container = _activity.FindViewById<FrameLayout>(Resource.Id.navigation_container);
            var views = new Dictionary<int, Type>
            {
                [Resource.Id.nav_profile] = typeof(ProfileView), [Resource.Id.nav_access] = typeof(EvneRex.Views.AccessView),
                [Resource.Id.nav_tiles] = typeof(EvneRex.Views.TilesView), [Resource.Id.nav_devices] = typeof(EvneRex.Views.DevicesView),
                [Resource.Id.nav_equipments] = typeof(EvneRex.Views.EquipmentsView), [Resource.Id.nav_updates] = typeof(EvneRex.Views.UpdatesView),
                [Resource.Id.nav_settings] = typeof(EvneRex.Views.SettingsView), [Resource.Id.nav_theme] = typeof(ThemeSettingsView),
                [Resource.Id.nav_subscription] = typeof(SubscriptionView), [Resource.Id.nav_help] = typeof(HelpView),
                [Resource.Id.nav_console] = typeof(ConsoleView), [Resource.Id.nav_about] = typeof(EvneRex.Views.AboutView),
            };
            foreach (var (itemId, viewType) in views)
            {
                navigation.PerformItemSelected(itemId);
                // Each selection must leave exactly one view in the container.
                Assert.True(HostEnvironment.RunUntil(() => container.ChildCount == 1));
                Assert.IsType(viewType, container.GetChildAt(0));
                // Any dialogs the view opened are dismissed with Back first; the last Back closes
                // the view, leaving the container empty for the next item.
                while (HostEnvironment.Dialogs.Any(d => d.IsShowing))
                    HostEnvironment.Back();
                HostEnvironment.Back();
                Assert.Equal(0, container.ChildCount);
            }
        }

        [Fact]
        public void HouseModeTileCommandReachesTheController()
        {
            var houseModus = _controller.Data.Objects.Single(o => o.Id == 601);
            // Joining all the server's values into one string lets any change to them count as the
            // command arriving.
            var before = string.Join(" ", houseModus.Values);
            var tile = Tree(Grid).OfType<HousemodusView>().Single();
            var houseModusObject = ProjectData.Global.Project.Zones.Values.SelectMany(z => z.ControllerObjects).OfType<HouseModus>().First();
            Assert.True(HostEnvironment.RunUntil(() => houseModusObject.ImmediateStatus != HouseModusType.Unknown)); // the controller's answer is shown, as before a user's tap

            // Clicks the tile's second button; the test checks only that the server's values
            // changed, not which mode was set.
            Tree(tile).OfType<VerticalButtonView>().ElementAt(1).PerformClick();

            Assert.True(HostEnvironment.RunUntil(() => string.Join(" ", houseModus.Values) != before));
        }

        [Fact]
        public void CustomLightSceneTileRunsItsScene()
        {
            var menu = _activity.FindViewById<ViewGroup>(Resource.Id.zones_menu);
            // Finds the zone entry labelled Living room and clicks its container to open that
            // zone's tiles.
            var livingRoom = Enumerable.Range(0, menu.ChildCount).Select(menu.GetChildAt).First(v => v.FindViewById<TextView>(Resource.Id.TextView).Text == "Living room");
            livingRoom.FindViewById(Resource.Id.Container).PerformClick();
            Assert.True(HostEnvironment.RunUntil(() => Tree(Grid).OfType<EvneRex.Views.CustomLightScenesView>().Any()));
            var lightModus = ProjectData.Global.Project.ControllerObjects[101];
            // The scene button is clicked only after object 101 has received data from the
            // controller.
            Assert.True(HostEnvironment.RunUntil(() => lightModus.DataState.HasFlag(ControllerObjectDataState.Received)));

            Tree(Grid).OfType<EvneRex.Views.CustomLightScenesView>().Single().FindViewById<VerticalButtonView>(Resource.Id.button).PerformClick();

            // The scene counts as run once the server's object 101 holds 6.0 as its first value.
            Assert.True(HostEnvironment.RunUntil(() => _controller.Data.Objects.Single(o => o.Id == 101).Values[0] == "6.0"));
        }

        [Fact]
        public void CameraTilePlaysTheProjectsStreamAndItsModalGoesOnPlaying()
        {
            var camera = Tree(Grid).OfType<CameraView>().Single();
            // Runs pending work so the tile is set up before Play is pressed.
            HostEnvironment.RunPending();

            camera.PlayButton.PerformClick();
            HostEnvironment.RunPending();

            Assert.Equal(ViewStates.Visible, camera.CameraVideo.Visibility);
            Assert.Equal(ViewStates.Gone, camera.CameraImage.Visibility);

            camera.CameraMore.PerformClick();
            HostEnvironment.RunPending();
            // The modal is searched for from the window's decor view, which covers the whole
            // window and not only the grid.
            var modal = Tree(_activity.Window.DecorView).OfType<CameraModalView>().Single();
            Assert.Equal(ViewStates.Visible, modal.CameraVideo.Visibility);
        }

        public void Dispose()
        {
            StopApp();
            // The app is stopped before the server it connects to is disposed.
            _controller.Dispose();
        }
    }
}
