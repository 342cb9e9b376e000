/*
 * Defines the data shapes the chart screens pass around and the settings that style them. A
 * SmartChart holds a list of SmartChartPeriod entries and picks one with CurrentPeriodIndex, while
 * each period keeps its own range offset, clamped to zero or below. Series data travels as
 * bucket-value lists paired with a colour and a line width, room-mode runs are marked by index
 * ranges, and single figures use SimpleDoubleDataset. ConfigureCharts carries labels, colours and
 * font sizes: its defaults apply as constructed, Create fills them from Android string resources
 * and the active theme, and GetLabelTranslation maps consumption group names onto those labels.
 */
using Android.Graphics;
using Microsoft.AppCenter.Crashes;
using Veltelio;
using Veltelio.UnityWebService.Client;
using static Veltelio.WebClient;
using ConsumptionGroupType = Veltelio.UnityWebService.Client.ProjectMetricEnergyGroup;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvneRex
{
    /// <summary>
    /// Marks a run of chart points, from StartIndex to EndIndex, that share one room mode, for
    /// annotation.
    /// </summary>
    public struct RoomModeAnnotation
    {
        /// <summary>
        /// A plain settable index; this struct does not check that StartIndex is at or below
        /// EndIndex, so a caller that reads both must handle either order.
        /// </summary>
        public int StartIndex { get; set; }

        public int EndIndex { get; set; }

        public RoomModeType RoomModeType { get; set; }
    }

    /// <summary>
    /// Because this is a struct holding a List reference, copying it copies only the reference, so
    /// two copies share and mutate the same ItemSource.
    /// </summary>
    public struct ChartSeriesWithColor
    {
        /// <summary>
        /// Has no initializer, so it is null until assigned; a default-constructed value has a null
        /// list, zero LineWidth and a default Color.
        /// </summary>
        public List<ProjectMetricBucketValue> ItemSource { get; set; }

        public float LineWidth { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>
    /// Describes one chart: its title, metric group and the periods the user can switch between.
    /// CurrentPeriodIndex selects from Periods.
    /// </summary>
    public class SmartChart
    {
        public string Title { get; set; }

        /// <summary>
        /// Starts at 0, which selects the first entry of Periods; nothing here bounds-checks it
        /// against Periods.Count, and Periods itself is null until set.
        /// </summary>
        public int CurrentPeriodIndex { get; set; } = 0;

        public ChartMetricsGroup Group { get; set; }

        /// <summary>
        /// The entries each keep their own CurrentRangeIndex, so switching CurrentPeriodIndex and
        /// switching back returns to the range last used in that period.
        /// </summary>
        public List<SmartChartPeriod> Periods { get; set; }

        /// <summary>
        /// This flag and IsMakeGroup both start false and are only stored here; nothing in this
        /// class reads them.
        /// </summary>
        public bool IsMakeAvg { get; set; } = false;

        public bool IsMakeGroup { get; set; } = false;
    }

    /// <summary>
    /// One selectable chart period. CurrentRangeIndex steps back through ranges relative to the
    /// current one.
    /// </summary>
    public class SmartChartPeriod
    {
        /// <summary>
        /// Defaults to 0, the current range, and is written only through the CurrentRangeIndex
        /// setter, so it cannot hold a positive value.
        /// </summary>
        private int _currentRangeIndex;
        public string Name { get; set; }

        public ChartPeriodType Period { get; set; }

        public int CurrentRangeIndex
        {
            get { return _currentRangeIndex; }
            // Clamped so it is never positive: 0 is the current range and negative values are
            // earlier ones, so a step of 3 becomes 0.
            set { _currentRangeIndex = value > 0 ? 0 : value; }
        }

        /// <summary>
        /// The step defaults to 0, so two-argument calls open on the current range;
        /// SmartChartPeriod("Week", p, -2) opens two ranges back.
        /// </summary>
        public SmartChartPeriod(string name, ChartPeriodType period, int step = 0)
        {
            Name = name;
            Period = period;
            // Goes through the property rather than the field so the clamp applies: a step of 5
            // stores 0 and a step of -1 stores -1.
            CurrentRangeIndex = step;
        }
    }

    public class SimpleDoubleDataset
    {
        public string Name { get; set; }

        /// <summary>
        /// Nullable so that a missing value can be told apart from a real 0; PercentValue follows
        /// the same pattern.
        /// </summary>
        public double? Value { get; set; }

        public double? PercentValue { get; set; }

        public string Label { get; set; }
    }

    /// <summary>
    /// Holds chart text, colours and font sizes. The defaults are English fallbacks used when
    /// Create is not called.
    /// </summary>
    public class ConfigureCharts
    {
        /// <summary>
        /// These three sizes are the fallbacks as constructed; Create sets 10, 15 and 25, so only
        /// BigFontSize is the same both ways.
        /// </summary>
        public int SmallFontSize { get; set; } = 13;

        public int MidFontSize { get; set; } = 17;

        public int BigFontSize { get; set; } = 25;

        public string DayLabel { get; set; } = "Day";

        public string WeekLabel { get; set; } = "Week";

        public string MonthLabel { get; set; } = "Month";

        public string YearLabel { get; set; } = "Year";

        public string PreheatingLabel { get; set; } = "Preheating";

        public string InTotalLabel { get; set; } = "In total";

        public string KWhLabel { get; set; } = "kWh";

        public string CarChargerLabel { get; set; } = "CarCharger";

        public string EntertainmentLabel { get; set; } = "Entertainment";

        public string HeatingLabel { get; set; } = "Heating";

        public string HouseholdLabel { get; set; } = "Household";

        public string LightLabel { get; set; } = "Light";

        public string WaterHeaterLabel { get; set; } = "WaterHeater";

        public string OtherLabel { get; set; } = "Other";

        public string UndefinedLabel { get; set; } = "Undefined";

        /// <summary>
        /// This default is used only when Create is not called; Create replaces it with the
        /// localized resource.
        /// </summary>
        public string RemainingLabel { get; set; } = "Remaiining";

        public string ApartmentLabel { get; set; } = "Apartment";

        public string VentilationLabel { get; set; } = "Ventilation";

        public string HottubLabel { get; set; } = "Hottub";

        public string HeatpumpLabel { get; set; } = "Heatpump";

        public string OutsideTemperatureLabel { get; set; } = "Outside temperature";

        public string ConsumptionLabel { get; set; } = "Consumption";

        public string MeasuredRoomTemperatureLabel { get; set; } = "Room temperature";

        public string SetRoomTemperatureLabel { get; set; } = "Set temperature";

        public string LiveConsumptionLabel { get; set; } = "Energy consumption";

        public string OutsideTemperatureAndMainMeterLabel { get; set; } = "Consumption vs outside temperature";

        public string RoomTemperatureAndHeatPowerLabel { get; set; } = "Heating consumption";

        public string HeatPowerOnlyLabel { get; set; } = "Heating distribution";

        public string EnergyDistributionLabel { get; set; } = "Energy distribution";

        /// <summary>
        /// Transparent by default so the chart shows whatever lies behind it; Create replaces it
        /// with the theme's tile background.
        /// </summary>
        public Color ChartBackgroundColor { get; set; } = Color.Transparent;
        /// <summary>
        /// The theme, text and bar colours all share one light grey by default, so without Create
        /// the chart is single-toned apart from the series list.
        /// </summary>
        public Color ActiveThemeColor { get; set; } = Color.Rgb(217, 217, 217);
        public Color TextColor { get; set; } = Color.Rgb(217, 217, 217);
        /// <summary>
        /// Create rebuilds this from the theme's main colour with alpha 127, so bars are drawn at
        /// about half opacity over the background.
        /// </summary>
        public Color BarsColor { get; set; } = Color.Rgb(217, 217, 217);

        /// <summary>
        /// The fourth constructor argument is alpha, so the zone fill is mostly transparent over
        /// the same tone as the border.
        /// </summary>
        public Color AdptiveHeatingZoneColor { get; set; } = new Color(252, 206, 141, 20);
        /// <summary>
        /// Same red, green and blue as AdptiveHeatingZoneColor but fully opaque, so the zone's edge
        /// reads as a solid line around its faint fill.
        /// </summary>
        public Color AdptiveHeatingBorderColor { get; set; } = Color.Rgb(252, 206, 141);

        public Color SelectedSegmentColor { get; set; } = Color.Rgb(255, 0, 0);

        public Color SetTemperatureColor { get; set; } = Color.Rgb(255, 0, 0);

        /// <summary>
        /// The initializer runs per instance, so each ConfigureCharts built without Create gets its
        /// own six-colour list; Create assigns the theme's list instead.
        /// </summary>
        public IList<Color> ChartSeriesColors { get; set; } = new List<Color>()
        {
            Color.Rgb(217, 217, 217),
            Color.Rgb(131, 174, 140),
            Color.Rgb(184, 227, 194),
            Color.Rgb(226, 231, 231),
            Color.Rgb(190, 231, 200),
            Color.Rgb(155, 176, 160)
        };

        public int DonutMarkFontSize { get; set; } = 13;

        /// <summary>
        /// The internal setter lets only code in this assembly change these values; Create uses
        /// that to set AxisColor to the theme's selected-segment colour.
        /// </summary>
        public Color TransparentColor { get; internal set; } = Color.Transparent;

        public Color AxisColor { get; internal set; } = Color.Rgb(255, 0, 0);

        /// <summary>
        /// The format takes the date as {0} and a day suffix as {1}.
        /// </summary>
        public string DayDateFormat { get; internal set; } = "{0:dddd} {0:dd}{1} of {0:MMMM}";

        /// <summary>
        /// Maps a consumption group name to its localized label. Both "Other" and "Others" map to
        /// OtherLabel, and unknown names are returned unchanged.
        /// </summary>
        public string GetLabelTranslation(string label)
        {
            // A string switch compares exactly and case-sensitively, so "other" or "Heating " fall
            // to default; a null label matches no case and comes back as null.
            switch (label)
            {
                // nameof yields the enum member's identifier text, e.g. "CarCharger", so these
                // cases track the member names of ProjectMetricEnergyGroup rather than any
                // localized text.
                case nameof(ConsumptionGroupType.Other):
                case ("Others"):
                    return OtherLabel;
                case nameof(ConsumptionGroupType.CarCharger):
                    return CarChargerLabel;
                case nameof(ConsumptionGroupType.Entertainment):
                    return EntertainmentLabel;
                case nameof(ConsumptionGroupType.Heating):
                    return HeatingLabel;
                case nameof(ConsumptionGroupType.Household):
                    return HouseholdLabel;
                case nameof(ConsumptionGroupType.Light):
                    return LightLabel;
                case nameof(ConsumptionGroupType.WaterHeater):
                    return WaterHeaterLabel;
                case nameof(ConsumptionGroupType.Apartment):
                    return ApartmentLabel;
                case nameof(ConsumptionGroupType.Ventilation):
                    return VentilationLabel;
                case nameof(ConsumptionGroupType.Hottub):
                    return HottubLabel;
                case nameof(ConsumptionGroupType.Heatpump):
                    return HeatpumpLabel;
                // Matched as a literal, like "Others" above, rather than through the enum's member
                // names.
                case ("Undefined"):
                    return UndefinedLabel;
                // Names with no case, including "Remaining" even though RemainingLabel exists, are
                // returned unchanged, so an unrecognised group still shows its raw name instead of
                // a blank.
                default:
                    return label;
            }
        }

        /// <summary>
        /// Builds a configuration from Android string resources and the active theme. The font
        /// sizes here (10, 15, 25) override the class defaults (13, 17, 25).
        /// </summary>
        public static ConfigureCharts Create(Android.Content.Context context, ThemeHelper theme, bool isFullScreen = false) =>
            new ConfigureCharts()
            {
                IsFullScreen = isFullScreen,
                // Day label
                DayLabel = context.Resources.GetString(Resource.String.chart_adaptive_day),
                WeekLabel = context.Resources.GetString(Resource.String.chart_adaptive_week),
                MonthLabel = context.Resources.GetString(Resource.String.chart_adaptive_month),
                YearLabel = context.Resources.GetString(Resource.String.chart_adaptive_year),
                PreheatingLabel = context.Resources.GetString(Resource.String.chart_adaptive_heating_adaptive),
                InTotalLabel = context.Resources.GetString(Resource.String.chart_adaptive_heating_in_total),
                CarChargerLabel = context.Resources.GetString(Resource.String.group_CarCharger),
                EntertainmentLabel = context.Resources.GetString(Resource.String.group_Entertainment),
                HeatingLabel = context.Resources.GetString(Resource.String.group_Heating),
                HouseholdLabel = context.Resources.GetString(Resource.String.group_Household),
                LightLabel = context.Resources.GetString(Resource.String.group_Light),
                WaterHeaterLabel = context.Resources.GetString(Resource.String.group_WaterHeater),
                OtherLabel = context.Resources.GetString(Resource.String.group_Other),
                UndefinedLabel = context.Resources.GetString(Resource.String.group_Undefined),
                RemainingLabel = context.Resources.GetString(Resource.String.group_Remaining),
                ApartmentLabel = context.Resources.GetString(Resource.String.group_Apartment),
                VentilationLabel = context.Resources.GetString(Resource.String.group_Ventilation),
                HottubLabel = context.Resources.GetString(Resource.String.group_Hottub),
                HeatpumpLabel = context.Resources.GetString(Resource.String.group_Heatpump),
                OutsideTemperatureLabel = context.Resources.GetString(Resource.String.chart_adaptive_outside_temperature),
                ConsumptionLabel = context.Resources.GetString(Resource.String.chart_adaptive_consumption),
                MeasuredRoomTemperatureLabel = context.Resources.GetString(Resource.String.chart_adaptive_room_temperature),
                SetRoomTemperatureLabel = context.Resources.GetString(Resource.String.chart_adaptive_set_temperature),
                LiveConsumptionLabel = context.Resources.GetString(Resource.String.title_energy_consumption),
                OutsideTemperatureAndMainMeterLabel = context.Resources.GetString(Resource.String.title_energy_consumption),
                RoomTemperatureAndHeatPowerLabel = context.Resources.GetString(Resource.String.chart_adaptive_heating_consumption),
                HeatPowerOnlyLabel = context.Resources.GetString(Resource.String.chart_adaptive_heating_distribution),
                EnergyDistributionLabel = context.Resources.GetString(Resource.String.title_energy_distribution),
                ChartBackgroundColor = theme.TileBackgroundColor,
                ActiveThemeColor = theme.MainColor,
                BarsColor = new Color(theme.MainColor.R, theme.MainColor.G, theme.MainColor.B, 127),
                TextColor = theme.TextColor,
                ChartSeriesColors = theme.VeltelioChartSeriesColors,
                SelectedSegmentColor = theme.VeltelioSelectedChartSegment,
                AxisColor = theme.VeltelioSelectedChartSegment,
                SetTemperatureColor = theme.VeltelioTitle,
                SmallFontSize = 10,
                MidFontSize = 15,
                BigFontSize = 25
            };

        /// <summary>
        /// Defaults to false; Create sets it from its isFullScreen argument, which is itself false
        /// unless passed.
        /// </summary>
        public bool IsFullScreen { get; set; } = false;
    }
}
