/*
 * Gathers the expand and settings callbacks a zone screen exposes, one per kind of content:
 * calendar, events, statuses, lights, camera, house and heating modes, heating pump, blinds,
 * weather, chart and macros. It also carries scroll-direction notifications and a weather update.
 * Several signatures match the narrower view interfaces, such as the lighting and camera ones, so
 * a call can be passed straight through to them.
 */
using Android.Animation;
using Android.Views;
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Runtime;

namespace EvneRex
{
    public interface IZoneFragment
    {
        void OnCalendarExpandClick(Veltelio.GoogleTimer timer);

        /// <summary>
        /// Unlike the parameterless IEventView callback, this one takes the list of events.
        /// </summary>
        void OnEventExpandClick(List<Veltelio.Event> events);

        void OnReceivedEvent(List<Veltelio.Event> events);

        void OnStatusExpandClick(List<Veltelio.BinaryInput> statuses, string title, BinaryType inputType);

        void OnLightsExpandClick(List<Veltelio.ControllerObject> lights, Veltelio.RoomLightModus roomLightModus, Veltelio.LightScheduler scheduler, Java.Lang.Boolean noSaveButton);

        void OnCameraExpandClick(Veltelio.Camera camera, double ratio, bool isPlaying, int top);

        void OnHousemodusSettingsClick(Veltelio.HouseModus houseModus);

        void OnHeatingSettingsClick(Veltelio.HeatingHouseGroup heatingHouseGroup);

        void OnHeatingmodusExpandClick(Veltelio.HeatingHouseModus heatingHouseModus);

        void OnHeatingPumpExpandClick(Veltelio.HeatingPump heatingPump);

        /// <summary>
        /// Differs from IBlindsView: it takes a blinds list, with no zone and no house-mode flag.
        /// </summary>
        void OnBlindsExpandClick(List<Veltelio.Blinds> blinds, Veltelio.UBlindsScheduler scheduler, Veltelio.BlindsLightSensor lightSensor, Veltelio.BlindsType blindsType);

        void OnWeatherExpandClick(List<Veltelio.WeatherForecast> weathers);

        void OnChartExpandClick(Veltelio.Zone zone);

        void UpdateWeathers(List<Veltelio.WeatherForecast> weathers);

        void OnMacroExpandClick(List<Veltelio.MacroControllerObjectAction> macros);

        void ScrolledDown();

        /// <summary>
        /// The animate flag is true when callers omit it.
        /// </summary>
        void ScrolledUp(bool animate = true);
    }
}
