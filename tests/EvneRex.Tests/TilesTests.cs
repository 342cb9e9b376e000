/*
 * Drives the app's main screen the way a person would and checks each command against the objects
 * held by a ControllerServer. The constructor starts the app host, then the server on the
 * controller port, then loads the project through ControllerLink and opens the main screen.
 * Dispose stops the app and then the server, and xUnit builds a new instance for every fact, so
 * each fact starts from fresh state. Every test follows the same path through the helpers:
 * OpenZone selects a zone, Answered waits for the controller's replies, Tile and Tree find views,
 * OpenModal opens a tile's modal, and Reaches polls the server's stored values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using StandIn.Server;
using Veltelio;
using Xunit;
using static EvneRex.Tests.AppHost;

namespace EvneRex.Tests
{
    // The main screen's tiles worked as a person does: a zone opened through the zones menu, a tile's
    // buttons, switches and sliders and its modal view; each command is checked on the controller
    // stand-in's objects, once the controller has answered the tile's objects.
    [Collection("controller link")]
    public sealed class TilesTests : IDisposable
    {
        /// <summary>
        /// Its Data.Objects hold the values the app has written. Reaches and the Enabled checks
        /// read them, and Dispose releases the server.
        /// </summary>
        private readonly ControllerServer _controller;
        /// <summary>
        /// The main screen that the constructor opens. The zones menu, the decor view searched for
        /// modals and the localized strings are all looked up through it.
        /// </summary>
        private readonly AutomationActivity _activity;

        /// <summary>
        /// The order matters: the host must be started before the server and the project load, and
        /// the screen is opened only after the load returns its token and project.
        /// </summary>
        public TilesTests()
        {
            StartApp("tiles");
            _controller = ControllerServer.Start("localhost", ControllerLink.DataDirectory, null, new[] { ControllerServer.ControllerPort }, new int[0]);
            // A constructor cannot await, so the load is blocked on here.
            var (token, project) = ControllerLink.LoadProjectAsync().GetAwaiter().GetResult();
            _activity = OpenMainScreen(token, project);
        }

        /// <summary>
        /// Read again on every use, so it follows the grid shown after each OpenZone. It is null
        /// while the current activity is not an AutomationActivity.
        /// </summary>
        private static GridLayout Grid => (HostEnvironment.CurrentActivity as AutomationActivity)?.FindViewById<GridLayout>(Resource.Id.zone_grid);

        /// <summary>
        /// A view counts as shown only when it and every View ancestor are Visible. The recursion
        /// stops at the first parent that is not a View. For example, a Visible slider inside a
        /// Gone container is not shown, which is how the tests skip hidden duplicates.
        /// </summary>
        private static bool Shown(View view) => view.Visibility == ViewStates.Visible && (!(view.Parent is View parent) || Shown(parent));

        /// <summary>
        /// Single throws unless exactly one view of type T is in the current grid, so a zone
        /// holding two tiles of one type would fail here.
        /// </summary>
        private T Tile<T>() where T : View => Tree(Grid).OfType<T>().Single();

        private void OpenZone(string name)
        {
            var menu = _activity.FindViewById<ViewGroup>(Resource.Id.zones_menu);
            // A menu entry is matched by its TextView text, and the click goes to its Container
            // child rather than to the entry itself. First throws when no entry carries the name.
            Enumerable.Range(0, menu.ChildCount).Select(menu.GetChildAt).First(v => v.FindViewById<TextView>(Resource.Id.TextView).Text == name)
                .FindViewById(Resource.Id.Container).PerformClick();
            // Lets the queued work of the zone switch run before anything reads Grid.
            HostEnvironment.RunPending();
        }

        /// <summary>Waits until the controller has answered these objects, as before a person's tap.</summary>
        private static void Answered(params int[] ids)
        {
            // HasFlag accepts Received alongside any other flags. The indexer throws for an id the
            // project lacks, and the assert fails when RunUntil gives up.
            Assert.True(HostEnvironment.RunUntil(() => ids.All(id => ProjectData.Global.Project.ControllerObjects[id].DataState.HasFlag(ControllerObjectDataState.Received))));
            // Once the answers are in, the UI updates they queued are run, so later taps see the
            // received values.
            HostEnvironment.RunPending();
        }

        /// <summary>
        /// Values are joined with single spaces and compared as text, so stored values 80, 40, 25
        /// and 0 match "80 40 25 0". Single throws if the id is absent or appears twice.
        /// </summary>
        private bool Reaches(int id, string values) => HostEnvironment.RunUntil(() => string.Join(" ", _controller.Data.Objects.Single(o => o.Id == id).Values) == values);

        /// <summary>The tile's card settings opens its modal view.</summary>
        private View OpenModal(View tile)
        {
            // The modal opens from the tile's only card_settings view.
            Tree(tile).Single(v => v.Id == Resource.Id.card_settings).PerformClick();
            // The modal is built asynchronously, so the test waits for it and then looks it up
            // again.
            Assert.True(HostEnvironment.RunUntil(() => ModalOf(tile.GetType()) != null));
            return ModalOf(tile.GetType());
        }

        /// <summary>
        /// The modal type's name is the tile type's name with every "View" replaced by "ModalView",
        /// so LightingView maps to LightingModalView. The whole decor view is searched because the
        /// modal is not inside the tile, and only a shown match counts.
        /// </summary>
        private View ModalOf(Type tileType) =>
            Tree(_activity.Window.DecorView).FirstOrDefault(v => v.GetType().Name == tileType.Name.Replace("View", "ModalView") && Shown(v));

        [Fact]
        public void LightsTileDimsAndSwitchesTheRoomsLights()
        {
            OpenZone("Living room");
            Answered(102, 103);
            var tile = Tile<EvneRex.Views.LightingCollectionView>();

            // A tile can hold several sliders and switches with the same ids, so only the visible
            // one is used.
            Tree(tile).OfType<SeekBar>().First(s => s.Id == Resource.Id.lightSlider && Shown(s)).PerformSeek(70);
            Tree(tile).OfType<CompoundButton>().First(s => s.Id == Resource.Id.lightSwitch && Shown(s)).PerformClick();

            // Object 102 takes the seek's 70, and object 103 takes "0.0" after the switch click.
            Assert.True(Reaches(102, "70"));
            Assert.True(Reaches(103, "0.0"));
            Assert.True(HostEnvironment.RunUntil(() => Tree(tile).OfType<TextView>().Any(t => t.Id == Resource.Id.lightPercentage && t.Text == "70%")));
        }

        [Fact]
        public void LightModeTileSetsTheModeAndItsModalMovesTheLightAndEditsAScene()
        {
            OpenZone("Kitchen");
            Answered(121);
            var tile = Tile<LightingView>();
            // ElementAt(1) is the second view with id button, in the order Tree yields them.
            Tree(tile).Where(v => v.Id == Resource.Id.button).ElementAt(1).PerformClick();
            Assert.True(Reaches(121, "3.0"));
            Assert.True(HostEnvironment.RunUntil(() => tile.FindViewById<TextView>(Resource.Id.LightsModusText).Text == "Dimmed"));

            var modal = OpenModal(tile);
            // The modal's own objects are answered only after it opens, so the test waits again
            // here.
            Answered(122, 124);
            Assert.Equal("60%", modal.FindViewById<TextView>(Resource.Id.lightPercentage).Text); // the room's own mode shows the live level
            modal.FindViewById<SeekBar>(Resource.Id.lightSlider).PerformSeek(55);
            Assert.True(Reaches(122, "55"));
            // Picks the fourth roomList entry, and the percentage label follows it to "10%".
            modal.FindViewById<Spinner>(Resource.Id.roomList).SetSelection(3);
            HostEnvironment.RunPending();
            Assert.Equal("10%", modal.FindViewById<TextView>(Resource.Id.lightPercentage).Text);
            modal.FindViewById<SeekBar>(Resource.Id.lightSlider).PerformSeek(25);

            // The seek's 25 lands in object 124's stored list rather than in 122.
            Assert.True(Reaches(124, "80 40 25 0"));
            modal.FindViewById<Spinner>(Resource.Id.roomList).SetSelection(0); // discard: the slider moves the light again
            HostEnvironment.RunPending();
            modal.FindViewById<SeekBar>(Resource.Id.lightSlider).PerformSeek(35);
            Assert.True(Reaches(122, "35"));
        }

        [Fact]
        public void LightModalSwitchEditsTheChosenSceneWhenARoomLacksASaveAction()
        {
            // The shared project is changed before OpenZone builds the zone's tiles, so the tile
            // and its modal are made from the altered object 101.
            var modus = (RoomLightModus)ProjectData.Global.Project.ControllerObjects[101];
            modus.CustomLightScenes.Clear(); // without custom scenes the room has the light mode tile
            modus.SaveDimmedAction = null;
            OpenZone("Living room");
            Answered(101, 103);
            var modal = OpenModal(Tile<LightingView>());
            Answered(104);
            var spinner = modal.FindViewById<Spinner>(Resource.Id.roomList);
            // The lamp switch is found once and reused after each spinner change.
            var lamp = Tree(modal).OfType<CompoundButton>().First(s => s.Id == Resource.Id.lightSwitch && Shown(s));

            spinner.SetSelection(3); // "Away": no dimmed entry before it; its stored lamp value 0 shows off while the lamp is on
            HostEnvironment.RunPending();
            Assert.False(lamp.Checked);
            lamp.PerformClick();
            // The click edits object 124's list with the lamp value shown as the last element,
            // while 103 is left to the later click.
            Assert.True(Reaches(104, "80 40 10 1"));

            spinner.SetSelection(0); // discard: the switch turns the lamp itself
            HostEnvironment.RunPending();
            lamp.PerformClick();
            Assert.True(Reaches(103, "0.0"));
        }

        [Fact]
        public async Task RoomChartShowsItsDayAndItsModalTabsFollowTheChosenPeriod()
        {
            // Charts need a licence that runs: once the main screen has read it, the test renews it as the
            // subscription view does, billing set paid by its own call, and the app reads it again.
            Assert.True(HostEnvironment.RunUntil(() => new ProfilePreferences().GetSubscriptions() != "", 10000));
            // A separate StandInServer with its own host; the using block disposes it once the
            // renewal and the expiry read are done.
            using (var service = StandInServer.StartOwn())
            {
                service.SetBillingPaid(true);
                // Logs in against that separate host, not against the main screen's server.
                var token = await StandInServer.LoginAsync(host: service.Host);
                var webClient = new WebClient(service.Host);
                await webClient.AddSubscriptionAsync(token, ProjectData.Global.Project.Id, "year");
                // Reads the expiry time into the shared project object, which the app then uses
                // when drawing the charts.
                await webClient.GetProjectLicenseExpireTimeAsync(token, ProjectData.Global.Project);
            }
            OpenZone("Living room");

            // the day's metrics came and are shown (in the zone's tile as it stands by then)
            Assert.True(HostEnvironment.RunUntil(() => Tree(Tile<ChartsView>()).Single(v => v.Id == Resource.Id.progress).Visibility == ViewStates.Gone, 10000));

            // its modal: a step back on the day, the week's tab, a redraw of the list, the day's tab again
            Tree(Tile<ChartsView>()).Single(v => v.Id == Resource.Id.card_settings).PerformClick();
            HostEnvironment.RunPending();
            // The tile and its modal are both ChartsView, so ModalOf's name mapping cannot find
            // this modal. It is picked by IsModal together with Shown.
            var modal = Tree(_activity.Window.DecorView).OfType<ChartsView>().Single(c => c.IsModal && Shown(c));
            // A local function that re-reads the tabs container on every call, so it still works
            // after the list is redrawn.
            ViewGroup Tab(int i) => (ViewGroup)((ViewGroup)Tree(modal).Single(v => v.Id == Resource.Id.tabs_container)).GetChildAt(i);
            bool Highlighted(int i) => Tab(i).GetChildAt(0).Visibility == ViewStates.Visible; // its arrows
            Tab(0).GetChildAt(0).PerformClick();
            Tab(1).GetChildAt(1).PerformClick();
            modal.ChartListAdapter.NotifyDataSetChanged();
            // The redraw must leave exactly three tabs.
            Assert.Equal(3, ((ViewGroup)Tree(modal).Single(v => v.Id == Resource.Id.tabs_container)).ChildCount);
            Assert.True(Highlighted(1) && !Highlighted(0));
            Tab(0).GetChildAt(1).PerformClick();
            Assert.True(Highlighted(0) && !Highlighted(1));
        }

        [Fact]
        public void LightScheduleGetsANewRuleAndIsSwitchedOff()
        {
            OpenZone("Kitchen");
            Answered(121);
            var modal = OpenModal(Tile<LightingView>());
            Answered(125);
            // The second modalMenu entry opens the schedule page.
            Tree(modal).Where(v => v.Id == Resource.Id.modalMenu).ElementAt(1).PerformClick();
            var schedule = Tree(modal).OfType<EvneRex.Views.ManagementView>().Single();
            schedule.FindViewById(Resource.Id.AddButton).PerformClick();
            HostEnvironment.RunPending();
            // The rule editor opens outside the modal, so the decor view is searched, and
            // Single(Shown) demands exactly one visible editor.
            var rule = Tree(_activity.Window.DecorView).OfType<HeatingModalAddSchedulerView>().Single(Shown);
            rule.FindViewById<TimePicker>(Resource.Id.TimePickerView).Hour = 18;
            rule.FindViewById<TimePicker>(Resource.Id.TimePickerView).Minute = 30;
            // Clicks the second circle in the editor's tree order.
            Tree(rule).Where(v => v.Id == Resource.Id.circle).ElementAt(1).PerformClick();
            rule.FindViewById(Resource.Id.SaveButton).PerformClick();

            Assert.True(Reaches(125, "7 7F1A421 7F45631 0 0"));
            // After the save the Monday row must hold two CircleButtonView views.
            Assert.True(HostEnvironment.RunUntil(() => Tree(schedule.FindViewById(Resource.Id.MondayContainer)).OfType<EvneRex.Views.CircleButtonView>().Count() == 2));
            schedule.FindViewById(Resource.Id.ManagmentSwitch).PerformClick();
            // Switching the schedule off clears Enabled on the server's object 125; its values are
            // not checked.
            Assert.True(HostEnvironment.RunUntil(() => !_controller.Data.Objects.Single(o => o.Id == 125).Enabled));
        }

        [Fact]
        public void HeatingTileSetsTheModeAndItsModalTheComfortTemperature()
        {
            OpenZone("Living room");
            Answered(201, 202);
            var tile = Tile<HeatingView>();
            Tree(tile).Where(v => v.Id == Resource.Id.button).ElementAt(1).PerformClick();
            Assert.True(Reaches(202, "2.0"));

            var modal = OpenModal(tile);
            Answered(203);
            var comfort = Tree(modal).OfType<SeekBar>().First(v => v.Id == Resource.Id.control);
            // Moves the comfort slider two steps above its current position. The expected 23 in
            // object 203 and in the "23.0°C" label come from that move.
            comfort.PerformSeek(comfort.Progress + 2);

            Assert.True(Reaches(203, "23 19 8"));
            Assert.Equal("23.0°C", ((ViewGroup)comfort.Parent).FindViewById<TextView>(Resource.Id.percent).Text);
        }

        [Fact]
        public void HeatPumpTileSetsTheSceneAndTemperatureAndItsModalSavesThePreset()
        {
            OpenZone("Living room");
            Answered(301);
            var tile = Tile<HeatingPumpView>();
            tile.FindViewById(Resource.Id.heating_pump_saving_button).PerformClick();
            Assert.True(Reaches(301, "2.0"));
            // Object 304 is awaited only after the saving button, before the temperature controls
            // are used.
            Answered(304);
            tile.FindViewById(Resource.Id.heating_pump_temperature_button).PerformClick();
            // A seek to 7 on the circular bar must show "23°" and write 23 as the first of 304's
            // values.
            tile.FindViewById<CircularSeekBar>(Resource.Id.automation_heating_seekbar).PerformSeek(7);
            Assert.Equal("23°", tile.FindViewById<TextView>(Resource.Id.automation_heating_temperature).Text);
            Assert.True(Reaches(304, "23 16 30"));

            var modal = OpenModal(tile);
            Answered(304, 305, 306, 307);
            // Header, level, cooling and slider are set before save, and the three objects are
            // checked only after it.
            modal.FindViewById(Resource.Id.comfort_header_container).PerformClick();
            modal.FindViewById(Resource.Id.high_button).PerformClick();
            modal.FindViewById(Resource.Id.cooling_container).PerformClick();
            modal.FindViewById<SeekBar>(Resource.Id.temperature_slider).PerformSeek(8);
            modal.FindViewById(Resource.Id.save_button).PerformClick();

            Assert.Equal("24°", modal.FindViewById<TextView>(Resource.Id.temperature).Text);
            Assert.True(Reaches(305, "24 19"));
            Assert.True(Reaches(306, "3 2"));
            Assert.True(Reaches(307, "1 2"));
        }

        [Fact]
        public void BlindsTileClosesAndItsModalSetsTheLightSensor()
        {
            OpenZone("Living room");
            Answered(401);
            var tile = Tile<BlindsView>();
            tile.FindViewById(Resource.Id.closeButton).PerformClick();
            Assert.True(Reaches(401, "1.0"));

            var modal = OpenModal(tile);
            // The third modalMenu entry opens the light-sensor page, whose objects are awaited
            // next.
            Tree(modal).Where(v => v.Id == Resource.Id.modalMenu).ElementAt(2).PerformClick();
            Answered(404, 405);
            modal.FindViewById<CompoundButton>(Resource.Id.view_lightsensor_switch).PerformClick();
            // The limit is typed as text and sent only by the save button, while the switch click
            // alone writes object 405.
            modal.FindViewById<EditText>(Resource.Id.view_lightsensor_current_limit_value).Text = "4000";
            modal.FindViewById(Resource.Id.view_lightsensor_current_limit_save_btn).PerformClick();

            Assert.True(Reaches(405, "0"));
            Assert.True(Reaches(404, "4000"));
        }

        /// <summary>A new 18:00 rule of the named mode, added through the tile's modal's schedule page.</summary>
        private void AddScheduleRule(View tile, int schedulerId, int modeTitle)
        {
            // Each call opens, edits and closes one tile's modal, so calls can follow one another.
            var modal = OpenModal(tile);
            Answered(schedulerId);
            Tree(modal).Where(v => v.Id == Resource.Id.modalMenu).ElementAt(1).PerformClick();
            Tree(modal).OfType<EvneRex.Views.ManagementView>().Single().FindViewById(Resource.Id.AddButton).PerformClick();
            HostEnvironment.RunPending();
            var rule = Tree(_activity.Window.DecorView).OfType<HeatingModalAddSchedulerView>().Single(Shown);
            // Only the hour is set, and the minute stays at the picker's value.
            rule.FindViewById<TimePicker>(Resource.Id.TimePickerView).Hour = 18;
            // The mode row is found by its localized title from GetString, and the circle in the
            // same parent row picks it. Single throws if no row, or more than one, carries that
            // title.
            var mode = Tree(rule).OfType<TextView>().Single(t => t.Id == Resource.Id.modusText && t.Text == _activity.GetString(modeTitle));
            ((View)mode.Parent).FindViewById(Resource.Id.circle).PerformClick();
            rule.FindViewById(Resource.Id.SaveButton).PerformClick();
            // Closing the modal lets the next call open another tile's modal without two shown at
            // once.
            modal.FindViewById(Resource.Id.modalExit).PerformClick();
            HostEnvironment.RunPending();
        }

        [Fact]
        public void ScheduleRulesKeepThePickedMode()
        {
            OpenZone("Living room");
            // Objects 201 and 401 belong to the heating and blinds tiles, whose modals the rules
            // are added through.
            Answered(201, 401);

            AddScheduleRule(Tile<BlindsView>(), 406, Resource.String.blinds_open_button);
            AddScheduleRule(Tile<HeatingView>(), 204, Resource.String.comfort_button);

            Assert.True(Reaches(406, "7 7F1A401 7F43801")); // 18:00, every day, open
            Assert.True(Reaches(204, "7 7F1A411 7F43811 0")); // 18:00, every day, comfort
        }

        [Fact]
        public void RadioTilePlaysTheChannelAndSetsTheVolume()
        {
            OpenZone("Living room");
            Answered(1001, 1003);
            var tile = Tile<EvneRex.Views.RadioView>();

            tile.FindViewById(Resource.Id.radio_button_play).PerformClick();
            tile.FindViewById<SeekBar>(Resource.Id.radio_progressbar_volume).PerformSeek(35);

            // The play click writes 1001 and 1002, and the seek writes its 35 to 1003.
            Assert.True(Reaches(1001, "1.0"));
            Assert.True(Reaches(1002, "0.0"));
            Assert.True(Reaches(1003, "35"));
            Assert.Equal("Jazz radio", Tree(tile).OfType<TextView>().First(t => t.Id == Resource.Id.radioName).Text);
        }

        [Fact]
        public void AppleTvTileSwitchesTheTvOn()
        {
            OpenZone("Living room");
            // The tile's object 1201 must be answered before the tap.
            Answered(1201);

            Tile<EvneRex.Views.AppleTvView>().FindViewById(Resource.Id.view_tablet_tv_on).PerformClick();

            Assert.True(Reaches(1201, "1.0"));
        }

        [Fact]
        public void HouseTilesRunTheMacroTheHeatingModeAndTheCustomTilesActions()
        {
            // These tiles are on the screen first shown, so no zone is opened.
            Answered(210, 701);
            Tile<EvneRex.Views.MacroView>().FindViewById(Resource.Id.button).PerformClick();
            // The macro button writes object 601, which is not among the objects awaited above.
            Assert.True(Reaches(601, "2.0"));

            // The third button of the heating-mode tile sets object 210 to 4.0.
            Tree(Tile<HeatingmodusView>()).Where(v => v.Id == Resource.Id.button).ElementAt(2).PerformClick();
            Assert.True(Reaches(210, "4.0"));
            var heatingModes = OpenModal(Tile<HeatingmodusView>());
            // Waits until a shown status icon uses the fire drawable.
            Assert.True(HostEnvironment.RunUntil(() => Tree(heatingModes).OfType<ImageView>().Any(v => v.Id == Resource.Id.status && Shown(v) && v.ImageResource == Resource.Drawable.icons8_fire_sign_96))); // the living room's heat relay is on
            // The exit button is looked up inside modal_view.
            heatingModes.FindViewById(Resource.Id.modal_view).FindViewById(Resource.Id.modalExit).PerformClick();

            var custom = Tile<CustomTileView>();
            custom.FindViewById(Resource.Id.switchView_container).PerformClick();
            Assert.True(Reaches(1401, "1.0"));
            // The button inside View_2 drives object 101.
            custom.FindViewById(Resource.Id.View_2).FindViewById(Resource.Id.button).PerformClick();
            Assert.True(Reaches(101, "0.0"));
        }

        [Fact]
        public void HouseModusModalSetsTheZonesLightAndHeatSettings()
        {
            Answered(601);
            var modal = OpenModal(Tile<HousemodusView>());
            Answered(602, 603, 604, 605, 606, 607, 608, 609);

            // Each tab owns two ids that are 2·tab above the base: tab 0 writes 602 and 603, and
            // tab 3 writes 608 and 609.
            for (var tab = 0; tab < 4; tab++) // Home, Night, Away, Vacation: the living room's settings 602/603, 604/605, ...
            {
                Tree(modal).Where(v => v.Id == Resource.Id.mainContainer).ElementAt(tab).PerformClick();
                HostEnvironment.RunPending();
                // Both spinners are set to position 1, and each must write "1" to that tab's pair
                // of objects.
                modal.FindViewById<Spinner>(Resource.Id.spinner).SetSelection(1);
                modal.FindViewById<Spinner>(Resource.Id.housemodusSpinner).SetSelection(1);

                Assert.True(Reaches(602 + 2 * tab, "1"));
                Assert.True(Reaches(603 + 2 * tab, "1"));
            }
        }

        [Fact]
        public void HouseModusModalShowsNoChangeForAZoneWithoutTheModesLightSetting()
        {
            var project = ProjectData.Global.Project;
            // Removing 604 from the zone's list before the modal opens leaves the Night tab
            // without a light setting for the living room.
            project.Zones.Values.Single(z => z.Name == "Living room").ControllerObjects.Remove(project.ControllerObjects[604]); // no Night light setting
            Answered(601);
            var modal = OpenModal(Tile<HousemodusView>());
            Answered(602);

            Tree(modal).Where(v => v.Id == Resource.Id.mainContainer).ElementAt(1).PerformClick();
            HostEnvironment.RunPending();

            Assert.Equal(7, modal.FindViewById<Spinner>(Resource.Id.spinner).SelectedItemPosition); // "No change", not Home's status
        }

        [Fact]
        public void HouseModusModalReopenedAfterTheNightTabLeavesNightsSettingAlone()
        {
            Answered(601);
            var modal = OpenModal(Tile<HousemodusView>());
            Answered(602, 604);
            // Opening the Night tab and leaving is the step whose side effects the test checks.
            Tree(modal).Where(v => v.Id == Resource.Id.mainContainer).ElementAt(1).PerformClick();
            HostEnvironment.RunPending();
            modal.FindViewById(Resource.Id.modalExit).PerformClick();
            modal = OpenModal(Tile<HousemodusView>());
            HostEnvironment.RunPending();
            modal.FindViewById<Spinner>(Resource.Id.spinner).SetSelection(1); // Home's, sent after any stray write

            Assert.True(Reaches(602, "1"));
            // Read once without waiting, the earlier Reaches having already given any write to 604
            // time to arrive.
            Assert.Equal("4.0", string.Join(" ", _controller.Data.Objects.Single(o => o.Id == 604).Values));
        }

        [Fact]
        public void ControlsTileSwitchesTheDelayedOutputAndCarChargerStartsCharging()
        {
            OpenZone("Hall");
            Answered(802, 803);
            // The first StatusView in the grid, and within it the shown switch container.
            Tree(Tree(Grid).OfType<StatusView>().First()).First(v => v.Id == Resource.Id.switchView_container && Shown(v)).PerformClick();
            Assert.True(Reaches(802, "1.0"));
            Assert.True(HostEnvironment.RunUntil(() => Tree(Grid).OfType<TextView>().Any(v => v.Id == Resource.Id.switchView_tv_time && v.Text == "59s" && Shown(v)))); // the delay's countdown

            OpenZone("Garage");
            Answered(901);
            // Switching zones rebuilds the grid, so the charger tile is looked up after
            // OpenZone("Garage").
            var charger = Tile<CarChargerView>();
            charger.FindViewById(Resource.Id.ActionButton).PerformClick();

            Assert.True(Reaches(901, "4.0"));
            Assert.True(HostEnvironment.RunUntil(() => charger.FindViewById<TextView>(Resource.Id.buttonTitle).Text == _activity.GetString(Resource.String.ChargingButtonCharging)));
            // The second argument puts the last power text into the failure message.
            Assert.True(HostEnvironment.RunUntil(() => charger.PowerText.Text == "7.4kW"), charger.PowerText.Text); // 7400 W
        }

        [Fact]
        public void WeatherModalListsTheForecastDays()
        {
            var tile = Tile<WeatherView>();
            // While the list has no adapter, ?. yields null, the comparison is false and the wait
            // goes on.
            Assert.True(HostEnvironment.RunUntil(() => tile.WeatherList.GetAdapter()?.ItemCount > 0));

            var modal = OpenModal(tile);

            // The modal's list must lay out at least two children.
            Assert.True(HostEnvironment.RunUntil(() => ((ViewGroup)Tree(modal).OfType<AndroidX.RecyclerView.Widget.RecyclerView>().Single()).ChildCount >= 2)); // tomorrow and the day after
        }

        public void Dispose()
        {
            // The app is stopped before the server it talks to is disposed.
            StopApp();
            _controller.Dispose();
        }
    }
}
