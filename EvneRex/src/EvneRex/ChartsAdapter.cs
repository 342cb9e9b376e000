/*
 * Adapter that shows one chart per row, each with a strip of period tabs, and drives loading for
 * the single selected row. Selecting a row or a tab, or pressing the previous and next arrows in
 * modal mode, changes the current period or its range index on the chart item, shows progress,
 * raises RangeIndexChanged and starts a background fetch from cache or web.
 * DrawChart(ChartPeriodType) redraws on the UI thread only when the given period matches the
 * selected row's current period, and the draw callback swaps progress for the chart or an error
 * text. In non-modal mode, row 0 becomes a live consumption view when the zone has a meter reader,
 * and its auto update follows whether row 0 is selected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Com.Syncfusion.Charts;
using Veltelio;
using Veltelio.UnityWebService.Client;

namespace EvneRex
{
    public class ChartsAdapter : BaseListAdapter<SmartChart>
    {
        /// <summary>
        /// In modal mode each tab sits between previous and next arrows, at child index 1 of its
        /// container instead of 0.
        /// </summary>
        bool _isModal;
        ChartDataManager _chartDataManager;
        Zone _zone;
        MultiplexingControllerClientManager _client;
        /// <summary>
        /// Reassigned on each bind of row 0 in non-modal mode from the zone's first MeterReader, or
        /// null if the zone has none.
        /// </summary>
        MeterReader _meterReader;

        /// <summary>
        /// Created when row 0 is bound as live consumption; ShowChart(int) and
        /// OnViewAttachedToWindow start and stop its auto update.
        /// </summary>
        public ChartLiveConsumptionView LiveConsumptionView { get; private set; }

        /// <summary>
        /// Raised on the calling thread each time SetRange changes or resets a range index, before
        /// the fetch is started.
        /// </summary>
        public event EventHandler RangeIndexChanged;


        public ChartsAdapter(Context context, ThemeHelper theme, bool isModal, ChartDataManager chartDataManager, Zone zone, MultiplexingControllerClientManager client) : base(context, theme)
        {
            _isModal = isModal;
            _chartDataManager = chartDataManager;
            _zone = zone;
            _client = client;
        }

        /// <summary>
        /// Maps a failed load to a message: 204 gives the no-content text, 404 gives one of two
        /// no-data texts depending on whether ProjectMetrics reports logging enabled, any other
        /// status gives the general load error, and a null exception gives an empty string.
        /// </summary>
        string GetErrorMessage(ApiException ex)
        {
            var message = string.Empty;

            if (ex != null)
            {
                if (ex.StatusCode == 204)
                {
                    message = Context.GetString(Resource.String.charts_error_no_content);
                }
                else if(ex.StatusCode == 404)
                {
                    // A null result from IsLoggingEnabled counts the same as false.
                    if(ProjectMetrics.IsLoggingEnabled() is var isProductionBuildWithLogging && isProductionBuildWithLogging.HasValue && isProductionBuildWithLogging.Value)
                    {
                        message = Context.GetString(Resource.String.charts_error_no_data_production_build);
                    }
                    else
                    {
                        message = Context.GetString(Resource.String.charts_error_no_data);
                    }
                }
                else
                {
                    message = Context.GetString(Resource.String.charts_error_load);
                }
            }

            return message;
        }

        /// <summary>
        /// Clears the highlight from the tab of the selected chart's current period, found through
        /// the tab strip: each strip child is a tab container whose tab sits at index 1 in modal
        /// mode and 0 otherwise, with the arrows at 0 and 2. Does nothing if the selected row has
        /// no bound holder.
        /// </summary>
        void UnselectLastSelectedPeriod()
        {
            var smartChart = Items[LastSelectedItemPosition];

            if (smartChart != null)
            {
                var holder = LastSelectedItemHolder as ChartItemHolder;

                if (holder != null)
                {
                    // Unselect 'last selected'
                    var tab = holder.TabsContainer.GetChildAt(smartChart.CurrentPeriodIndex) as LinearLayout;

                    if (tab != null)
                    {
                        (tab.GetChildAt(_isModal ? 1 : 0) as LinearLayout).SetBackgroundColor(Color.Transparent);

                        if (_isModal)
                        {
                            (tab.GetChildAt(0) as TextView).Visibility = ViewStates.Invisible;
                            (tab.GetChildAt(2) as TextView).Visibility = ViewStates.Invisible;
                        }
                    }
                }
            }
        }

        void SetRange()
        {
            SetRange(null);
        }

        /// <summary>
        /// true steps the current period's range index down, false steps it up and null resets it
        /// to 0; for example an index of 2 becomes 1 when the previous arrow is pressed. The new
        /// index is stored on the chart item before anything is fetched.
        /// </summary>
        void SetRange(bool? rangeIndexDecrease)
        {
            // Returns without fetching when nothing is selected or when the selected position is
            // past the chart manager's charts.
            if (LastSelectedItemPosition < 0 || LastSelectedItemPosition >= _chartDataManager.Charts.Count)
            {
                return;
            }

            var smartChart = Items[LastSelectedItemPosition];

            // A chart with no periods has no range to change.
            if (smartChart.Periods.Count == 0)
            {
                return;
            }

            var periodIndex = smartChart.CurrentPeriodIndex;

            if (rangeIndexDecrease != null)
            {
                if (rangeIndexDecrease.Value)
                {
                    smartChart.Periods[periodIndex].CurrentRangeIndex--;
                }
                else
                {
                    smartChart.Periods[periodIndex].CurrentRangeIndex++;
                }
            }
            else
            {
                smartChart.Periods[periodIndex].CurrentRangeIndex = 0;
            }

            // Progress is shown before the fetch so the row reads as loading until the draw
            // callback hides it.
            ShowProgress();

            // Raise Range Index Changed
            RangeIndexChanged?.Invoke(this, EventArgs.Empty);

            // The fetch runs on a thread-pool thread and reads the selected chart again when it
            // starts, using the period index captured above; exceptions are only written to the
            // console.
            Task.Run(async () =>
            {
                try
                {
                    var c = Items[LastSelectedItemPosition];
                    var rangeIndex = c.Periods[periodIndex].CurrentRangeIndex;
                    var period = c.Periods[periodIndex].Period;

                    // Get from cache or web
                    await ProjectMetrics.Instance().GetFromCacheOrWeb(period, c.Group, rangeIndex, true);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.ToString());
                }
            });
        }

        /// <summary>
        /// Handles a tab press, where tab is the tab container and the period index comes from the
        /// Tag of the tab inside it. Pressing the current tab while at range 0 does nothing;
        /// otherwise the highlight moves if the period changed, the chart's current period is
        /// updated, and SetRange resets the range to 0 and fetches.
        /// </summary>
        void SelectPeriodTab(LinearLayout tab)
        {
            if (LastSelectedItemPosition < 0 || LastSelectedItemPosition > _chartDataManager.Charts.Count)
            {
                return;
            }

            var selectedTab = (LinearLayout)tab.GetChildAt(_isModal ? 1 : 0);
            var selectedTabPeriodIndex = (int)(selectedTab).Tag;
            var c = Items[LastSelectedItemPosition];
            var periodIndex = c.CurrentPeriodIndex;
            var rangeIndex = c.Periods[selectedTabPeriodIndex].CurrentRangeIndex;

            if (periodIndex != selectedTabPeriodIndex || rangeIndex != 0)
            {
                // Clicking the active tab while on another range leaves the highlight unchanged,
                // and SetRange below resets the range to 0.
                if (periodIndex != selectedTabPeriodIndex)
                {
                    UnselectLastSelectedPeriod();

                    selectedTab.SetBackgroundColor(Theme.MainColor);

                    if (_isModal)
                    {
                        (tab.GetChildAt(0) as TextView).Visibility = ViewStates.Visible;
                        (tab.GetChildAt(2) as TextView).Visibility = ViewStates.Visible;
                    }
                }

                Items[LastSelectedItemPosition].CurrentPeriodIndex = selectedTabPeriodIndex;

                SetRange();
            }
        }

        /// <summary>
        /// The click comes from the tab, so its parent is the tab container that SelectPeriodTab
        /// expects.
        /// </summary>
        void OnPeriodClick(object sender, EventArgs e)
        {
            var tab = (sender as LinearLayout).Parent as LinearLayout;
            SelectPeriodTab(tab);
        }

        /// <summary>
        /// The arrows act on the selected chart's current period, whatever their Tag; only the
        /// current period's arrows are visible.
        /// </summary>
        void OnPreviousPeriodClick(object sender, EventArgs e)
        {
            SetRange(true);
        }

        void OnNextPeriodClick(object sender, EventArgs e)
        {
            SetRange(false);
        }


        void OnDrawChartFinished(ApiException ex)
        {
            ShowChart(ex);
        }

        /// <summary>
        /// Asks the chart manager to draw the selected chart item into the chart view at the same
        /// index, passing whether the adapter is non-modal; the callback receives the load error,
        /// or null on success, and updates the row.
        /// </summary>
        void DrawChart()
        {
            if (LastSelectedItemPosition < 0 || LastSelectedItemPosition >= _chartDataManager.Charts.Count)
            {
                return;
            }

            var sfChart = _chartDataManager.Charts[LastSelectedItemPosition];

            // null is a valid scenario
            if (sfChart != null)
            {
                _chartDataManager.DrawChart(_zone, sfChart, Items[LastSelectedItemPosition], !_isModal, OnDrawChartFinished);
            }
        }

        /// <summary>
        /// Hides progress, then shows the chart on success or the error text on failure. A 404
        /// while ProjectMetrics reports logging enabled turns progress back on, so the row shows
        /// both the indicator and the error text.
        /// </summary>
        void ShowChart(ApiException ex)
        {
            // Get Last holder
            var holder = LastSelectedItemHolder as ChartItemHolder;

            if (holder != null)
            {
                // Toggle elements
                var success = ex == null;

                holder.Progress.Visibility = ViewStates.Gone;

                // Check for special case with 404 coming from 'production build with logging'
                if(!success && ex.StatusCode == 404)
                {
                    if (ProjectMetrics.IsLoggingEnabled() is var isProductionBuildWithLogging && isProductionBuildWithLogging.HasValue && isProductionBuildWithLogging.Value)
                    {
                        holder.Progress.Visibility = ViewStates.Visible;
                    }
                }

                holder.ChartContainer.Visibility = success ? ViewStates.Visible : ViewStates.Gone;

                // Set error
                if (!success)
                {
                    holder.EmptyText.Text = GetErrorMessage(ex);
                }

                holder.EmptyText.Visibility = !success ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        void ShowProgress()
        {
            // Get Last holder
            var holder = LastSelectedItemHolder as ChartItemHolder;

            if (holder != null)
            {
                holder.Progress.Visibility = ViewStates.Visible;
            }
        }

        #region Abstract Methods

        /// <summary>
        /// The condition does not depend on which holder was attached: when non-modal, row 0 is
        /// selected and a live view exists, auto update starts on a thread-pool thread.
        /// </summary>
        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            base.OnViewAttachedToWindow(holder);

            // Start Live Consumption
            if (!_isModal && LastSelectedItemPosition == 0 && LiveConsumptionView != null)
            {
                Task.Run(() =>
                {
                    LiveConsumptionView.StartAutoUpdate();
                });
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The holder's containers are emptied and get new tab views and a chart on every bind.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Recycled holders still contain the views of the row they showed before, which is why
            // both containers are cleared first.
            var chartItemHolder = holder as ChartItemHolder;
            var chart = Items[position];
            chartItemHolder.TabsContainer.RemoveAllViews();
            chartItemHolder.ChartContainer.RemoveAllViews();

            #region Live Consumption
            // Is Non Modal and Meter Reader first position
            if (!_isModal && position == 0)
            {
                // Check for valid MeterReader
                _meterReader = _zone.ControllerObjects.OfType<MeterReader>().FirstOrDefault();

                // Row 0 becomes the live view only when the zone has a meter reader; otherwise it
                // continues below and is built as a normal chart row.
                if (_meterReader != null)
                {
                    // Live Consumption Specific Config
                    {
                        // Tabs, progress and error text are hidden because the live view takes the
                        // place of the period and loading UI.
                        chartItemHolder.Progress.Visibility = chartItemHolder.EmptyText.Visibility = chartItemHolder.TabsContainer.Visibility = ViewStates.Gone;
                        chartItemHolder.ChartContainer.Visibility = ViewStates.Visible;


                        // Create Live Consumption view
                        LiveConsumptionView = new ChartLiveConsumptionView(Context, Theme, _meterReader, _client, _chartDataManager);

                        LiveConsumptionView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

                        // Chart slot 0 is initialised even though its result is not added to the
                        // row; the method then returns without building tabs or posting SetRange.
                        _chartDataManager.InitCharts(0);

                        // Add chart to container
                        chartItemHolder.ChartContainer.AddView(LiveConsumptionView);
                    }

                    return;
                }
            }
            #endregion

            // Converts dp to pixels for the screen density and truncates; for example at density
            // 2.0 the 25, 5 and 1.5 dp sizes become 50, 10 and 3 px, and at density 1.0 the 1.5 dp
            // becomes 1 px.
            var paddingMedium = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Context.Resources.DisplayMetrics);
            var padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Context.Resources.DisplayMetrics);
            var padding1_5 = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1.5f, Context.Resources.DisplayMetrics);

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(Context);

            var p = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1f);
            var p1 = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            // Add period container
            {
                var i = 0;

                foreach (var period in chart.Periods)
                {
                    var tabContainer = new LinearLayout(Context)
                    {
                        Orientation = Orientation.Horizontal,
                        LayoutParameters = p
                    };

                    tabContainer.SetGravity(GravityFlags.Center);

                    var tab = new LinearLayout(Context)
                    {
                        // Store the index of the corresponding period
                        Tag = i,
                        Orientation = Orientation.Vertical,
                        LayoutParameters = p1
                    };

                    // The 1.5 dp bottom padding leaves a strip of the tab's own background below
                    // the label, which paints its own color; setting MainColor on the tab
                    // therefore shows as an underline.
                    tab.SetPadding(0, 0, 0, padding1_5);

                    // The tab of the chart's current period is highlighted.
                    if (i == chart.CurrentPeriodIndex)
                    {
                        tab.SetBackgroundColor(Theme.MainColor);
                    }

                    // Click Listener
                    tab.Click += OnPeriodClick;

                    var tabText = new TextView(Context)
                    {
                        Text = period.Name
                    };

                    tabText.SetTextColor(Theme.TextColor);
                    tabText.SetAllCaps(false);
                    tabText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
                    tabText.SetPadding(padding, 0, padding, padding);
                    tabText.SetBackgroundColor(_isModal ? Theme.ModalBackgroundColor : Theme.TileBackgroundColor);

                    tab.AddView(tabText);

                    // Modal rows place arrows on both sides of the tab, so the container's
                    // children are arrow, tab, arrow, the order UnselectLastSelectedPeriod and
                    // SelectPeriodTab index into.
                    if (_isModal)
                    {
                        var tvPrev = new TextView(Context)
                        {
                            Tag = i,
                            Text = Context.GetString(Resource.String.FontAwesome_angle_left)
                        };

                        tvPrev.Typeface = Utils.FontAwesomeLight;
                        tvPrev.SetTextColor(Theme.TextColor);
                        tvPrev.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
                        tvPrev.SetPadding(paddingMedium, 0, paddingMedium, 0);

                        tvPrev.Click += OnPreviousPeriodClick;

                        var tvNext = new TextView(Context)
                        {
                            Tag = i,
                            Text = Context.GetString(Resource.String.FontAwesome_angle_right)
                        };

                        tvNext.Typeface = Utils.FontAwesomeLight;
                        tvNext.SetTextColor(Theme.TextColor);
                        tvNext.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
                        tvNext.SetPadding(paddingMedium, 0, paddingMedium, 0);

                        tvNext.Click += OnNextPeriodClick;

                        if (i == chart.CurrentPeriodIndex)
                        {
                            tvPrev.Visibility = tvNext.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            // Invisible creates an empty space, so will still display 'Period Name' centered
                            tvPrev.Visibility = tvNext.Visibility = ViewStates.Invisible;
                        }

                        tabContainer.AddView(tvPrev);
                        tabContainer.AddView(tab);
                        tabContainer.AddView(tvNext);
                    }
                    else
                    {
                        tabContainer.AddView(tab);
                    }

                    chartItemHolder.TabsContainer.AddView(tabContainer);

                    // Increment
                    i++;
                }
            }

            var displayChartArea = false;

            // Optionally, display Chart Area if multiple DataSeries per chart
            if (chart.Group == ChartMetricsGroup.EnergyDistribution || chart.Group == ChartMetricsGroup.HeatPowerOnly)
            {
                displayChartArea = true;
            }

            // 'Encapsulated' ChartArea
            var barChart = _chartDataManager.InitCharts(position, true, !_isModal, displayChartArea, true);
            chartItemHolder.ChartContainer.AddView(barChart);

            // Draw the current chart if LastSelectedItemPosition is valid
            if (LastSelectedItemPosition > -1 && LastSelectedItemPosition == position)
            {
                // SetRange is posted to the RecyclerView's queue so it runs after this bind
                // returns, when LastSelectedItemHolder can find the holder to show progress on; it
                // resets the range to 0 and fetches.
                List?.Post(new Java.Lang.Runnable(new Action(SetRange)));
            }
        }

        /// <summary>
        /// Holders are inflated once and given the theme text color and body text size here, so
        /// binds only fill in content.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.history_item, parent, false);

            var viewHolder = new ChartItemHolder(view);

            viewHolder.EmptyText.SetTextColor(Theme.TextColor);

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(Context);

            viewHolder.EmptyText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);

            return viewHolder;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Selects a row and restarts its load at range 0 for that chart's current period, before
        /// adjusting live updates.
        /// </summary>
        public void ShowChart(int chartIndex)
        {
            var oldPosition = LastSelectedItemPosition;

            LastSelectedItemPosition = chartIndex;

            SetRange();

            // Start if Non Modal and Meter Reader first position
            // Stop old if is first position
            // Start new if is first position
            {
                // Leaving position 0 stops updates; entering 0 from another position starts them.
                // Reselecting the same position changes nothing.
                if (!_isModal && LiveConsumptionView != null && oldPosition != chartIndex)
                {
                    if (oldPosition == 0)
                    {
                        LiveConsumptionView.StopAutoUpdate();
                    }

                    // Only update if new position is position == 0
                    else if (chartIndex == 0)
                    {
                        LiveConsumptionView.StartAutoUpdate();
                    }
                }

            }
        }

        /// <summary>
        /// Other period types are ignored. Context must be an Activity, because the check and draw
        /// are run on its UI thread, where the selection is checked again. Only a period equal to
        /// the selected chart's current period triggers a draw, so no other period redraws the row
        /// on screen.
        /// </summary>
        public void DrawChart(ChartPeriodType period)
        {
            switch (period)
            {
                case ChartPeriodType.Custom:
                case ChartPeriodType.Last24HoursWith10MinStep:
                case ChartPeriodType.Daily:
                case ChartPeriodType.Monthly:
                case ChartPeriodType.Weekly:
                case ChartPeriodType.Yearly:
                    ((Android.App.Activity)Context).RunOnUiThread(() =>
                    {
                        if (LastSelectedItemPosition > -1 && LastSelectedItemPosition < Items.Count)
                        {
                            var smartChart = Items[LastSelectedItemPosition];

                            if (smartChart.Periods.Count > 0 && smartChart.Periods[smartChart.CurrentPeriodIndex].Period == period)
                            {
                                DrawChart();
                            }
                        }
                    });

                    break;
            }
        }

        #endregion
    }
}
