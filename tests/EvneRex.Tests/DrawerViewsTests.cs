/*
 * Runs the drawer's views on the main screen end to end, with a fresh app, web service and
 * controller server for each test, since xUnit makes a new instance of the class per test and the
 * constructor builds all three. The constructor logs in, loads the project and opens the main
 * screen. Each test then picks a drawer item, waits in Top for the view it expects to be the last
 * child of the navigation container, drives its controls, and checks the service, the preferences,
 * toasts or dialogs. Dispose stops the app before closing both servers, and the shared collection
 * keeps these tests from running in parallel with the others on the controller link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EvneRex.Views;
using Google.Android.Material.Navigation;
using StandIn.Server;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xunit;
using static EvneRex.Tests.AppHost;

namespace EvneRex.Tests
{
    // The work done in the drawer's views on the main screen, each against a web service of its
    // own: what a view saves reaches the service or the preferences, and the view shows the answer.
    [Collection("controller link")]
    public sealed class DrawerViewsTests : IDisposable
    {
        /// <summary>
        /// Owned by this test instance and disposed in Dispose; tests dispose it early themselves
        /// to cut the network.
        /// </summary>
        private readonly WebService _service;
        /// <summary>
        /// Listens on ControllerServer.ControllerPort with no traffic ports; Received holds the
        /// lines the app sent to it.
        /// </summary>
        private readonly ControllerServer _controller;
        /// <summary>
        /// The main screen opened in the constructor; Container and the theme test compare against
        /// it.
        /// </summary>
        private readonly AutomationActivity _activity;

        public DrawerViewsTests()
        {
            // Must come first: it resets the host and gives the app a new data folder, so the
            // preferences saved below land in this test's folder.
            StartApp("drawer-views");
            _service = StandInServer.StartOwn();
            // Serves the controller data from ControllerLink.DataDirectory, not from this
            // service's files.
            _controller = ControllerServer.Start("localhost", ControllerLink.DataDirectory, null, new[] { ControllerServer.ControllerPort }, new int[0]);

            // As the login screen and MainActivity do: the token, the typed password and the project.
            var token = StandInServer.LoginAsync(host: _service.Host).GetAwaiter().GetResult();
            var webClient = new Veltelio.WebClient(token.Hostname);
            var project = webClient.GetProjectsAsync(token, "self").GetAwaiter().GetResult().Single();
            // The returned value is not kept; the call is made for what it fills into project
            // before the main screen gets it.
            webClient.GetProjectDetailsAsync(token, project).GetAwaiter().GetResult();
            new ProfilePreferences().SaveString("PasswordKey", StandInServer.Password);
            _activity = OpenMainScreen(token, project);
        }

        /// <summary>
        /// Read through CurrentActivity rather than _activity, so it finds the grid of whichever
        /// AutomationActivity is showing; it is null while another activity is current.
        /// </summary>
        private static GridLayout Grid => (HostEnvironment.CurrentActivity as AutomationActivity)?.FindViewById<GridLayout>(Resource.Id.zone_grid);

        /// <summary>
        /// The drawer's views are stacked in this container, and the last child is the one on top.
        /// </summary>
        private FrameLayout Container => _activity.FindViewById<FrameLayout>(Resource.Id.navigation_container);

        /// <summary>The drawer item's view (or the view it leads to), once it is on top.</summary>
        private T Open<T>(int itemId) where T : View
        {
            // Selects the item as a tap in the drawer would.
            _activity.FindViewById<NavigationView>(Resource.Id.nav_view).PerformItemSelected(itemId);
            return Top<T>();
        }

        private T Top<T>() where T : View
        {
            // RunUntil runs the host's queued work until the top child has type T or the wait
            // ends; the assert makes a test fail here when the expected view never comes up.
            Assert.True(HostEnvironment.RunUntil(() => Container.ChildCount > 0 && Container.GetChildAt(Container.ChildCount - 1) is T));
            return (T)Container.GetChildAt(Container.ChildCount - 1);
        }

        /// <summary>
        /// Position counts from 0 in adapter order; the row's inner view with id container is the
        /// one that takes the click.
        /// </summary>
        private static View Row(AndroidX.RecyclerView.Widget.RecyclerView list, int position) =>
            list.FindViewHolderForAdapterPosition(position).ItemView.FindViewById(Resource.Id.container);

        [Fact]
        public void ProfileSavedInTheViewReachesTheServiceAndIsShownAgain()
        {
            var view = Open<ProfileView>(Resource.Id.nav_profile);
            Assert.True(HostEnvironment.RunUntil(() => Tree(view.ProfileList).OfType<EditText>().Any(e => e.Text == "Anna Berg")));

            Tree(view.ProfileList).OfType<EditText>().First().Text = "Anna Lund";
            // Lets the view react to the edit before Save is pressed, so the new name is what it
            // sends.
            HostEnvironment.RunPending();
            view.SaveButton.PerformClick();

            // The Save button turning disabled is taken as the sign that saving has finished.
            Assert.True(HostEnvironment.RunUntil(() => !view.SaveButton.Enabled));
            Assert.Equal("Anna Lund", ProjectData.Global.Token.GetUserInfoAsync().GetAwaiter().GetResult()["NameKey"]);
            // Opening the item again builds a new view, so this checks what was reloaded, not the
            // edited field.
            var again = Open<ProfileView>(Resource.Id.nav_profile);
            HostEnvironment.RunPending();
            Assert.Equal("Anna Lund", Tree(again.ProfileList).OfType<EditText>().First().Text);
        }

        [Fact]
        public void PhoneNumberChangedInProfileIsTakenOnceTheSmsCodeIsGiven()
        {
            var view = Open<ProfileView>(Resource.Id.nav_profile);
            Assert.True(HostEnvironment.RunUntil(() => Tree(view.ProfileList).OfType<EditText>().Any(e => e.Text == "+4712345678")));
            // The third field (index 2) holds the phone number, as the wait above for +4712345678
            // shows.
            Tree(view.ProfileList).OfType<EditText>().ElementAt(2).Text = "+4799999999";
            HostEnvironment.RunPending();
            view.SaveButton.PerformClick();
            // A changed phone number is not saved at once; the view first shows the SMS code
            // entry.
            Assert.True(HostEnvironment.RunUntil(() => view.SmsCodeContainer.Visibility == ViewStates.Visible));

            view.SmsCodeTextInput.Text = "123456";
            view.SmsCodeSaveButton.PerformClick();

            // The profile container coming back means the code was accepted and the number taken.
            Assert.True(HostEnvironment.RunUntil(() => view.ProfileContainer.Visibility == ViewStates.Visible));
            Assert.Equal("+4799999999", ProjectData.Global.Token.GetUserInfoAsync().GetAwaiter().GetResult()["PhoneNumberKey"]);
            Assert.Equal("+4799999999", new ProfilePreferences().PhoneNumber);
        }

        [Fact]
        public void PasswordChangedInTheViewIsTheOneThatLogsIn()
        {
            Open<ProfileView>(Resource.Id.nav_profile).ChangePasswordView.PerformClick();
            var view = Top<PasswordView>();
            HostEnvironment.RunPending();
            // Index 0 is the current password, 1 and 2 the new one and its repeat.
            var fields = Tree(view.PasswordList).OfType<EditText>().ToList();
            fields[0].Text = StandInServer.Password;
            fields[1].Text = fields[2].Text = "New-password-1";
            HostEnvironment.RunPending();

            view.SaveButton.PerformClick();

            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.Toasts.Contains(_activity.GetString(Resource.String.password_updated))));
            // The test passes only if this login with the new password completes without throwing.
            StandInServer.LoginAsync("New-password-1", _service.Host).GetAwaiter().GetResult();
        }

        [Fact]
        public void InvitationSentFromAccessInZoneModeIsListedByItsAddressAndWarnedAboutAgain()
        {
            // Opens Access, presses Add, and sends an invitation for one address with the role at
            // spinner index 1; the test runs it twice.
            void Invite()
            {
                Open<AccessView>(Resource.Id.nav_access).AddButton.PerformClick();
                var invite = Top<AccessInviteView>();
                invite.EmailView.Text = "per@home.example";
                invite.RoleSpinner.SetSelection(1);
                invite.SendView.PerformClick();
            }
            new ProfilePreferences().IsZoneMode = true; // as the login sets it for a user with a residence

            Invite();
            // After sending, the invite view closes and Access is on top again.
            Assert.True(HostEnvironment.RunUntil(() => Container.GetChildAt(Container.ChildCount - 1) is AccessView));
            Assert.Contains(_activity.GetString(Resource.String.InviteMessageSent), HostEnvironment.Toasts);
            Assert.Contains(Tree(Open<AccessView>(Resource.Id.nav_access).UserList).OfType<TextView>(), t => t.Text == "per@home.example");

            // The same address a second time must bring up the duplicate warning instead of a
            // toast.
            Invite();
            var warning = _activity.GetString(Resource.String.DuplicateInviteMessage);
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.Dialogs.OfType<AlertDialog>().Any(d => d.IsShowing && d.Message == warning)));
        }

        [Fact]
        public void PendingInvitationDeletedInAccessLeavesTheService()
        {
            var webClient = new Veltelio.WebClient(_service.Host);
            // Made straight through the web client, so the invitation exists before Access is
            // opened and is listed there.
            webClient.CreateUserInvitationAsync(ProjectData.Global.Token, ProjectData.Global.Project.Id, new CreateProjectInvitationRequest { EMail = "per@home.example", Role = ProjectRole.User }).GetAwaiter().GetResult();
            var view = Open<AccessView>(Resource.Id.nav_access);
            // Single: exactly one row may show the address.
            var row = Enumerable.Range(0, view.UserList.GetAdapter().ItemCount).Select(i => view.UserList.FindViewHolderForAdapterPosition(i).ItemView)
                .Single(v => Tree(v).OfType<TextView>().Any(t => t.Text == "per@home.example"));

            // A long click asks whether to delete; the positive button of the last dialog showing
            // confirms it.
            row.PerformLongClick();
            ((AlertDialog)HostEnvironment.Dialogs.Last(d => d.IsShowing)).ClickButton(DialogButtonType.Positive);

            // One row stays: the user who is not the deleted invitation.
            Assert.True(HostEnvironment.RunUntil(() => view.UserList.GetAdapter().ItemCount == 1));
            // The service itself must hold no invitations afterwards, not only the list.
            Assert.Empty(webClient.GetUserInvitationsAsync(ProjectData.Global.Token, ProjectData.Global.Project).GetAwaiter().GetResult());
        }

        private AccessDetailsView OpenAccessDetails()
        {
            // Opens the details of the first user in the list.
            Open<AccessView>(Resource.Id.nav_access).UserList.FindViewHolderForAdapterPosition(0).ItemView.PerformClick();
            var view = Top<AccessDetailsView>();
            HostEnvironment.RunPending();
            return view;
        }

        [Fact]
        public void ZoneAccessTakenAwayInAccessDetailsIsShownOnReopening()
        {
            var view = OpenAccessDetails();
            // Only the third switch is turned off; Exit then saves the change.
            Tree(view.AccessesList).OfType<CompoundButton>().ElementAt(2).Checked = false; // Living room

            view.ExitButton.PerformClick();

            Assert.True(HostEnvironment.RunUntil(() => Container.GetChildAt(Container.ChildCount - 1) is AccessView));
            var switches = Tree(OpenAccessDetails().AccessesList).OfType<CompoundButton>().ToList();
            Assert.False(switches[2].Checked);
            // The fourth switch staying on shows that only the chosen zone changed.
            Assert.True(switches[3].Checked);
        }

        [Fact]
        public void SettingsSavedAreKeptAndShownOnReopening()
        {
            var view = Open<SettingsView>(Resource.Id.nav_settings);
            view.BackToHomeSwitch.Checked = true;
            view.KioskSwitch.Checked = true;

            view.SaveButton.PerformClick();

            Assert.True(HostEnvironment.RunUntil(() => !view.SaveButton.Enabled));
            // Both switches must be saved to the app's preferences, not just shown.
            Assert.True(ApplicationPreferences.GetBackToHome() && ApplicationPreferences.GetKioskMode());
            var again = Open<SettingsView>(Resource.Id.nav_settings);
            Assert.True(again.BackToHomeSwitch.Checked && again.KioskSwitch.Checked);
        }

        [Fact]
        public void AdaptiveHeatingSavedInSettingsReachesTheProjectsPreferences()
        {
            var view = Open<SettingsView>(Resource.Id.nav_settings);
            view.AdaptiveHeatingSwitch.Checked = true;

            view.SaveButton.PerformClick();

            Assert.True(HostEnvironment.RunUntil(() =>
            {
                // A new client and a fresh project on each try, because the save reaches the
                // service asynchronously and RunUntil repeats this check until it holds.
                var webClient = new Veltelio.WebClient(_service.Host);
                var project = webClient.GetProjectsAsync(ProjectData.Global.Token, "self").GetAwaiter().GetResult().Single();
                webClient.GetProjectDetailsAsync(ProjectData.Global.Token, project).GetAwaiter().GetResult();
                return project.Preferences.AdaptiveHeatingEnabled;
            }));
        }

        [Fact]
        public void ChosenThemeIsAppliedToTheReloadedScreen()
        {
            var view = Open<ThemeSettingsView>(Resource.Id.nav_theme);
            HostEnvironment.RunPending();
            // The third theme row; the test expects it to be LightGreen.
            Row(view.ThemesList, 2).PerformClick();

            view.SaveButton.PerformClick();

            // Saving a theme re-creates the main screen, so a new AutomationActivity, different
            // from _activity, must become current.
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is AutomationActivity screen && screen != _activity));
            Assert.Equal(ThemeColor.LightGreen, ((AutomationActivity)HostEnvironment.CurrentActivity).ThemeHelper.GetThemeColorEnum());
        }

        [Fact]
        public void SupportTicketIsSentAndAnswered()
        {
            Open<HelpView>(Resource.Id.nav_help).ContactSupportText.PerformClick();
            var support = Top<SupportView>();
            support.SubjectTextInput.Text = "Lights";
            support.MessageTextInput.Text = "The hall light blinks.";
            // Sending is held back until the user's email is in the preferences.
            Assert.True(HostEnvironment.RunUntil(() => new ProfilePreferences().EmailAddress != null)); // the user's details have come in

            support.SendButton.PerformClick();

            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.Toasts.Contains(_activity.GetString(Resource.String.support_caption_success))));
            // One ticket sent makes the count 1 in the preferences.
            Assert.Equal(1, new ProfilePreferences().SupportTicketsCount);
        }

        [Fact]
        public void FavouriteTileChosenInTilesIsShownOnTheHome()
        {
            // Adds a favourite tile: a zone, then one of its tiles.
            Open<TilesView>(Resource.Id.nav_tiles).AddButtonContainer.PerformClick();
            var zones = Top<TileZonesView>();
            HostEnvironment.RunPending();
            Row(zones.ZoneList, 2).PerformClick(); // Living room
            var tiles = Top<TileZoneTilesView>();
            HostEnvironment.RunPending();
            Row(tiles.TileList, 2).PerformClick(); // its light scenes

            tiles.NextButton.PerformClick();
            // Next returns to the tiles list alone, with the zone and tile views taken off the
            // container.
            Assert.True(HostEnvironment.RunUntil(() => Container.ChildCount == 1 && Container.GetChildAt(0) is TilesView));
            // Back closes the drawer view, so the home grid is shown.
            HostEnvironment.Back();

            Assert.True(HostEnvironment.RunUntil(() => Tree(Grid).OfType<CustomLightScenesView>().Any()));
        }

        [Fact]
        public void UserManualFromHelpOpensTheIntroduction()
        {
            Open<HelpView>(Resource.Id.nav_help).UserManualText.PerformClick();

            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is IntroductionActivity));
            Assert.True(HostEnvironment.CurrentActivity.Intent.GetBooleanExtra("isFromHelp", false));
        }

        [Fact]
        public void MacroTileMadeInTilesRunsItsMacroFromTheHome()
        {
            // The first row of the tiles list starts a macro tile.
            Row(Open<TilesView>(Resource.Id.nav_tiles).TileList, 0).PerformClick(); // the macro tile
            var macros = Top<TileMacrosView>();
            HostEnvironment.RunPending();
            macros.TitleTextInput.Text = "Evening";
            macros.NextButton.PerformClick();
            var zones = Top<TileZonesView>();
            HostEnvironment.RunPending();
            Row(zones.ZoneList, 0).PerformClick();
            var tiles = Top<TileZoneTilesView>();
            HostEnvironment.RunPending();
            Row(tiles.TileList, 0).PerformClick(); // Good night
            tiles.NextButton.PerformClick();
            // Finishing the zone step leaves the macro view above the tiles list, so two Backs
            // lead home.
            Assert.True(HostEnvironment.RunUntil(() => Container.ChildCount == 2 && Container.GetChildAt(1) is TileMacrosView));
            HostEnvironment.Back();
            HostEnvironment.Back();

            Assert.True(HostEnvironment.RunUntil(() => Tree(Grid).OfType<TextView>().Any(t => t.Text == "Evening")));
            var tile = Tree(Grid).OfType<MacroView>().Single(m => Tree(m).OfType<TextView>().Any(t => t.Text == "Evening"));
            // The click is sent over the controller link, so the test waits for the primary
            // controller client to be connected first.
            Assert.True(HostEnvironment.RunUntil(() => AppData.Global.Client?.PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected));
            Tree(tile).OfType<VerticalButtonView>().First().PerformClick();

            // Received is read under a lock on itself; the test looks for a line starting with
            // x_act 2071.
            Assert.True(HostEnvironment.RunUntil(() => { lock (_controller.Received) return _controller.Received.Any(l => l.StartsWith("x_act 2071")); }));
        }

        [Fact]
        public void PrivacyPolicyFromAboutShowsTheServicesDocument()
        {
            Open<AboutView>(Resource.Id.nav_about).PrivacyText.PerformClick();
            var view = Top<PrivacyPolicyView>();

            // The text comes from the service's privacy document, so this phrase shows it was
            // loaded.
            Assert.True(HostEnvironment.RunUntil(() => view.PrivacyPolicyText.Text.Contains("used only to run your home")));
        }

        [Fact]
        public void EquipmentsListTheDevicesBatteries()
        {
            var view = Open<EquipmentsView>(Resource.Id.nav_equipments);
            HostEnvironment.RunPending();

            var texts = Tree(view.EquipmentLists).OfType<TextView>().Select(t => t.Text).ToList();
            Assert.Contains("Back door sensor", texts);
            // The battery level is shown with a space before the percent sign.
            Assert.Contains("35 %", texts);
        }

        private DevicesView OpenDevices()
        {
            var view = Open<DevicesView>(Resource.Id.nav_devices);
            // Living room is the zone of the one media device in the setup, so seeing it means the
            // list has loaded.
            Assert.True(HostEnvironment.RunUntil(() => Tree(view.MusicDeviceList).OfType<TextView>().Any(t => t.Text == "Living room")));
            return view;
        }

        /// <summary>
        /// Read from the service on each call, so it shows what was saved, not what the app holds.
        /// </summary>
        private MediaDeviceDto[] MediaDevices() =>
            new Veltelio.WebClient(_service.Host).GetProjectSetupAsync(ProjectData.Global.Token, ProjectData.Global.Project).GetAwaiter().GetResult().MediaDevices.ToArray();

        [Fact]
        public void MediaDeviceMovedToAnotherZoneWithAChannelIsSavedInTheSetup()
        {
            Row(OpenDevices().MusicDeviceList, 0).PerformClick();
            var zones = Top<DeviceZonesView>();
            HostEnvironment.RunPending();
            // Kitchen is the fourth zone row (index 3).
            Row(zones.ZoneList, 3).PerformClick(); // Kitchen
            zones.NextButton.PerformClick();
            var channels = Top<DeviceChannelsView>();
            Assert.True(HostEnvironment.RunUntil(() => channels.ChannelList.GetAdapter().ItemCount > 0));
            // The first channel offered, NRK P1 by the check below.
            Row(channels.ChannelList, 0).PerformClick();

            channels.NextButton.PerformClick();

            // Finishing leaves the devices list alone in the container.
            Assert.True(HostEnvironment.RunUntil(() => Container.ChildCount == 1 && Container.GetChildAt(0) is DevicesView));
            var device = MediaDevices().Single();
            // The setup still has one device, now in Kitchen with that single channel.
            Assert.Equal(("Kitchen", "NRK P1"), (ProjectData.Global.Project.Zones[device.ZoneId].Name, device.Channels.Single().Name));
        }

        [Fact]
        public void ChannelSearchThatFailsLeavesTheChannelList()
        {
            Row(OpenDevices().MusicDeviceList, 0).PerformClick();
            var zones = Top<DeviceZonesView>();
            HostEnvironment.RunPending();
            Row(zones.ZoneList, 3).PerformClick();
            zones.NextButton.PerformClick();
            var channels = Top<DeviceChannelsView>();
            Assert.True(HostEnvironment.RunUntil(() => channels.ChannelList.GetAdapter().ItemCount > 0));

            // Closing the service makes the search's request fail.
            _service.Dispose(); // the network is gone
            channels.ChannelSearchTextInput.Text = "nrk";

            // RunUntil with a condition that is never true runs the queued work for the full 2
            // seconds, giving the failing search time to finish.
            HostEnvironment.RunUntil(() => false, 2000);
            // The channels found before the failure must still be listed.
            Assert.True(channels.ChannelList.GetAdapter().ItemCount > 0);
        }

        [Fact]
        public void SonosFoundByTheControllerIsAddedToAZone()
        {
            // Sonos speakers are found through the controller, so the test waits for the local
            // connection first.
            Assert.True(HostEnvironment.RunUntil(() => AppData.Global.Client.ConnectionLastState == MultiplexingClientConnectionState.ConnectedLocal));
            OpenDevices().AddButtonContainer.PerformClick();
            var types = Top<DeviceTypesView>();
            HostEnvironment.RunPending();
            Row(types.MediaDeviceTypeList, 0).PerformClick();
            var sonos = Top<SonosDevicesView>();
            Assert.True(HostEnvironment.RunUntil(() => sonos.DeviceList.GetAdapter().ItemCount == 1)); // the one not in the setup yet
            Row(sonos.DeviceList, 0).PerformClick();
            sonos.NextButton.PerformClick();
            var zones = Top<DeviceZonesView>();
            HostEnvironment.RunPending();
            Row(zones.ZoneList, 3).PerformClick(); // Kitchen
            zones.NextButton.PerformClick();

            var channels = Top<DeviceChannelsView>();
            Assert.True(HostEnvironment.RunUntil(() => channels.ChannelList.GetAdapter().ItemCount > 0));

            // No channel is picked; Next still adds the device.
            channels.NextButton.PerformClick();

            Assert.True(HostEnvironment.RunUntil(() => Container.ChildCount == 1 && Container.GetChildAt(0) is DevicesView));
            // The new speaker is added after the one already in Living room, so the setup lists
            // them in this order.
            Assert.Equal(new[] { "Living room", "Kitchen" }, MediaDevices().Select(d => ProjectData.Global.Project.Zones[d.ZoneId].Name));
        }

        /// <summary>
        /// Returns how many speakers the Sonos view lists; the wait is not asserted, so it returns
        /// 0 when none come up in time.
        /// </summary>
        private int SonosOffered(DevicesView devices)
        {
            devices.AddButtonContainer.PerformClick();
            HostEnvironment.RunPending();
            Row(Top<DeviceTypesView>().MediaDeviceTypeList, 0).PerformClick();
            var sonos = Top<SonosDevicesView>();
            HostEnvironment.RunUntil(() => sonos.DeviceList.GetAdapter().ItemCount > 0);
            return sonos.DeviceList.GetAdapter().ItemCount;
        }

        [Fact]
        public void MediaDeviceDeletedFromDevicesLeavesTheSetup()
        {
            Assert.True(HostEnvironment.RunUntil(() => AppData.Global.Client.ConnectionLastState == MultiplexingClientConnectionState.ConnectedLocal));
            Assert.Equal(1, SonosOffered(OpenDevices())); // the speaker not in the setup
            // SonosOffered left the Sonos view on top, so Devices is opened again to reach its
            // list.
            var row = Row(OpenDevices().MusicDeviceList, 0);
            Assert.Single(MediaDevices());
            row.Pressed = true; // held for more than half a second
            // The up event's time of 600 against a down time of 0 makes the touch a long press,
            // which asks to delete.
            row.PerformTouch(MotionEvent.Obtain(0, 600, MotionEventActions.Up, 0, 0, 0));
            ((AlertDialog)HostEnvironment.Dialogs.Last(d => d.IsShowing)).ClickButton(DialogButtonType.Positive);

            Assert.True(HostEnvironment.RunUntil(() => MediaDevices().Length == 0));
            // After the delete the devices list is on top again, and the removed speaker is
            // offered as well as the other one.
            Assert.Equal(2, SonosOffered(Top<DevicesView>())); // the deleted one is offered again
        }

        public void Dispose()
        {
            // The app is stopped, with its controller link closed, before the servers it talks to
            // are closed.
            StopApp();
            ProjectData.Global.HasToWaitForNewProfile = false; // a project preference saved waits for a new profile that no test sends
            _controller.Dispose();
            _service.Dispose();
        }
    }
}
