/*
 * Builds and fills Syncfusion charts on Android for energy and temperature metrics.
 * SmartChartsFactory turns requested metric groups into SmartChart descriptions with their
 * selectable periods. InitCharts creates an SfChart whose Tag is an int array holding the caller's
 * tag and, once drawn, the current period. DrawChart reads values from the ProjectMetrics cache,
 * stores the period in that Tag and hands off to one draw method per group, which adds bar, spline
 * or doughnut series through the shared series helpers. The selection and tooltip handlers
 * attached in InitCharts later read the same Tag and ItemsSource, so InitCharts must run before
 * DrawChart on a chart, and ConfigureCharts must be set before either.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Com.Syncfusion.Charts;
using Veltelio;
using static Veltelio.ProjectData;
using Veltelio.UnityWebService.Client;

namespace EvneRex
{
    /// <summary>
    /// Holds the charts it creates and the Android context used for views and unit conversion; most
    /// instance methods read colors, font sizes and labels from ConfigureCharts at call time.
    /// </summary>
    public class ChartDataManager
    {
        /// <summary>
        /// Threshold passed as GroupTo when DonutChart turns on value grouping. The private setter
        /// means it stays 4 unless code inside this class changes it.
        /// </summary>
        public static double GroupToPercent { get; private set; } = 4;

        /// <summary>
        /// Charts made by InitCharts, matched by the first slot of their int[] Tag so that a new
        /// chart with the same tag replaces the older entry.
        /// </summary>
        private List<SfChart> _charts;
        
        /// <summary>
        /// Date patterns picked by GetFormatterByPeriod for time-axis labels: "HH" for the hour in
        /// the day views, "E" for weekday names, "dd" for the day of the month and "MMM" for month
        /// names.
        /// </summary>
        private string _hoursDateFormatter;
        private string _dowDateFormatter;
        private string _daysDateFormatter;
        private string _monthDateFormatter;
        /// <summary>
        /// Number patterns for labels: "#.#" for tooltips by default and for doughnut percentage
        /// labels, "#.##" for tooltips when InitCharts is asked for two decimals.
        /// </summary>
        private string _numberFormatter;
        private string _numberFormatter2;

        /// <summary>
        /// Used to create chart and text views and to convert dp and sp values to pixels through
        /// its display metrics.
        /// </summary>
        private Context _context;

        /// <summary>
        /// Minimum item count: DonutChart enables slice grouping only when its source has more than
        /// this many entries.
        /// </summary>
        private readonly int HowManyItemsGroup = 4;

        /// <summary>
        /// The formatter strings are fixed here; later on, only the ConfigureCharts property can be
        /// swapped.
        /// </summary>
        public ChartDataManager(ConfigureCharts configureCharts, Context context)
        {
            _charts = new List<SfChart>();
            ConfigureCharts = configureCharts;

            _numberFormatter = "#.#";
            _numberFormatter2 = "#.##";
            _daysDateFormatter = "dd";
            _hoursDateFormatter = "HH";
            _dowDateFormatter = "E";
            _monthDateFormatter = "MMM";

            _context = context;
        }

        /// <summary>
        /// Read by nearly every drawing and styling method and by the event handlers after drawing,
        /// so it must be non-null before InitCharts runs.
        /// </summary>
        public ConfigureCharts ConfigureCharts { get; set; }
        public List<SfChart> Charts { get { return _charts; } }

        /// <summary>
        /// Builds one SmartChart per entry of groups, in input order. Unknown groups are skipped,
        /// and a group listed twice gives two charts.
        /// </summary>
        public static List<SmartChart> SmartChartsFactory(ConfigureCharts configureCharts, List<ChartMetricsGroup> groups)
        {
            var array = new List<SmartChart>();

            // Side effect: the ProjectMetrics singleton gets the same chart settings before any
            // SmartChart is built.
            ProjectMetrics.Instance().ConfigureCharts = configureCharts;

            foreach (var group in groups)
            {
                switch (group)
                {
                    // LiveConsumption gets no periods. DrawChart reads
                    // Periods[CurrentPeriodIndex], which needs at least one entry.
                    case ChartMetricsGroup.LiveConsumption:
                        array.Add(new SmartChart
                            { Title = configureCharts.LiveConsumptionLabel
                            , IsMakeAvg = false
                            , IsMakeGroup = false
                            , CurrentPeriodIndex = 0
                            , Group = ChartMetricsGroup.LiveConsumption
                            , Periods = new List<SmartChartPeriod>{ }
                            });
                        break;
                    // Outside temperature and main meter offer a day view with hourly buckets,
                    // then week and month views with daily buckets. Each period starts at range
                    // index 0.
                    case ChartMetricsGroup.OutsideTemperatureAndMainMeter:
                        array.Add(new SmartChart
                            { Title = configureCharts.OutsideTemperatureAndMainMeterLabel
                            , IsMakeAvg = false
                            , IsMakeGroup = false
                            , CurrentPeriodIndex = 0
                            , Group = ChartMetricsGroup.OutsideTemperatureAndMainMeter
                            , Periods = new List<SmartChartPeriod>{
                                  new SmartChartPeriod(configureCharts.DayLabel, ChartPeriodType.Last24HoursWith1HourStep, 0)
                                , new SmartChartPeriod(configureCharts.WeekLabel, ChartPeriodType.LastWeekWith1DayStep, 0)
                                , new SmartChartPeriod(configureCharts.MonthLabel, ChartPeriodType.LastMonthWith1DayStep, 0)
                                }
                            });
                        break;
                    // Room temperature is the only group here whose day view uses 10-minute
                    // buckets. FindRegionAnnotations and the preheating ramp in
                    // DrawRoomTemperatureAndHeatPower depend on that resolution.
                    case ChartMetricsGroup.RoomTemperatureAndHeatPower:
                        array.Add(new SmartChart
                            { Title = configureCharts.RoomTemperatureAndHeatPowerLabel
                            , IsMakeAvg = false
                            , IsMakeGroup = false
                            , CurrentPeriodIndex = 0
                            , Group = ChartMetricsGroup.RoomTemperatureAndHeatPower
                            , Periods = new List<SmartChartPeriod>{
                                  new SmartChartPeriod(configureCharts.DayLabel, ChartPeriodType.Last24HoursWith10MinStep, 0)
                                , new SmartChartPeriod(configureCharts.WeekLabel, ChartPeriodType.LastWeekWith1DayStep, 0)
                                , new SmartChartPeriod(configureCharts.MonthLabel, ChartPeriodType.LastMonthWith1DayStep, 0)
                                }
                            });
                        break;
                    // The AVG and GRP variants collapse into HeatPowerOnly and keep the variant
                    // only in IsMakeAvg or IsMakeGroup. DrawChart's switch therefore sees one
                    // group, and DrawHeatPowerOnly picks the style from the flags.
                    case ChartMetricsGroup.HeatPowerOnlyAVG:
                    case ChartMetricsGroup.HeatPowerOnlyGRP:
                    case ChartMetricsGroup.HeatPowerOnly:
                        array.Add(new SmartChart
                            { Title = configureCharts.HeatPowerOnlyLabel
                            , IsMakeAvg = group == ChartMetricsGroup.HeatPowerOnlyAVG
                            , IsMakeGroup = group == ChartMetricsGroup.HeatPowerOnlyGRP
                            , CurrentPeriodIndex = 0
                            , Group = ChartMetricsGroup.HeatPowerOnly
                            , Periods = new List<SmartChartPeriod>{
                                  new SmartChartPeriod(configureCharts.DayLabel, ChartPeriodType.Last24HoursWith1HourStep, 0)
                                , new SmartChartPeriod(configureCharts.WeekLabel, ChartPeriodType.LastWeekWith1DayStep, 0)
                                , new SmartChartPeriod(configureCharts.MonthLabel, ChartPeriodType.LastMonthWith1DayStep, 0)
                                }
                            });
                        break;
                    // EnergyDistributionGRP likewise becomes EnergyDistribution with IsMakeGroup
                    // set; averaging is never requested for this group.
                    case ChartMetricsGroup.EnergyDistributionGRP:
                    case ChartMetricsGroup.EnergyDistribution:
                        array.Add(new SmartChart
                            { Title = configureCharts.EnergyDistributionLabel
                            , IsMakeAvg = false
                            , IsMakeGroup = group == ChartMetricsGroup.EnergyDistributionGRP
                            , CurrentPeriodIndex = 0
                            , Group = ChartMetricsGroup.EnergyDistribution
                            , Periods = new List<SmartChartPeriod>{
                                  new SmartChartPeriod(configureCharts.DayLabel, ChartPeriodType.Last24HoursWith1HourStep, 0)
                                , new SmartChartPeriod(configureCharts.WeekLabel, ChartPeriodType.LastWeekWith1DayStep, 0)
                                , new SmartChartPeriod(configureCharts.MonthLabel, ChartPeriodType.LastMonthWith1DayStep, 0)
                                }
                            });
                        break;
                    default:
                        break;
                }
            }
            // The list is new on each call, so callers may change it freely.
            return array;
        }

        /// <summary>
        /// Sum of the dataset's values divided by 1000 and rounded. Callers multiply the result by
        /// GetWattPerHourMultiplier to get kWh for the period.
        /// </summary>
        public static double GetTotalKWh(List<SimpleDoubleDataset> list)
        {
            // A null list, which AsSimpleDatasets returns for sources of other types, is shown as
            // 0.
            if (list == null)
            {
                return 0;
            }

            // The values are taken as watts summed over buckets: 1250 + 2300 gives 3.55 kWh,
            // rounded to one decimal place as 3.6. A null sum counts as 0.
            return Math.Round((list.Sum(v => v.Value) ?? 0) / 1000, 1);
        }

        /// <summary>
        /// Builds a two-part styled string for the doughnut centre. Callers start subTitle with
        /// "\n", and the subtitle spans begin one character after the title, so that newline gets
        /// no styling. For title "Total" and subTitle "\n3.6 kWh" the text has 13 characters: the
        /// title spans 0 to 5 and the subtitle 6 to 13.
        /// </summary>
        public SpannableString AttributedTitleAndSubTitle(string title, string subTitle, Color titleColor, Color subTitleColor, int bigFont = 18, int smallFont = 12, bool isBold = false)
        {
            SpannableString spannableString = new SpannableString($"{title}{subTitle}");

            var startTitleIndex = 0;
            var start = title.Length;
            var startSub = start + 1;
            var end = startSub + subTitle.Length - 1;

            // Sizes arrive in sp and are converted to pixels for AbsoluteSizeSpan, so the text
            // scales with the device's font settings.
            var bigFontSpan = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Sp, (float)bigFont, _context.Resources.DisplayMetrics);
            var smallFontSpan = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Sp, (float)smallFont, _context.Resources.DisplayMetrics);

            spannableString.SetSpan(new AbsoluteSizeSpan(bigFontSpan), startTitleIndex, start, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(new AbsoluteSizeSpan(smallFontSpan), startSub, end, SpanTypes.ExclusiveExclusive);

            // Each part gets its own color, and the uncovered newline keeps the view's default
            // text color.
            spannableString.SetSpan(new ForegroundColorSpan(titleColor), startTitleIndex, start, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(new ForegroundColorSpan(subTitleColor), startSub, end, SpanTypes.ExclusiveExclusive);

            // Bold applies to both parts together; one part cannot be bolded alone.
            if (isBold)
            {
                spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), startTitleIndex, start, SpanTypes.ExclusiveExclusive);
                spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), startSub, end, SpanTypes.ExclusiveExclusive);
            }

            return spannableString;
        }

        /// <summary>
        /// The result converts average power per bucket into energy per bucket. A 10-minute bucket
        /// is 1/6 h, so 600 W gives 100 Wh; a day bucket is 24 h, so 500 W gives 12 kWh.
        /// </summary>
        public static double GetWattPerHourMultiplier(ChartPeriodType period)
        {
            switch (period)
            {
                case ChartPeriodType.Last24HoursWith10MinStep:
                    return 1.0 / 6.0;
                case ChartPeriodType.Last24HoursWith1HourStep:
                    return 1;
                case ChartPeriodType.LastMonthWith1DayStep:
                case ChartPeriodType.LastWeekWith1DayStep:
                    return 24;
                case ChartPeriodType.LastYearWith1MonthStep:
                    // A month is taken as 30 days, which is 720 hours.
                    return 30 * 24;
                // Any other period leaves values as they are.
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Empties the tracked list, so later tag lookups in InitCharts find nothing. The SfChart
        /// views and the handlers attached to them are left in place.
        /// </summary>
        public void Deinit()
        {
            _charts?.ForEach(c =>
            {
                c = null;
            });
            _charts?.Clear();
        }

        /// <summary>
        /// Creates and registers a chart. chartTag identifies it for replacement, isUseTimeAxis
        /// picks a date-time category axis over a plain category axis, isTileView shortens legend
        /// names, isDoughnutSeries skips the axes and zoom, and isOneDecimalAfterDot picks the
        /// tooltip number format. The returned chart has no series until a draw method adds them.
        /// </summary>
        public Com.Syncfusion.Charts.SfChart InitCharts(int chartTag, bool isUseTimeAxis = true, bool isTileView = false, bool isDoughnutSeries = false, bool isOneDecimalAfterDot = true)
        {
            //remove previews chart version, if was found
            var index = _charts.FindIndex(c => c != null && ((int[])c.Tag)[0] == chartTag);
            // Every tracked chart must carry an int[] Tag, since the lookup casts it. Only the
            // first match is removed.
            if (index >= 0)
            {
                _charts[index] = null;
                _charts.RemoveAt(index);
            }

            var chart = new SfChart(_context);
            // The 15 dp top padding leaves room for the unit labels that SplineChart and
            // ScatterChart place above the plot with a negative offset.
            var paddingTop = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 15, _context.Resources.DisplayMetrics);
            chart.SetPadding(0, paddingTop, 0, 0);
            // Both handlers later read the chart's Tag and a doughnut's ItemsSource, so they
            // depend on the Tag layout set just below.
            chart.SelectionChanged += Chart_SelectionChanged;
            chart.TooltipCreated += Chart_TooltipCreated;

            // Slot 1 starts at 0 and is overwritten with the current ChartPeriodType when the
            // chart is drawn; the multipliers and axis formatting read it from there.
            chart.Tag = new int[] { chartTag, 0 };

            // Doughnut charts have no axes; Chart_SelectionChanged and DonutChart work without
            // them.
            if (!isDoughnutSeries)
            {
                ChartAxis primaryAxix = null;
                
                // A DateTimeCategoryAxis lets AssignInterval set hourly, daily or monthly spacing
                // and date formats. AssignInterval leaves a CategoryAxis alone.
                if (isUseTimeAxis)
                {
                    primaryAxix = new DateTimeCategoryAxis();
                } else
                {
                    primaryAxix = new CategoryAxis();                    
                }

                // Runs for each label the primary axis creates. Position is the category index, so
                // on the 10-minute day view position 144 is the bucket 24 hours after the first.
                primaryAxix.LabelCreated += (sender, e) => 
                {
                    var position = (int)e.AxisLabel.Position;

                    // Time-axis labels render midnight as "12:00:00". The first position becomes
                    // "00", and position 24 (hourly) or 144 (10-minute) becomes "24", which marks
                    // the end of the day.
                    if (position == 0 && e.AxisLabel.LabelContent.ToString() == "12:00:00")
                    {
                        e.AxisLabel.LabelContent = "00";
                    }
                    if ((position == 24 || position == 144) &&
                        e.AxisLabel.LabelContent.ToString() == "12:00:00")
                    {
                        e.AxisLabel.LabelContent = "24";
                    }
                };

                chart.PrimaryAxis = primaryAxix;
                // Gridlines are hidden on both axes; AxisLineVisibility then decides whether the
                // axis line and ticks show.
                chart.PrimaryAxis.ShowMajorGridLines = false;
                chart.PrimaryAxis.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
                AxisLineVisibility(chart.PrimaryAxis);
                

                var secondaryAxis = new NumericalAxis();
                // BarChart, SplineChart and SplineAreaChart later read this axis back as a
                // NumericalAxis to set fixed bounds on it.
                chart.SecondaryAxis = (RangeAxisBase)secondaryAxis;
                chart.SecondaryAxis.ShowMajorGridLines = false;
                chart.SecondaryAxis.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
                AxisLineVisibility(chart.SecondaryAxis);

                // Zooming works only along the time axis, up to a level of five.
                var chartZoomPanBehavior = new ChartZoomPanBehavior
                {
                    MaximumZoomLevel = 5,
                    ZoomingEnabled = true,
                    ZoomMode = ZoomMode.X
                };
                chart.Behaviors.Add(chartZoomPanBehavior);
            }

            // The legend starts collapsed. The group draw methods and DonutChart make it visible
            // and change its overflow, docking and orientation.
            chart.Legend.OverflowMode = ChartLegendOverflowMode.Scroll;
            chart.Legend.LabelStyle.TextSize = (float)ConfigureCharts.SmallFontSize;
            chart.Legend.LabelStyle.TextColor = ConfigureCharts.TextColor;
            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Collapsed;

            chart.LegendItemCreated += (sender, e) =>
            {
                // Each label is passed through GetLabelTranslation when its legend item is
                // created, so series labels and slice names such as the energy group identifiers
                // can be stored untranslated.
                System.String name = e.LegendItem.Label;
                if (name != null)
                {
                    name = ConfigureCharts.GetLabelTranslation(name);
                    // The comparison uses the non-short-circuit &. Tile views shorten names longer
                    // than 15 characters to 12 plus "..."; otherwise names are padded to 15
                    // characters so legend entries line up.
                    e.LegendItem.Label = name.Length > 15 & isTileView == true ? name.Substring(0, 12) + "..." : name.PadRight(15, ' ');
                }
            };

            chart.SetBackgroundColor(ConfigureCharts.ChartBackgroundColor);
            // The custom palette supplies colors for series that do not set one; DonutChart sets
            // the same palette on its own series.
            chart.ColorModel.ColorPalette = ChartColorPalette.Custom;
            chart.ColorModel.CustomColors = ConfigureCharts.ChartSeriesColors;

            // Tooltips show one decimal by default, or two when isOneDecimalAfterDot is false.
            CustomrizeTooltip(chart, isOneDecimalAfterDot ? _numberFormatter : _numberFormatter2);

            // The chart is tracked only after full setup, so if setup fails the list has lost at
            // most the older entry with the same tag.
            _charts.Add(chart);

            return chart;
        }

        /// <summary>
        /// Axis lines and ticks are shown in AxisColor only in full screen and are transparent
        /// otherwise, while labels keep AxisColor in both cases. It is applied to the axes built in
        /// InitCharts and to each extra right axis.
        /// </summary>
        public void AxisLineVisibility(ChartAxis axis)
        {
            if (ConfigureCharts.IsFullScreen)
            {
                axis.LineStyle.StrokeColor = ConfigureCharts.AxisColor;
                axis.MajorTickStyle.StrokeColor = ConfigureCharts.AxisColor;
            }
            else
            {
                axis.LineStyle.StrokeColor = ConfigureCharts.TransparentColor;
                axis.MajorTickStyle.StrokeColor = ConfigureCharts.TransparentColor;
            }
            axis.LabelStyle.TextColor = ConfigureCharts.AxisColor;
        }

        /// <summary>
        /// Draws the SmartChart's current period into a chart made by InitCharts. completion gets
        /// whatever ApiException the group method returns, or null; a missing cache result gives
        /// 404 before anything is drawn.
        /// </summary>
        public void DrawChart(Veltelio.Zone zone, SfChart chart, SmartChart smartChart, bool isTileView, Action<ApiException> completion = null)
        {
            // CurrentPeriodIndex must be a valid index into Periods. The period's range index is
            // passed on to the cache lookup.
            var period = smartChart.Periods[smartChart.CurrentPeriodIndex].Period;
            var periodRangeIndex = smartChart.Periods[smartChart.CurrentPeriodIndex].CurrentRangeIndex;

            var metric = ProjectMetrics.Instance().GetMetricsValuesFromCache(period, smartChart.Group, true, smartChart.IsMakeAvg, periodRangeIndex);
            ApiException exception = null;

            // The period is stored before the empty-data check, so the Tag reflects the selected
            // period even when nothing is drawn.
            chart.Tag = new int[] { ((int[])chart.Tag)[0], (int)period };
            // A missing or empty cache result reports 404 to the callback and leaves the existing
            // series and axes as they were.
            if (metric == null || metric.MetricValues.Any() == false)
            {
                // The 404 is built locally for the callback and is not thrown.
                exception = new ApiException("No Data", 404, "", null);
                completion?.Invoke(exception);
                return;
            }

            // Items are filtered by the project's active zone. The draw methods also match against
            // the zone argument, so the two must refer to the same zone for series to be found.
            var dataset = ProjectMetrics.Instance().GetGroupOfMetrics(smartChart.Group, ProjectMetrics.Instance().ActiveZone, metric.MetricItems);
            
            // Interval and label format are set before the old series are cleared. AssignInterval
            // adds another LabelCreated handler on every draw.
            AssignInterval(chart, period);
            // Only series are cleared here. Most series helpers clear annotations themselves each
            // time one is added.
            chart.Series.Clear();
            // Groups without a case here, such as LiveConsumption, draw nothing and report null.
            switch (smartChart.Group)
            {                
                case ChartMetricsGroup.OutsideTemperatureAndMainMeter:
                    exception = DrawOutsideTemperatureAndMainMeter(smartChart, chart, dataset, metric);
                    break;
                case ChartMetricsGroup.RoomTemperatureAndHeatPower:
                    exception = DrawRoomTemperatureAndHeatPower(zone, smartChart, chart, dataset, metric);
                    break;
                case ChartMetricsGroup.HeatPowerOnly:
                    exception = DrawHeatPowerOnly(zone, smartChart, chart, dataset, metric, isTileView);
                    break;
                case ChartMetricsGroup.EnergyDistribution:
                    exception = DrawEnergyDistribution(zone, smartChart, chart, dataset, metric, isTileView);
                    break;
            }
            // A group method may return 204 even after drawing, so callers receive no separate
            // success flag.
            completion?.Invoke(exception);
        }

        /// <summary>
        /// Adds a doughnut for itemsSource, whose x and y properties are named by the binding
        /// paths. The defaults fit ProjectMetricBucketValue lists, while grouped data binds the
        /// Name and Value of SimpleDoubleDataset. The centre label shows the total in kWh, and
        /// Chart_SelectionChanged replaces it when a slice is selected.
        /// </summary>
        public DoughnutSeries DonutChart(SfChart chart, System.Collections.IEnumerable itemsSource, bool isTileView, bool isAllowOther = true, string xBindingPath = "TimestampLocal", string yBindingPath = "AverageValue")
        {
            // Clearing removes any unit labels that an earlier line chart left on the same chart.
            chart.Annotations.Clear();
            var donutSeries = new DoughnutSeries()
            {
                ItemsSource = itemsSource,
                XBindingPath = xBindingPath,
                YBindingPath = yBindingPath,
                ListenPropertyChange = true
            };

            // Callers pass false for energy distribution, whose slices must all stay separate.
            if (isAllowOther)
            {
                // Slices are grouped only when there are more than HowManyItemsGroup (4) items.
                // GroupMode.Value with GroupToPercent (4) merges small values into one slice, and
                // GetSelectedItem rebuilds that slice when a point is selected.
                if (itemsSource.Cast<object>().Count() > HowManyItemsGroup)
                {
                    donutSeries.GroupMode = PieGroupMode.Value;
                    donutSeries.GroupTo = GroupToPercent;
                }
            }

            donutSeries.DoughnutCoefficient = 0.8f;
            donutSeries.CircularCoefficient = 0.85f;
            donutSeries.DataMarker.ShowLabel = false;
            donutSeries.ColorModel.ColorPalette = ChartColorPalette.Custom;
            donutSeries.ColorModel.CustomColors = ConfigureCharts.ChartSeriesColors;
            // Selection is how users read slice values: tooltips are off, and percentage labels
            // appear only once Chart_SelectionChanged turns ShowLabel on.
            donutSeries.DataPointSelectionEnabled = true;
            donutSeries.SelectedDataPointColor = ConfigureCharts.SelectedSegmentColor;
            donutSeries.TooltipEnabled = false;
            donutSeries.StrokeWidth = 3;
            // A stroke in the background color draws visible gaps between slices.
            donutSeries.StrokeColor = ConfigureCharts.ChartBackgroundColor;
            donutSeries.DataMarkerPosition = CircularSeriesDataMarkerPosition.Inside;

            // A fully transparent label background, since the alpha argument is 0.
            donutSeries.DataMarker.LabelStyle.BackgroundColor = new Android.Graphics.Color(255, 255, 255, 0);
            donutSeries.DataMarker.LabelStyle.TextColor = ConfigureCharts.TextColor;
            donutSeries.DataMarker.LabelContent = LabelContent.Percentage;
            donutSeries.DataMarker.LabelStyle.LabelFormat = _numberFormatter;
            donutSeries.DataMarker.LabelStyle.TextSize = (float)ConfigureCharts.MidFontSize;

            chart.Series.Add(donutSeries);
            // Doughnut legends sit on the right as a wrapping vertical list, unlike the bottom
            // legends of the line and bar charts.
            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
            chart.Legend.OverflowMode = ChartLegendOverflowMode.Wrap;
            chart.Legend.DockPosition = ChartDock.Right;
            chart.Legend.Orientation = ChartOrientation.Vertical;
            chart.Legend.IconVisibility = Com.Syncfusion.Charts.Visibility.Visible;

            // Reads the period that DrawChart stored in the Tag; a chart that has not been drawn
            // still has 0 in slot 1.
            var multiplier = GetWattPerHourMultiplier((ChartPeriodType)((int[])chart.Tag)[1]);

            // The total is computed through AsSimpleDatasets, so only lists of
            // ProjectMetricBucketValue or SimpleDoubleDataset produce a number, and other sources
            // show 0.
            var centerLabel = CreateCenterLabel();
            centerLabel.TextFormatted =
                AttributedTitleAndSubTitle(
                    ConfigureCharts.InTotalLabel,
                    $"\n{GetTotalKWh(AsSimpleDatasets(itemsSource)) * multiplier} {ConfigureCharts.KWhLabel}",
                    ConfigureCharts.SelectedSegmentColor,
                    ConfigureCharts.TextColor,
                    ConfigureCharts.MidFontSize,
                    ConfigureCharts.BigFontSize);
            donutSeries.CenterView = centerLabel;
            return donutSeries;
        }

        /// <summary>
        /// Turns a doughnut source into SimpleDoubleDataset items. Bucket lists are copied into new
        /// items that carry only AverageValue as Value, a SimpleDoubleDataset list is returned as
        /// it is, and any other type or null gives null.
        /// </summary>
        private static List<SimpleDoubleDataset> AsSimpleDatasets(System.Collections.IEnumerable itemsSource)
        {
            var buckets = itemsSource as List<ProjectMetricBucketValue>;
            if (buckets != null)
            {
                return buckets.Select(b => new SimpleDoubleDataset { Value = b.AverageValue }).ToList();
            }
            return itemsSource as List<SimpleDoubleDataset>;
        }

        /// <summary>
        /// Adds one line series. isDashed picks a dashed FastLineSeries over a monotonic spline.
        /// isAllowMultipleAxis gives the series its own right axis and writes leftUnit and
        /// rightUnit above the plot. minMax fixes the axis range only when both ends are set.
        /// </summary>
        public void SplineChart(SfChart chart, System.Collections.IEnumerable itemsSource, string label, Tuple<double?, double?> minMax, Color lineColor, bool isAllowMultipleAxis = false, bool isSecondAxisVisible = false, string leftUnit = "W", string rightUnit = "°C", float lineWidth = 2.0f, bool isDashed = false, float alpha = 1f, ChartLegendIcon legendIcon = ChartLegendIcon.SeriesType, string xBindingPath = "TimestampLocal", string yBindingPath = "AverageValue")
        {
            // Annotations are cleared every time a series is added, so only the last series' unit
            // labels, and the region rectangles added after the splines, remain.
            chart.Annotations.Clear();

            CartesianSeries splineSeries = null;

            if (isDashed)
            {
                var fastLineSeries = new FastLineSeries()
                {
                    ItemsSource = itemsSource,
                    XBindingPath = xBindingPath,
                    YBindingPath = yBindingPath,
                    StrokeWidth = lineWidth,
                    Alpha = alpha,
                    Label = label,
                    LegendIcon = legendIcon,
                    Color = lineColor
                };
                // Dashes of 2 and gaps of 3, with the pattern starting at phase 4.
                fastLineSeries.PathEffect = new Android.Graphics.DashPathEffect(new float[] { 2, 3 }, 4);
                splineSeries = fastLineSeries;
            }
            else
            {
                // A monotonic spline does not swing beyond neighbouring values between points, so
                // temperature curves show no false peaks.
                splineSeries = new SplineSeries()
                {
                    ItemsSource = itemsSource,
                    XBindingPath = xBindingPath,
                    YBindingPath = yBindingPath,
                    SplineType = SplineType.Monotonic,
                    StrokeWidth = lineWidth,
                    Alpha = alpha,
                    Label = label,
                    LegendIcon = legendIcon,
                    Color = lineColor
                };
            }

            // The series gets its own opposed numeric axis. Without fixed bounds its range is
            // rounded to whole values, and labels are spaced one unit apart.
            if (isAllowMultipleAxis)
            {
                // Gridlines for this axis show only in full screen and only when the axis itself
                // is visible.
                var rightAxis = new NumericalAxis()
                {
                    OpposedPosition = true,
                    ShowMajorGridLines = ConfigureCharts.IsFullScreen && isSecondAxisVisible
                };

                splineSeries.YAxis = rightAxis;

                if (minMax.Item1 != null && minMax.Item2 != null)
                {
                    rightAxis.Minimum = (double)minMax.Item1;
                    rightAxis.Maximum = (double)minMax.Item2;
                }
                else
                {
                    rightAxis.RangePadding = NumericalPadding.Round;
                }

                rightAxis.Visibility = isSecondAxisVisible ? Com.Syncfusion.Charts.Visibility.Visible : Com.Syncfusion.Charts.Visibility.Collapsed;
                rightAxis.Interval = 1;

                var statusBarDp = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 2, _context.Resources.DisplayMetrics);
                // The negative offset moves the unit labels up into the top padding that
                // InitCharts adds, leaving a 2 dp gap.
                var offset = -chart.PaddingTop + statusBarDp;
                var xAxisLeft = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 15, _context.Resources.DisplayMetrics);
                // The right-hand unit label is placed relative to the grandparent view's width, so
                // the chart must already be attached two levels deep and laid out; otherwise
                // Parent.Parent is null or the width is 0.
                var xAxisRight = ((Android.Views.View)(chart.Parent.Parent)).Width - Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 20, _context.Resources.DisplayMetrics);

                // The left unit sits 15 dp from the chart's left edge and the right unit 20 dp in
                // from the grandparent's right edge, both at the same height.
                AddAnnotation(chart, xAxisLeft, offset, leftUnit);
                AddAnnotation(chart, xAxisRight, offset, rightUnit);

                AxisLineVisibility(rightAxis);
            }
            else
            {
                // Without its own axis, any fixed bounds go onto the chart's shared numeric axis,
                // so they affect every series plotted against it.
                if (minMax.Item1 != null && minMax.Item2 != null)
                {
                    var secondaryAxis = chart.SecondaryAxis as NumericalAxis;
                    if (secondaryAxis != null)
                    {
                        secondaryAxis.Minimum = (double)minMax.Item1;
                        secondaryAxis.Maximum = (double)minMax.Item2;
                    }
                }

                // Only the left unit label is written in this branch.
                var statusBarDp = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 2, _context.Resources.DisplayMetrics);
                var offset = -chart.PaddingTop + statusBarDp;
                var xAxisLeft = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 15, _context.Resources.DisplayMetrics);
                AddAnnotation(chart, xAxisLeft, offset, leftUnit);
            }

            // Data labels stay off; values are read through the tooltip behavior added by
            // InitCharts.
            splineSeries.DataMarker.ShowLabel = false;
            splineSeries.TooltipEnabled = true;        
            chart.Series.Add(splineSeries);
            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Collapsed;
        }

        /// <summary>
        /// Same layout as SplineChart, but drawn as rectangle markers of lineWidth by lineHeight.
        /// The unit labels are fixed to "kW" and "°C" and are added only with isAllowMultipleAxis,
        /// and no interval is set on the right axis.
        /// </summary>
        public void ScatterChart(SfChart chart, System.Collections.IEnumerable itemsSource, string label, Tuple<int?, int?> minMax, Color lineColor, bool isAllowMultipleAxis = false, bool isSecondAxisVisible = false, float lineWidth = 2.0f, float lineHeight = 2.0f, float alpha = 1f, ChartLegendIcon legendIcon = ChartLegendIcon.SeriesType, string xBindingPath = "TimestampLocal", string yBindingPath = "AverageValue")
        {
            chart.Annotations.Clear();

            var scatterSeriesRight = new ScatterSeries
            {
                ItemsSource = itemsSource,
                XBindingPath = xBindingPath,
                YBindingPath = yBindingPath,
                ScatterWidth = lineWidth,
                ScatterHeight = lineHeight,
                ShapeType = ChartScatterShapeType.Rectangle,
                Alpha = alpha,
                Label = label,
                LegendIcon = legendIcon,
            };

            if (isAllowMultipleAxis)
            {
                var rightAxis = new NumericalAxis() { OpposedPosition = true,  ShowMajorGridLines = ConfigureCharts.IsFullScreen && isSecondAxisVisible };
                
                scatterSeriesRight.YAxis = rightAxis;

                if (minMax.Item1 != null && minMax.Item2 != null)
                {
                    rightAxis.Minimum = (double)minMax.Item1;
                    rightAxis.Maximum = (double)minMax.Item2;
                }
                else
                {
                    rightAxis.RangePadding = NumericalPadding.Round;
                }
                
                rightAxis.Visibility = isSecondAxisVisible ? Com.Syncfusion.Charts.Visibility.Visible : Com.Syncfusion.Charts.Visibility.Collapsed;
                
                var statusBarDp = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 2, _context.Resources.DisplayMetrics);
                var offset = -chart.PaddingTop  + statusBarDp;
                var xAxisLeft = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 15, _context.Resources.DisplayMetrics);
                // Like SplineChart, this needs the chart attached two levels deep and already laid
                // out.
                var xAxisRight = ((Android.Views.View)(chart.Parent.Parent)).Width - Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 20, _context.Resources.DisplayMetrics);

                AddAnnotation(chart, xAxisLeft, offset, "kW");
                AddAnnotation(chart, xAxisRight, offset, "°C");

                AxisLineVisibility(rightAxis);
            }
            scatterSeriesRight.Color = lineColor;
            chart.Series.Add(scatterSeriesRight);
            scatterSeriesRight.DataMarker.ShowLabel = false;
            scatterSeriesRight.TooltipEnabled = true;

            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Collapsed;
        }

        /// <summary>
        /// Adds columns bound to TimestampLocal and AverageValue in BarsColor. When minMax is given
        /// with both ends, the shared numeric axis gets those bounds, since the bars have no axis
        /// of their own.
        /// </summary>
        public void BarChart(SfChart chart, System.Collections.IEnumerable itemsSource, string label, Tuple<double?, double?> minMax = null)
        {
            chart.Annotations.Clear();

            var columnSeries2 = new ColumnSeries
            {
                ItemsSource = itemsSource,
                XBindingPath = "TimestampLocal",
                YBindingPath = "AverageValue",
                Color = ConfigureCharts.BarsColor,
                Label = label,
                StrokeColor = ConfigureCharts.BarsColor,
                StrokeWidth = 1
            };
            columnSeries2.DataMarker.ShowLabel = false;
            columnSeries2.TooltipEnabled = true;

            if (minMax != null)
            {
                if (minMax.Item1 != null && minMax.Item2 != null)
                {
                    var rightAxis = chart.SecondaryAxis as NumericalAxis;
                    if (rightAxis != null)
                    {
                        rightAxis.Minimum = (double)minMax.Item1;
                        rightAxis.Maximum = (double)minMax.Item2;
                    }
                }
            }

            chart.Series.Add(columnSeries2);

            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Collapsed;
        }

        /// <summary>
        /// Adds a filled monotonic spline against the shared numeric axis. Unlike the other series
        /// helpers, it keeps existing annotations.
        /// </summary>
        public void SplineAreaChart(SfChart chart, System.Collections.IEnumerable itemsSource, Tuple<double?, double?> minMax, Color lineColor, string leftUnit = "NOK", float alpha = 1f, string xBindingPath = "TimestampLocal", string yBindingPath = "AverageValue")
        {
            var splineAreaSeries1 = new SplineAreaSeries
            {
                ItemsSource = itemsSource,
                XBindingPath = xBindingPath,
                YBindingPath = yBindingPath,
                SplineType = SplineType.Monotonic,
                Alpha = alpha
            };

            if (minMax != null)
            {
                if (minMax.Item1 != null && minMax.Item2 != null)
                {
                    var rightAxis = chart.SecondaryAxis as NumericalAxis;
                    if (rightAxis != null)
                    {
                        rightAxis.Minimum = (double)minMax.Item1;
                        rightAxis.Maximum = (double)minMax.Item2;
                    }
                }
            }

            splineAreaSeries1.Color = lineColor;
            splineAreaSeries1.DataMarker.ShowLabel = false;
            splineAreaSeries1.TooltipEnabled = true;
            chart.Series.Add(splineAreaSeries1);
    
            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Collapsed;
        }

        /// <summary>
        /// Maps a period to the axis interval unit. Both day periods map to hours, so the hour
        /// spacing in AssignInterval covers the 10-minute view too.
        /// </summary>
        public static DateTimeIntervalType ChartPeriodTypeToSFInterval(ChartPeriodType periodType)
        {
            switch (periodType)
            {
                case ChartPeriodType.Last24HoursWith10MinStep:
                    return DateTimeIntervalType.Hours;
                case ChartPeriodType.Last24HoursWith1HourStep:
                    return DateTimeIntervalType.Hours;
                case ChartPeriodType.LastWeekWith1DayStep:
                case ChartPeriodType.LastMonthWith1DayStep:
                    return DateTimeIntervalType.Days;
                case ChartPeriodType.LastYearWith1MonthStep:
                    return DateTimeIntervalType.Months;
                default:
                    return DateTimeIntervalType.Auto;
            }
        }

        /// <summary>
        /// count includes only non-null buckets, while watts also counts every non-null bucket. The
        /// ratio is therefore 1 whenever some data exists, and NaN when all values are null, which
        /// makes the check false.
        /// </summary>
        private bool CheckIfWattToKWattFixNeeded(List<ProjectMetricBucketValue> dataset)
        {
            var maxToneThreshold = 0.13;
            // Buckets whose AverageValue is null are left out of the count.
            var count = dataset.Count(d => d.AverageValue != null);
            var watts = dataset.Count(c => c.AverageValue != null || c.AverageValue > 1000);
            if (!((float)watts / count > maxToneThreshold))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Indexes 0 to 23 give one-hour ranges; for example, 7 gives "07:00 - 08:00". Index 24 has
        /// its own string, and any other index, such as 30, gives its plain number.
        /// </summary>
        private string Tariff24hToString(int index)
        {
            switch (index)
            {
                case 0:
                    return "00:00 - 01:00";
                case 1:
                    return "01:00 - 02:00";
                case 2:
                    return "02:00 - 03:00";
                case 3:
                    return "03:00 - 04:00";
                case 4:
                    return "04:00 - 05:00";
                case 5:
                    return "05:00 - 06:00";
                case 6:
                    return "06:00 - 07:00";
                case 7:
                    return "07:00 - 08:00";
                case 8:
                    return "08:00 - 09:00";
                case 9:
                    return "09:00 - 10:00";
                case 10:
                    return "10:00 - 11:00";
                case 11:
                    return "11:00 - 12:00";
                case 12:
                    return "12:00 - 13:00";
                case 13:
                    return "13:00 - 14:00";
                case 14:
                    return "14:00 - 15:00";
                case 15:
                    return "15:00 - 16:00";
                case 16:
                    return "16:00 - 17:00";
                case 17:
                    return "17:00 - 18:00";
                case 18:
                    return "18:00 - 19:00";
                case 19:
                    return "19:00 - 20:00";
                case 20:
                    return "20:00 - 21:00";
                case 21:
                    return "21:00 - 22:00";
                case 22:
                    return "22:00 - 23:00";
                case 23:
                    return "23:00 - 24:00";
                case 24:
                    return "24:00 - 01:00";
                default:
                    return index.ToString();
            }
        }

        /// <summary>
        /// Draws the main meter as bars and the outside temperature as a spline on its own right
        /// axis. Items come from GetGroupOfMetrics and are matched to value sets by MetricId. The
        /// result is 204 when neither metric has usable values.
        /// </summary>
        private ApiException DrawOutsideTemperatureAndMainMeter(SmartChart smartChart, SfChart chart, List<ProjectMetricItem> desirableItems, SmartMetrics smartMetric)
        {
            ApiException exception = null;
            var isHasData = false;

            // The period was stored in the Tag by DrawChart just before this call.
            var period = (ChartPeriodType)((int[])chart.Tag)[1];

            var unit = "W";

            // Only the first main meter item is used. A KW metric keeps "kW" and is not converted.
            var metricItem = desirableItems.Find(m => m.Type == ProjectMetricType.MainMeter);
            if (metricItem != null)
            {
                unit = metricItem.Unit == ProjectMetricUnit.KW ? "kW" : "W";

                var metric = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == metricItem.MetricId);
                if (metric != null)
                {
                    // The meter needs at least one positive value; data that is all null or all
                    // zero draws no bars.
                    if (metric.Values.Any(d => d.AverageValue != null && d.AverageValue.Value > 0))
                    {
                        // Both branches build new bucket objects, so the energy multiplication
                        // below does not change the buckets held in the metric cache.
                        List<ProjectMetricBucketValue> datasetToDisplay = null;
                        // The displayed unit changes to kW only for watt metrics that pass the
                        // check. Values are divided by 1000, and nulls become 0 in the process.
                        if (metricItem.Unit == ProjectMetricUnit.Watt && CheckIfWattToKWattFixNeeded(metric.Values))
                        {
                            unit = "kW";
                            datasetToDisplay = metric.Values.Select(v => new ProjectMetricBucketValue { TimestampLocal = v.TimestampLocal, AverageValue = (v.AverageValue ?? 0) / 1000 }).ToList();
                        } else
                        {
                            datasetToDisplay = metric.Values.Select(v => new ProjectMetricBucketValue { TimestampLocal = v.TimestampLocal, AverageValue = v.AverageValue }).ToList();
                        }
                        
                        // Hourly and daily buckets are turned into energy by adding "h" to the
                        // unit and multiplying each value. The 10-minute period keeps showing
                        // power.
                        if (period == ChartPeriodType.LastMonthWith1DayStep ||
                            period == ChartPeriodType.LastWeekWith1DayStep ||
                            period == ChartPeriodType.Last24HoursWith1HourStep)
                        {
                            unit += "h";
                            var mul = ChartDataManager.GetWattPerHourMultiplier(period);

                            // Null buckets stay null, so gaps stay gaps. For example, 1.2 kW on
                            // the week view becomes 28.8 kWh.
                            datasetToDisplay.ForEach(d => d.AverageValue = (d.AverageValue == null) ? (double?)null : ((d.AverageValue ?? 0) * mul));
                        }

                        // BarChart sets fixed bounds on the primary secondary axis. The
                        // temperature spline then uses its own right axis, so the two scales stay
                        // independent.
                        BarChart(chart, datasetToDisplay, ConfigureCharts.ConsumptionLabel, smartMetric.UpdateMinMax(ProjectMetricType.MainMeter, period, datasetToDisplay));
                        isHasData = true;
                    }
                }
            }
            // Here one non-null value is enough, so zero and negative readings count as data.
            metricItem = desirableItems.Find(m => m.Type == ProjectMetricType.OutsideTemperature);
            if (metricItem != null)
            {
                var metric = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == metricItem.MetricId);
                if (metric != null)
                {
                    if (metric.Values.Any(d => d.AverageValue != null))
                    {
                        // The left unit label shows the meter unit worked out above, or "W" when
                        // no meter was found.
                        SplineChart(chart, metric.Values, ConfigureCharts.OutsideTemperatureLabel, smartMetric.UpdateMinMax(ProjectMetricType.OutsideTemperature, period, metric.Values, true, true, true), ConfigureCharts.ActiveThemeColor, isAllowMultipleAxis: true, isSecondAxisVisible: true, leftUnit: unit, rightUnit: "°C");
                        isHasData = true;
                    }
                }
            }

            // The legend settings apply even when nothing was drawn.
            chart.Legend.OverflowMode = ChartLegendOverflowMode.Wrap;
            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
            chart.Legend.DockPosition = ChartDock.Bottom;
            chart.Legend.Orientation = ChartOrientation.Horizontal;
            chart.Legend.IconVisibility = Com.Syncfusion.Charts.Visibility.Visible;

            if (isHasData == false)
            {
                exception = new ApiException("No Content", 204, "", null);
            }
            return exception;
        }

        /// <summary>
        /// Draws heat power bars plus measured and set temperature lines for one zone. On the
        /// 10-minute day view it also shades the adaptive-mode stretches as preheating regions.
        /// Every metric is looked up by type and zone.Id, and the result is 204 when none has a
        /// positive value.
        /// </summary>
        private ApiException DrawRoomTemperatureAndHeatPower(Veltelio.Zone zone, SmartChart smartChart, SfChart chart, List<ProjectMetricItem> desirableItems, SmartMetrics smartMetric)
        {
            ApiException exception = null;
            var maxValueConsumption = 0.0;
            List<RoomModeAnnotation> regionsToAnnotate = null;
            var isHasData = false;

            var period = (ChartPeriodType)((int[])chart.Tag)[1];

            var unit = "W";

            List<ProjectMetricBucketValue> consumptionDatasetToDisplay = null;
            // Each lookup takes the first item of that type for the zone.
            var metricItem = desirableItems.Find(m => m.Type == ProjectMetricType.HeatPower && m.ZoneId == zone.Id);
            if (metricItem != null)
            {
                unit = metricItem.Unit == ProjectMetricUnit.KW ? "kW" : "W";

                var metric = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == metricItem.MetricId);
                if (metric != null)
                {
                    // Only a metric with at least one positive value counts as data. An all-zero
                    // series is treated like a missing one.
                    if (metric.Values.Any(d => d.AverageValue != null && d.AverageValue.Value > 0))
                    {
                        // The cache list is used as it is. Unlike the main meter chart, no kW
                        // conversion or Wh multiplier is applied here.
                        consumptionDatasetToDisplay = metric.Values;

                        // Max ignores null buckets, and an all-null result gives 0, which the
                        // rectangle height later raises to 1.
                        maxValueConsumption = metric.Values.Max(v => v.AverageValue) ?? 0;

                        isHasData = true;
                    }
                }
            }

            List<ProjectMetricBucketValue> measuredTempDatasetToDisplay = null;
            metricItem = desirableItems.Find(m => m.Type == ProjectMetricType.RoomMeasuredTemperature && m.ZoneId == zone.Id);
            if (metricItem != null)
            {
                var metric = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == metricItem.MetricId);
                if (metric != null)
                {
                    if (metric.Values.Any(d => d.AverageValue != null && d.AverageValue.Value > 0))
                    {
                        measuredTempDatasetToDisplay = metric.Values;
                        isHasData = true;
                    }
                }
            }

            List<ProjectMetricBucketValue> setTempDatasetToDisplay = null;
            metricItem = desirableItems.Find(m => m.Type == ProjectMetricType.RoomSetTemperature && m.ZoneId == zone.Id);
            if (metricItem != null)
            {
                var metric = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == metricItem.MetricId);
                if (metric != null)
                {
                    if (metric.Values.Any(d => d.AverageValue != null && d.AverageValue.Value > 0))
                    {
                        setTempDatasetToDisplay = metric.Values;
                        isHasData = true;
                    }
                }

                // Preheating regions are computed only for the 10-minute day view, since their
                // indexes are used as bucket positions on the category axis.
                if (smartMetric.ChartPeriodType == ChartPeriodType.Last24HoursWith10MinStep)
                {
                    ProjectMetricValueSet modeMetricSet = null;
                    var metricModeItem = desirableItems.Find(m => m.Type == ProjectMetricType.RoomMode && m.ZoneId == zone.Id);
                    // Regions are searched only when the zone also has a RoomMode metric and a
                    // set-temperature value set was found.
                    if (metricModeItem != null && metric != null)
                    {
                        modeMetricSet = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == metricModeItem.MetricId);

                        regionsToAnnotate = modeMetricSet != null ? FindRegionAnnotations(RoomModeType.Adaptive, modeMetricSet) : null;
                        if (regionsToAnnotate != null && regionsToAnnotate.Count > 0 && setTempDatasetToDisplay != null)
                        {
                            // The set-temperature buckets from the metric cache are changed in
                            // place, so the ramp remains in the cached values.
                            ApplyPreheatingToSetRoomTemperature(setTempDatasetToDisplay, regionsToAnnotate);
                        }
                    }
                }
            }

            // The measured and set temperatures share one min/max, so both lines are drawn against
            // the same right axis scale.
            var mergedDatasetForMinMax = (measuredTempDatasetToDisplay != null && setTempDatasetToDisplay != null) ?
                measuredTempDatasetToDisplay.Concat(setTempDatasetToDisplay).ToList() :
                (measuredTempDatasetToDisplay != null) ?
                    measuredTempDatasetToDisplay.ToList() :
                    (setTempDatasetToDisplay != null) ?
                    setTempDatasetToDisplay.ToList() :
                    (List<ProjectMetricBucketValue>)null;

            // Computed before any series is added and shared by both temperature lines and the
            // legend-only series.
            var minmax = smartMetric.UpdateMinMax(ProjectMetricType.RoomSetTemperature, period, mergedDatasetForMinMax, true, true, true);

            // Bars come first on the shared numeric axis, then the lines, each on its own right
            // axis.
            if (consumptionDatasetToDisplay != null)
            {
                BarChart(chart, consumptionDatasetToDisplay, ConfigureCharts.ConsumptionLabel, smartMetric.UpdateMinMax(ProjectMetricType.HeatPower, period, consumptionDatasetToDisplay));
            }
            if (measuredTempDatasetToDisplay != null)
            {
                SplineChart(chart, measuredTempDatasetToDisplay, ConfigureCharts.MeasuredRoomTemperatureLabel, minmax, this.ConfigureCharts.ActiveThemeColor, isAllowMultipleAxis: true, isSecondAxisVisible: true, leftUnit: unit, rightUnit: "°C", lineWidth: 2, isDashed: false, alpha: 2, legendIcon: ChartLegendIcon.Rectangle);
            }
            if (setTempDatasetToDisplay != null)
            {
                // The set temperature is thinner, dashed and faded, and its right axis is
                // collapsed so that only the measured line's axis shows.
                SplineChart(chart, setTempDatasetToDisplay, ConfigureCharts.SetRoomTemperatureLabel, minmax, this.ConfigureCharts.SetTemperatureColor, isAllowMultipleAxis: true, isSecondAxisVisible: false, leftUnit: unit, rightUnit: "°C", lineWidth: 1, isDashed: true, alpha: 0.6f, legendIcon: ChartLegendIcon.Line);
            }
            if (regionsToAnnotate != null)
            {
                // A one-point dummy series exists only to give the preheating shading a legend
                // entry; its data is not meant to be visible.
                SplineChart(chart, new List<SimpleDoubleDataset> { new SimpleDoubleDataset { Value = 0, Name = "" } }, ConfigureCharts.PreheatingLabel, minmax, this.ConfigureCharts.AdptiveHeatingBorderColor, isAllowMultipleAxis: true, isSecondAxisVisible: false, leftUnit: unit, rightUnit: "°C", lineWidth: 2, isDashed: false, alpha: 0.6f, legendIcon: ChartLegendIcon.Circle, xBindingPath: "Name", yBindingPath: "Value");
                // The rectangles are placed in axis value units, from 0 up to three times the
                // highest consumption, with at least 1 so they always have height.
                AddRegionAnnotations(chart, regionsToAnnotate, Math.Max(maxValueConsumption, 1));
            }

            chart.Legend.OverflowMode = ChartLegendOverflowMode.Wrap;
            chart.Legend.Visibility = Com.Syncfusion.Charts.Visibility.Visible;
            chart.Legend.DockPosition = ChartDock.Bottom;
            chart.Legend.Orientation = ChartOrientation.Horizontal;
            chart.Legend.IconVisibility = Com.Syncfusion.Charts.Visibility.Visible;

            if (isHasData == false)
            {
                exception = new ApiException("No Content", 204, "", null);
            }

            return exception;
        }

        /// <summary>
        /// Works only on the 10-minute day view and changes the caller's buckets in place. For 20,
        /// 20, 20, 21 the pair at 0 and 1 is equal, so index 0 becomes null, while the pair at 2
        /// and 3 differs, giving null, 20, 20, 21.
        /// </summary>
        private void PrepareSetTemperatureDatasets(List<ProjectMetricBucketValue> setTempBuckets, ChartPeriodType chartPeriodType)
        {
            if (!(chartPeriodType == ChartPeriodType.Last24HoursWith10MinStep))
            {
                return;
            }
            // Within adjacent pairs starting at an even index, the first value is cleared when
            // both values are equal, which thins out flat stretches of the 10-minute
            // set-temperature line.
            for (int i = 0; i < setTempBuckets.Count - 1; i++)
            {
                if (i % 2 == 0)
                {
                    if (setTempBuckets[i].AverageValue != null && setTempBuckets[i + 1].AverageValue != null)
                    {
                        if (setTempBuckets[i].AverageValue == setTempBuckets[i + 1].AverageValue)
                        {
                            setTempBuckets[i].AverageValue = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For ten buckets, i = 0, 4 and 8 clear indexes 0, 1, 4, 5, 8 and 9. The loop stops one
        /// short of the end, so i + 1 stays in range.
        /// </summary>
        private void PrepareConsumptionDatasets(List<ProjectMetricBucketValue> consumptionBuckets, ChartPeriodType chartPeriodType)
        {
            if (!(chartPeriodType == ChartPeriodType.Last24HoursWith10MinStep))
            {
                return;
            }

            // Every fourth bucket and the bucket after it are cleared, dropping 2 out of every 4
            // consumption bars; this changes the caller's list in place.
            for (int i = 0; i < consumptionBuckets.Count - 1; i++)
            {
                if ((i) % 4 == 0)
                {
                    consumptionBuckets[i].AverageValue = null;
                    consumptionBuckets[i + 1].AverageValue = null;
                }
            }
        }

        /// <summary>
        /// Fills isolated zero temperature readings in place with the value that follows. For 21,
        /// 0, 22 the zero becomes 22 and the next search finds no zero. For 21, 0, 0, 22 the first
        /// zero is followed by another zero, so the list is left as it is.
        /// </summary>
        private void FixGapsInTemperature(List<ProjectMetricBucketValue> tempBuckets)
        {
            var index = 0;
            while (index >= 0)
            {
                // Each pass takes the first zero reading and copies the next bucket's value into
                // it. The loop stops at a zero in the first or last bucket, or at one followed by
                // null or zero, even if later zeros remain.
                index = tempBuckets.FindIndex(v => v.AverageValue != null && v.AverageValue == 0);
                var length = tempBuckets.Count;
                if (index > 0 && index < length - 1)
                {
                    // Since index is the first zero, the bucket before it is null or non-zero, so
                    // the left-hand test always holds and only the right-hand neighbour decides.
                    if ((tempBuckets[index - 1].AverageValue != null && tempBuckets[index - 1].AverageValue != 0 || tempBuckets[index - 1].AverageValue == null) && tempBuckets[index + 1].AverageValue != null && tempBuckets[index + 1].AverageValue != 0)
                    {
                        tempBuckets[index].AverageValue = tempBuckets[index + 1].AverageValue;
                        continue;
                    }
                }

                // Setting -1 ends the loop for every case not handled above, including when no
                // zero is found.
                index = -1;
            }
        }

        /// <summary>
        /// Regions are bucket indexes into the same 10-minute series as the mode metric, so both
        /// series must line up index for index.
        /// </summary>
        private void ApplyPreheatingToSetRoomTemperature(List<ProjectMetricBucketValue> setTempBuckets, List<RoomModeAnnotation> annotations)
        {
            foreach (var an in annotations)
            {
                // A missing value at either end of a region counts as 0.
                var startValue = setTempBuckets[an.StartIndex].AverageValue ?? 0;
                var rise = (setTempBuckets[an.EndIndex].AverageValue ?? 0) - startValue;
                var value = startValue;
                // Only a rise above 0.7 degrees is spread out. For example, 20.0 rising to 21.0
                // over 5 buckets gives steps of 0.2, so the inner buckets hold 20.2, 20.4, 20.6
                // and 20.8.
                if (rise > 0.7)
                {
                    // The step divides by the region's width in buckets, so the last inner bucket
                    // lands one step below the end value.
                    var step = rise / (an.EndIndex - an.StartIndex);
                    for (int i = an.StartIndex + 1; i < an.EndIndex; i++)
                    {
                        value += step;
                        setTempBuckets[i].AverageValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// A centred text view used as a doughnut's CenterView. Its text is set by DonutChart and
        /// Chart_SelectionChanged.
        /// </summary>
        private TextView CreateCenterLabel()
        {
            TextView view = new TextView(_context);
            view.SetTextColor(ConfigureCharts.TextColor);
            view.TextAlignment = TextAlignment.Center;
            view.Gravity = GravityFlags.CenterHorizontal | GravityFlags.CenterVertical;
            return view;
        }

        /// <summary>
        /// Finds runs of consecutive buckets whose value truncates to roomMode and returns their
        /// start and end indexes. For modes X, A, A, A, X, A, where A is the adaptive mode, the
        /// first run gives 1 to 3, and the single A on the last bucket gives nothing, so one region
        /// results.
        /// </summary>
        private List<RoomModeAnnotation> FindRegionAnnotations(RoomModeType roomMode, ProjectMetricValueSet valueSet)
        {
            var index = 0;
            var list = new List<RoomModeAnnotation>();
            var length = valueSet.Values.Count;
            while (index != -1)
            {
                // The search restarts at the end of the previous run, and each bucket's value is
                // truncated to int before it is compared with the mode's enum value.
                index = valueSet.Values.FindIndex(index, v => v.AverageValue != null && (int)v.AverageValue.Value == (int)roomMode);
                if (index >= 0 && index < length)
                {
                    // A match on the last bucket has no following bucket to close a run, so it
                    // yields no region.
                    if (index == length - 1)
                    {
                        break;
                    }

                    // If the matched bucket is followed at once by a different one, the region has
                    // equal start and end, and AddRegionAnnotations skips it.
                    for (int i = index + 1; i < length; i++)
                    {
                        // A run ends at the first bucket with another mode or no value; when the
                        // scan reaches the final bucket, EndIndex becomes i - 1, so that last
                        // bucket is left out of the region.
                        if (valueSet.Values[i].AverageValue != null && (int)valueSet.Values[i].AverageValue.Value != (int)roomMode || valueSet.Values[i].AverageValue == null || i == length - 1)
                        {
                            list.Add(new RoomModeAnnotation
                            {
                                StartIndex = index,
                                EndIndex = i - 1,
                                RoomModeType = roomMode
                            });
                            // Moving the index past the end makes the next FindIndex return -1,
                            // which ends the outer loop.
                            index = ((i == length - 1) ? (i + 1) : i);
                            break;
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Draws heat power as doughnuts in one of three ways chosen by the SmartChart flags: the
        /// first value set's buckets for the average view, per-zone sums when grouping with a
        /// loaded project, and otherwise the zone's own heat-power buckets.
        /// </summary>
        private ApiException DrawHeatPowerOnly(Veltelio.Zone zone, SmartChart smartChart, SfChart chart, List<ProjectMetricItem> desirableItems, SmartMetrics smartMetric, bool isTileView)
        {
            ApiException exception = null;

            var isAvg = smartChart.IsMakeAvg;
            var isGroup = smartChart.IsMakeGroup;
            // DrawChart's empty check ensures that MetricValues has at least one entry before
            // index 0 is read.
            if (isAvg)
            {
                // The average view draws only the first metric set returned, with no zone filter.
                DonutChart(chart, smartMetric.MetricValues[0].Values, isTileView, true);                
            } else if (isGroup && Veltelio.ProjectData.Global.Project != null)
            {
                // GroupData returns SimpleDoubleDataset items, so the bindings switch to Name and
                // Value.
                var dict = GroupData(desirableItems, smartMetric);
                if (dict.Any(d => d.Value > 0))
                {
                    DonutChart(chart, dict, isTileView, true, "Name", "Value");
                } else
                {
                    exception = new ApiException("No Content", 204, "", null);
                }
            }
            else
            {
                foreach (var metricItem in desirableItems)
                {
                    // Items with no value set in the cache are skipped and leave the result
                    // unchanged.
                    var values = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == metricItem.MetricId);
                    if (values != null)
                    {
                        // Each matching zone's heat-power set is drawn as a new doughnut; other
                        // items set 204, and a later match does not clear that exception.
                        if (metricItem.Type == ProjectMetricType.HeatPower && values.Values?.Count > 0 && metricItem.ZoneId == zone.Id)
                        {
                            DonutChart(chart, values.Values, isTileView, true);
                        }
                        else
                        {
                            exception = new ApiException("No Content", 204, "", null);
                        }
                    }
                }
            }
            return exception;
        }

        /// <summary>
        /// Sums each item's bucket values, ignoring nulls, and collects one SimpleDoubleDataset per
        /// zone name. It needs Global.Project, which DrawHeatPowerOnly checks before calling.
        /// </summary>
        private static List<SimpleDoubleDataset> GroupData(List<ProjectMetricItem> desirableItems, SmartMetrics smartMetric)
        {
            var dict = new List<SimpleDoubleDataset>{ };
            foreach (var metricItem in desirableItems)
            {
                var values = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == metricItem.MetricId);
                if (values != null)
                {
                    // Metrics are summed per zone name, ignoring case, so different zone ids with
                    // the same name end up in one slice. Metrics whose zone cannot be found are
                    // skipped.
                    var aZone = Veltelio.ProjectData.Global.Project.Zones?.Where(z => z.Key == metricItem.ZoneId)?.Select(v => v.Value)?.FirstOrDefault();
                    var sum = values.Values.Sum(a => a.AverageValue) ?? 0;
                    if (aZone != null)
                    {
                        var indexAt = dict.FindIndex(d => d.Name.Equals(aZone.Name, StringComparison.CurrentCultureIgnoreCase));
                        if (indexAt >= 0)
                        {
                            dict[indexAt].Value = (dict[indexAt].Value ?? 0) + sum;
                        } else
                        {
                            dict.Add(new SimpleDoubleDataset { Name = aZone.Name, Value = sum });
                        }
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Builds a doughnut of energy use by group for the grouped variant. Sub-meter sums are
        /// collected per group name, and a remaining slice covers a clear gap up to the main meter.
        /// Slices are passed with isAllowOther false, so the library does not merge them.
        /// </summary>
        private ApiException DrawEnergyDistribution(Veltelio.Zone zone, SmartChart smartChart, SfChart chart, List<ProjectMetricItem> desirableItems, SmartMetrics smartMetric, bool isTileView)
        {
            ApiException exception = null;

            var isAvg = smartChart.IsMakeAvg;
            var isGroup = smartChart.IsMakeGroup;

            // Only the grouped variant draws anything. Without IsMakeGroup the chart stays cleared
            // and no exception is returned.
            if (isGroup)
            {
                var dict = new List<SimpleDoubleDataset>{ };
                // Only the first main meter item is compared with the groups.
                var mainMeter = desirableItems.FirstOrDefault(w => w.Type == ProjectMetricType.MainMeter);
                // Groups are processed in descending enum order. The main meter is kept separate
                // so it can be compared with the sum of the sub-meters.
                var energyTypes = desirableItems.Where(w => w.Type != ProjectMetricType.MainMeter).Select(m => m.Group).Distinct().OrderByDescending(o => o);

                double sumKW = 0;
                foreach (var energy in energyTypes)
                {
                    // Slice names are fixed identifiers; the legend handler in InitCharts
                    // translates them for display.
                    var energyName = ProjectMetricEnergyGroupToString(energy);

                    foreach (var metricItem in desirableItems.Where(m => m.Group == energy && m.Type != ProjectMetricType.MainMeter).ToList())
                    {
                        var set = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == metricItem.MetricId);
                        if (set != null)
                        {
                            var sum = set.Values.Sum(a => a.AverageValue) ?? 0;
                            // kW metrics are scaled by 1000 so that all slices are in watts, the
                            // unit the centre label divides by.
                            if (metricItem.Unit == ProjectMetricUnit.KW)
                            {
                                sum *= 1000;
                            }

                            var indexAt = dict.FindIndex(d => d.Name.Equals(energyName, StringComparison.CurrentCultureIgnoreCase));
                            sumKW += sum;
                            // sumKW counts every sub-meter, including those too small to get their
                            // own slice. A group whose first sum is 1 or less is dropped, but a
                            // later sum for that group still gets added once a slice exists.
                            if (indexAt >= 0)
                            {
                                dict[indexAt].Value = (dict[indexAt].Value ?? 0) + sum;
                            } else if (sum > 1)
                            {
                                dict.Add(new SimpleDoubleDataset { Name = energyName, Value = sum });
                            }
                        }
                    }
                }
                
                if (mainMeter != null)
                {
                    var set = smartMetric.MetricValues.FirstOrDefault(v => v.MetricId == mainMeter.MetricId);
                    if (set != null)
                    {
                        // Null buckets are ignored, and an all-null set sums to 0.
                        var sum = set.Values.Sum(a => a.AverageValue) ?? 0;
                        if (mainMeter.Unit == ProjectMetricUnit.KW)
                        {
                            sum *= 1000;
                        }
                        // A main meter reading of zero is replaced by the sub-meter total. In that
                        // case diff is 0 and no remaining slice is added.
                        if (Math.Abs(sum) < 0.00001)
                        {
                            sum = sumKW;
                        }

                        // Totals of 1e9 or more are treated as unusable, and no remaining slice is
                        // added. For example, a main meter of 10000 with sub-meters of 9000 gives
                        // diff 1000, which is 10%, so a remaining slice is added; the gap must be
                        // both positive and above 1%.
                        if (sum < 1000000000)
                        {
                            // percentDiff is the share of the main meter reading that no sub-meter
                            // accounts for.
                            var diff = sum - sumKW;
                            var percentDiff = diff / sum;
                            if ( diff > 0 && percentDiff > 0.01)
                            {
                                dict.Add(new SimpleDoubleDataset { Name = ConfigureCharts.RemainingLabel, Value = diff });
                            }
                        }
                    }
                }
                
                // The doughnut is drawn when any slice is positive, otherwise the result is 204.
                if (dict.Any(d => d.Value > 0))
                {
                    DonutChart(chart, dict, isTileView, false, "Name", "Value");
                } else
                {
                    exception = new ApiException("No Content", 204, "", null);
                }
            }
            return exception;
        }

        /// <summary>
        /// Builds a marker label of name, value and "kw" from a SimpleDoubleDataset source, using
        /// the marker's index. For other sources or a null series it returns the marker's own
        /// label.
        /// </summary>
        private string FormatDoughnuLabel(DoughnutSeries series, DataMarkerLabel marker)
        {
            if (series == null) return marker.Label;
            var dataset = series.ItemsSource as List<SimpleDoubleDataset>;
            return dataset == null ? marker.Label :  $"{dataset.ElementAt(marker.Index).Name} {marker.Label} kw";
        }

        /// <summary>
        /// Sets interval unit, spacing and label format on a date-time primary axis and leaves a
        /// CategoryAxis chart unchanged. The format is taken from period each time a label is
        /// created.
        /// </summary>
        private void AssignInterval(SfChart chart, ChartPeriodType period)
        {
            var primaryAxix = chart.PrimaryAxis as DateTimeCategoryAxis;
            if (primaryAxix != null)
            {
                primaryAxix.IntervalType = ChartPeriodTypeToSFInterval(period);

                // Hourly axes label every 2nd hour in full screen and every 4th otherwise; the
                // month view uses the same spacing in days.
                if (primaryAxix.IntervalType == DateTimeIntervalType.Hours)
                {
                    primaryAxix.Interval = ConfigureCharts.IsFullScreen ? 2 : 4;
                } else if (period == ChartPeriodType.LastMonthWith1DayStep)
                {
                    primaryAxix.Interval = ConfigureCharts.IsFullScreen ? 2 : 4;
                } else
                {
                    // Week and year views label every bucket.
                    primaryAxix.Interval = 1.0;
                }

                primaryAxix.LabelCreated += (sender, e) =>
                {
                    var label = e.AxisLabel;
                    
                    label.LabelStyle = new ChartAxisLabelStyle
                    {
                        LabelFormat = GetFormatterByPeriod(period)
                    };
                };
            }
        }

        /// <summary>
        /// Maps each energy group to a fixed identifier used as the slice name and lookup key,
        /// compared ignoring case in DrawEnergyDistribution. Unknown values give "Undefined", so
        /// such groups share one slice.
        /// </summary>
        private string ProjectMetricEnergyGroupToString(ProjectMetricEnergyGroup group)
        {
            switch (group)
            {
                case ProjectMetricEnergyGroup.CarCharger:
                    return "CarCharger";
                case ProjectMetricEnergyGroup.Entertainment:
                    return "Entertainment";
                case ProjectMetricEnergyGroup.Heating:
                    return "Heating";
                case ProjectMetricEnergyGroup.Household:
                    return "Household";
                case ProjectMetricEnergyGroup.Light:
                    return "Light";
                case ProjectMetricEnergyGroup.Other:
                    return "Other";
                case ProjectMetricEnergyGroup.WaterHeater:
                    return "WaterHeater";
                case ProjectMetricEnergyGroup.Apartment:
                    return "Apartment";
                case ProjectMetricEnergyGroup.Ventilation:
                    return "Ventilation";
                case ProjectMetricEnergyGroup.Hottub:
                    return "Hottub";
                case ProjectMetricEnergyGroup.Heatpump:
                    return "Heatpump";
                default:
                    return "Undefined";
            }
        }

        /// <summary>
        /// The day views show the hour, the week the weekday name, the month the day number and the
        /// year the month name; other periods use the hour.
        /// </summary>
        private string GetFormatterByPeriod(ChartPeriodType period)
        {
            switch (period)
            {
                case ChartPeriodType.Last24HoursWith10MinStep:
                case ChartPeriodType.Last24HoursWith1HourStep:
                    return _hoursDateFormatter;
                case ChartPeriodType.LastMonthWith1DayStep:
                    return _daysDateFormatter;
                case ChartPeriodType.LastWeekWith1DayStep:
                    return _dowDateFormatter;
                case ChartPeriodType.LastYearWith1MonthStep:
                    return _monthDateFormatter;
                default:
                    return _hoursDateFormatter;
            }
        }

        /// <summary>
        /// Maps a period to a metric resolution. The month period falls to the default Day, as any
        /// other unlisted period does.
        /// </summary>
        private ProjectMetricTimeResolution GetChartPeriodToTimeResolution(ChartPeriodType period)
        {
            switch (period)
            {
                case ChartPeriodType.Last24HoursWith10MinStep:
                    return ProjectMetricTimeResolution.Minute;
                case ChartPeriodType.Last24HoursWith1HourStep:
                    return ProjectMetricTimeResolution.Hour;
                case ChartPeriodType.LastWeekWith1DayStep:
                    return ProjectMetricTimeResolution.Day;
                case ChartPeriodType.LastYearWith1MonthStep:
                    return ProjectMetricTimeResolution.Month;
                default:
                    return ProjectMetricTimeResolution.Day;
            }
        }

        /// <summary>
        /// Places text at pixel coordinates on the chart in the theme text color. It is used for
        /// the unit labels above the axes.
        /// </summary>
        private void AddAnnotation(SfChart chart, double x, double y, string text)
        {
            var annotation = new TextAnnotation
            {
                X1 = x,
                Y1 = y,
                Text = text,
                CoordinateUnit = ChartCoordinateUnit.Pixel,
            };
            annotation.LabelStyle.TextColor = ConfigureCharts.TextColor;
            chart.Annotations.Add(annotation);
        }

        /// <summary>
        /// Shades each region from its start to its end bucket index, from 0 up to the height
        /// derived from maxY.
        /// </summary>
        private void AddRegionAnnotations(SfChart chart, List<RoomModeAnnotation> list, double maxY)
        {
            foreach (var item in list)
            {
                if (item.StartIndex != item.EndIndex)
                {
                    // A region with one bucket has no width, so it is skipped.
                    var annotation = new RectangleAnnotation
                    {
                        X1 = item.StartIndex,
                        Y1 = 0,
                        X2 = item.EndIndex,
                        Y2 = maxY + maxY * 2,
                        CoordinateUnit = ChartCoordinateUnit.Values,
                        FillColor = ConfigureCharts.AdptiveHeatingZoneColor,
                        StrokeColor = ConfigureCharts.AdptiveHeatingBorderColor
                    };
                    annotation.LabelStyle.TextColor = ConfigureCharts.TextColor;
                    chart.Annotations.Add(annotation);
                }
            }
        }
        
        /// <summary>
        /// Adds a tooltip behavior whose number format applies to every series on the chart.
        /// </summary>
        private void CustomrizeTooltip(SfChart chart, string numberFormatter)
        {
            var tooltip = new ChartTooltipBehavior();
            tooltip.LabelFormat = numberFormatter;
            chart.Behaviors.Add(tooltip);
        }

        /// <summary>
        /// Updates a doughnut's centre label when a slice is selected or deselected. P0 is the
        /// chart, and P1 carries the selected series and index. Selections on other series types,
        /// or on doughnuts whose source AsSimpleDatasets cannot read, are ignored.
        /// </summary>
        private void Chart_SelectionChanged(object sender, SfChart.SelectionChangedEventArgs e)
        {
            var ev = e.P1;

            var series = ev.SelectedSeries as DoughnutSeries;
            var centerLabel = series?.CenterView as TextView;
            var dataset = AsSimpleDatasets(series?.ItemsSource);

            if (centerLabel == null || dataset == null)
                return;

            var ind = ev.SelectedDataPointIndex;
            // Tag slot 1 holds the period that DrawChart stored, so the selection text uses the
            // same Wh multiplier as the total shown when the doughnut was built.
            var period = (ChartPeriodType)((int[])e.P0.Tag)[1];
            var multiplier = GetWattPerHourMultiplier(period);

            // An index of -1 means the selection was cleared; the centre label goes back to the
            // overall total and slice percentages are hidden again.
            if (ind == -1)
            {
                centerLabel.TextFormatted =
                    AttributedTitleAndSubTitle(
                        ConfigureCharts.InTotalLabel,
                        $"\n{GetTotalKWh(dataset) * multiplier} {ConfigureCharts.KWhLabel}",
                        ConfigureCharts.SelectedSegmentColor,
                        ConfigureCharts.TextColor,
                        ConfigureCharts.MidFontSize,
                        ConfigureCharts.BigFontSize);
                series.DataMarker.ShowLabel = false;
                return;
            }
            // Percentage labels on all slices show while a slice is selected.
            series.DataMarker.ShowLabel = true;

            var selectItem = GetSelectedItem(ev.SelectedSeries, ind);
            if (selectItem == null)
                return;

            // A slice without a value shows 0.
            double value = 0;
            if (selectItem.Value != null)
            {
                value = (double)selectItem.Value;
            }

            // The value is in watts per bucket: 2500 becomes 2.5, and on a week period it is
            // multiplied by 24 to give 60 kWh.
            centerLabel.TextFormatted = AttributedTitleAndSubTitle(ConfigureCharts.GetLabelTranslation(selectItem.Name), $"\n{Math.Round(value / 1000, 2) * multiplier} {ConfigureCharts.KWhLabel}", ConfigureCharts.SelectedSegmentColor, ConfigureCharts.TextColor, ConfigureCharts.MidFontSize, ConfigureCharts.BigFontSize);
        }

        /// <summary>
        /// For points backed by SimpleDoubleDataset, puts the item's Label on the first line and
        /// the formatted value with " kr" on the second. Other points keep the default tooltip.
        /// </summary>
        private void Chart_TooltipCreated(object sender, SfChart.TooltipCreatedEventArgs e)
        {
            var ev = e.P1;
            var dataPoint = ev.ChartDataPoint as SimpleDoubleDataset;
            if (dataPoint != null)
            {
                var value = ev.Label;
                var name = dataPoint.Label;
                ev.Label = name + "\n" + value + " kr";
            }
        }

        /// <summary>
        /// Returns the data item behind a visible slice index, or null when reflection finds no
        /// data or the item is not a SimpleDoubleDataset.
        /// </summary>
        private SimpleDoubleDataset GetSelectedItem(object selectedSeries, int ind)
        {
            // The series' ActualData and GroupedData properties are read by name through
            // reflection, so this depends on those member names in the charting library; if either
            // lookup yields null or a non-List<object>, the method falls back to the ungrouped
            // list or returns null.
            var actual = ReflectionHelper.GetPropertyValue(selectedSeries, "ActualData") as List<object>;
            var group = ReflectionHelper.GetPropertyValue(selectedSeries, "GroupedData") as List<object>;

            List<object> result = null;

            if (group != null)
            {
                // With grouping active the library merges small slices into one, so the selected
                // index refers to the visible slices: the ungrouped items in order, followed by a
                // single "other" slice summing the grouped values.
                result = actual?.Except(group).ToList();
                result?.Add(new SimpleDoubleDataset { Name = ConfigureCharts.OtherLabel, Value = group?.Sum(v => ((SimpleDoubleDataset)v).Value) } );
            } else
            {
                result = actual;
            }
            // ElementAt throws when the library reports an index past the rebuilt list, so the
            // visible slice order and this list must stay in step.
            return result?.ElementAt(ind) as SimpleDoubleDataset;
        }
    }
}
