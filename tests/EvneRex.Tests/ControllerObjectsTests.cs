/*
 * Sends one command to each kind of controller object in the project and waits until the object's
 * new state comes back from the server. xUnit makes a new instance per test, so each test gets its
 * own ControllerLink field, server and client, disposed through IDisposable. The shared collection
 * keeps these tests from running alongside the other link tests. Most objects are subscribed
 * directly with Subscribe<T>(id); the heat pump, macro and tuner are registered first and then
 * their sub-objects are subscribed.
 */
using System;
using Veltelio;
using Xunit;

namespace EvneRex.Tests
{
    /// <summary>
    /// One command per family of tile, on the project's own objects (home.json joins them to their
    /// actions), sent through MultiplexingControllerClient to the stand-in controller and coming
    /// back as the object's new state.
    /// </summary>
    [Collection("controller link")]
    public class ControllerObjectsTests : IDisposable
    {
        readonly ControllerLink _link = new ControllerLink();

        public void Dispose() => _link.Dispose();

        [Fact]
        public void Light_dimmer_takes_its_new_level()
        {
            var dimmer = _link.Subscribe<Dimmer>(102);
            Assert.Equal(40, dimmer.Value);

            dimmer.SetAsync(75).Wait();

            // ImmediateValue reads 75 as soon as the send returns, while Value follows only once
            // the server answers and the Changing flag clears.
            Assert.Equal(75, dimmer.ImmediateValue);
            ControllerLink.Until(() => dimmer.Value == 75 && (dimmer.DataState & ControllerObjectDataState.Changing) == 0);
        }

        [Fact]
        public void Light_schedule_slot_is_written()
        {
            var scheduler = _link.Subscribe<LightScheduler>(105);
            var slot = scheduler.Slots[0];
            // Slot 0 starts at 7:00 in Normal mode, so each field checked afterwards differs from
            // its start value.
            Assert.Equal(TimeSpan.FromHours(7), slot.TimeOfDay);
            Assert.Equal(RoomLightModusType.Normal, slot.RoomLightModusType);

            // Sets the slot to Night on weekends at 22:30; all three fields are then read back
            // from the same slot object.
            scheduler.SetSlotAsync(slot, RoomLightModusType.Night, WeekDays.Saturday | WeekDays.Sunday, new TimeSpan(22, 30, 0), true).Wait();

            ControllerLink.Until(() => slot.RoomLightModusType == RoomLightModusType.Night);
            Assert.Equal(new TimeSpan(22, 30, 0), slot.TimeOfDay);
            Assert.Equal(WeekDays.Saturday | WeekDays.Sunday, slot.WeekDays);
        }

        [Fact]
        public void Heating_settings_take_a_new_comfort_temperature()
        {
            var settings = _link.Subscribe<ThermostatModusSettings>(203);
            Assert.Equal(22, settings.ComfortTemperature);

            settings.SetComfortTemperatureAsync(23.5).Wait();

            ControllerLink.Until(() => settings.ComfortTemperature == 23.5);
            // SavingTemperature still being 19 shows only the comfort value was written.
            Assert.Equal(19, settings.SavingTemperature);
        }

        [Fact]
        public void Heat_pump_preset_takes_its_fan_setting()
        {
            var pump = (HeatingPump)_link.Project.ControllerObjects[301];
            // The pump itself is only registered; its fan memory object is subscribed, and the
            // check converts the raw value at index 1 of that memory back to a fan type.
            _link.Client.RegisterObject(pump);
            _link.Subscribe(pump.HpFanScMemory);

            pump.SetHpFanScActionAsync(HeatingPumpSettingsSceneType.Saving, HeatingPump.GetRawValueFromHeatingPumpFanType(HeatingPumpFanType.High)).Wait();

            ControllerLink.Until(() => HeatingPumpFan.GetHeatingPumpFanTypeFromRawValue(Convert.ToInt32(pump.HpFanScMemory.Values[1])) == HeatingPumpFanType.High);
        }

        [Fact]
        public void Blinds_close()
        {
            var blinds = _link.Subscribe<Blinds>(401);
            Assert.Equal(BlindsModusType.Open, blinds.Status);

            blinds.CloseAsync().Wait();

            ControllerLink.Until(() => blinds.Status == BlindsModusType.Close);
        }

        [Fact]
        public void House_modus_goes_to_vacation()
        {
            var house = _link.Subscribe<HouseModus>(601);
            Assert.Equal(HouseModusType.In, house.ImmediateStatus);

            house.VacationAsync().Wait();

            ControllerLink.Until(() => house.ImmediateStatus == HouseModusType.Vacation);
        }

        [Fact]
        public void Macro_sets_the_rooms_it_names()
        {
            var macro = (MacroControllerObjectAction)_link.Project.ControllerObjects[701];
            // The macro is only registered because it is invoked, not read; house and light are
            // subscribed so their changes arrive.
            _link.Client.RegisterObject(macro);
            var house = _link.Subscribe<HouseModus>(601);
            var light = _link.Subscribe<RoomLightModus>(101);

            macro.InvokeAsync().Wait();

            ControllerLink.Until(() => house.ImmediateStatus == HouseModusType.Night && light.ImmediateStatus == RoomLightModusType.Night);
        }

        [Fact]
        public void Status_output_turns_on_with_its_delay_running()
        {
            var output = _link.Subscribe<BinaryInput>(802);
            _link.Subscribe(output.Delay);
            Assert.Equal(BinaryInputType.OutputStatus, output.BinaryInputType);
            Assert.False(output.Value);
            // GetCountdownValue is -1 while the output is off; once on, the test expects 59
            // against a timer value of 60.
            Assert.Equal(-1, output.GetCountdownValue());

            output.ActionOnAsync().Wait();

            ControllerLink.Until(() => output.Value && output.GetCountdownValue() == 59);
            Assert.Equal(60, output.GetTimerValue());
        }

        [Fact]
        public void Car_charger_starts_charging()
        {
            var charger = _link.Subscribe<CarCharger>(901);
            // ChargePower is subscribed as its own object so ChargePowerValue is updated as well
            // as the charge state.
            _link.Subscribe(charger.ChargePower);
            Assert.Equal(CarChargerType.Ready, charger.ChargeStateStatus);

            charger.ChargeOnAsync().Wait();

            ControllerLink.Until(() => charger.ChargeStateStatus == CarChargerType.Charging && charger.ChargePowerValue == 7400);
        }

        [Fact]
        public void Radio_tuner_changes_channel_and_volume()
        {
            var tuner = (Tuner)_link.Project.ControllerObjects[1001];
            var updates = 0;
            // updates counts Update events; at least two are required, matching the two commands
            // sent.
            tuner.Update += (s, e) => updates++;
            _link.Client.RegisterObject(tuner);
            _link.Subscribe(tuner.CurrentChannel);
            _link.Subscribe(tuner.TunerVolume);

            tuner.TunerChannelAsync(1).Wait();
            tuner.SetTunerVolumeActionAsync(35).Wait();

            ControllerLink.Until(() => tuner.CurrentTunerChannel == 1 && tuner.CurrentTunerVolume == 35 && updates >= 2);
        }

        [Fact]
        public void Sonos_switches_to_aux()
        {
            var sonos = _link.Subscribe<SonosAux>(1004);

            sonos.AuxAsync().Wait();

            // The pattern match is false while Values[0] is not yet a double, so Until keeps
            // polling instead of throwing.
            ControllerLink.Until(() => sonos.Values[0] is double d && d == 1);
        }

        [Fact]
        public void Calendar_timer_is_read_and_can_be_disabled()
        {
            var timer = _link.Subscribe<GoogleTimer>(1101);
            // Slots may hold nulls; exactly one non-null slot must exist, and its description
            // includes the quotes.
            var slot = Assert.Single(timer.Slots, s => s != null);
            Assert.Equal("\"Dentist visit\"", slot.Description);
            Assert.Equal("2026-12-14", slot.LongStartDate);
            Assert.Equal("Monday", slot.StartDayOfWeek);

            // Disabling goes through the client's SetEnableAsync with the timer passed in; the
            // slot's start time is checked again after the change.
            _link.Client.SetEnableAsync(timer, false).Wait();

            ControllerLink.Until(() => !timer.Enabled);
            Assert.Equal("09:00", timer.Slots[0].ShortStartTime);
        }
    }
}
