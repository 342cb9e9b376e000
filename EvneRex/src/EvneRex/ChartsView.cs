/*
 * Shows a tile of paged charts for a zone. The constructor first decides whether charts can be
 * used: no days left before project expiry gives the upgrade message, and disabled metrics logging
 * gives the settings message; either case stops setup, so no adapter or handlers exist. Otherwise
 * LoadData chooses the metric groups, hands the charts to ChartsAdapter and sets the page count.
 * Each page change then runs ShowChart, which switches the adapter's chart and the title,
 * downloaded metrics redraw the charts, and OnDestroyView undoes the hooks.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;
using Veltelio;

namespace EvneRex
{
    public class ChartsView : BaseTileView
    {
        private ChartDataManager _chartDataManager;
        private bool _chartEnabled;
        /// <summary>
        /// True when the zone has no parent; selects the home chart set and the home title.
        /// </summary>
        private bool _isRootZone;
        /// <summary>
        /// Groups shown, in page order; ShowChart matches page indices against positions in this
        /// list.
        /// </summary>
        private List<ChartMetricsGroup> _chartMetricsGroups;

        [BindAttribute(Resource.Id.Zone_Chart_List_Container)]
        public LinearLayout ChartsContainer { get; private set; }

        [BindAttribute(Resource.Id.Zone_Chart_List)]
        public RecyclerView ChartList { get; private set; }

        [BindAttribute(Resource.Id.ZoneChart_Disabled_Image)]
        public ImageView ChartDisabledImage { get; private set; }

        [BindAttribute(Resource.Id.ZoneChart_Disabled_Text)]
        public TextView ChartDisabledText { get; private set; }

        /// <summary>
        /// Gives the pager in BasePagerView this RecyclerView to page.
        /// </summary>
        public override RecyclerView List { get { return ChartList; } }
        public ChartsAdapter ChartListAdapter { get; private set; }


        public ChartsView(Context context, ThemeHelper theme, bool isModal, Veltelio.Zone zone) : base(
            context, 
            Resource.Layout.view_zone_charts_item, 
            theme, 
            isModal, 
            true, 
            zone)
        {
            _isRootZone = zone?.Parent == null;
            _chartMetricsGroups = new List<ChartMetricsGroup>();

            var activity = Context as AutomationActivity;
            // Zero or fewer days to expiry disables charts with the upgrade message (id 1).
            _chartEnabled = activity.GetDaysToExpiryForSelectedProject() > 0;
            if (!_chartEnabled)
            {
                ShowChartDisabled(1);
                return;
            }

            // A null answer counts as enabled; false shows the settings message (id 0).
            _chartEnabled = ProjectMetrics.IsLoggingEnabled() ?? true;
            if (!_chartEnabled)
            {
                ShowChartDisabled(0);
                return;
            }

            ChartDisabledImage.Visibility = ChartDisabledText.Visibility = ViewStates.Gone;
            // -1 shows the generic charts title until LoadData supplies items.
            SetTitle(-1);
            if (!isModal)
                Card.CardInfo.Click += OnCardInfoClick;
            PageIndexChanged += OnPageIndexChanged;
            var configureCharts = ConfigureCharts.Create(context, theme, isModal);
            _chartDataManager = new ChartDataManager(configureCharts, context);
            ChartListAdapter = new ChartsAdapter(context, theme, isModal, _chartDataManager, zone, activity._client);
            // Only the modal title carries the date of the selected range, so only the modal view
            // listens for range changes.
            if (isModal)
            {
                ChartListAdapter.RangeIndexChanged += OnRangeIndexChanged;
            }
            ChartList.SetAdapter(ChartListAdapter);
            ProjectMetrics.Instance().MetricsDownloaded += OnMetricsDownloaded;
        }

        /// <summary>
        /// Redraws the charts for the period type that was downloaded.
        /// </summary>
        private void OnMetricsDownloaded(object sender, MetricsDownloadedEventArgs e) => ChartListAdapter.DrawChart(e.ChartPeriodType);

        private void OnCardInfoClick(object sender, EventArgs e)
        {
            Utils.ShowOkAlert(Context, string.Empty, Context.GetString(Resource.String.zone_live_consumption_info), true);
        }

        private void OnPageIndexChanged(object sender, EventArgs e)
        {
            ShowChart(PageIndex);
        }

        private void OnRangeIndexChanged(object sender, EventArgs e)
        {
            SetTitle(PageIndex);
        }

        private void OnSettingsClick(View view)
        {
            (Context as AutomationActivity).OpenNavigationMenuItem(Resource.Id.nav_settings);
        }

        private void OnSubscriptionClick(View view)
        {
            (Context as AutomationActivity).OpenNavigationMenuItem(Resource.Id.nav_subscription);
        }

        private void SetChartsContainerMargin()
        {
            // 20 dp when there is more than one page, otherwise 0; at a display density of 2.0
            // that is 40 pixels. It reads PagesCount, so it must run after the count is set.
            var bottomMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, PagesCount > 1 ? 20 : 0, Context.Resources.DisplayMetrics);
            var layoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            layoutParams.BottomMargin = bottomMargin;
            ChartsContainer.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Any index outside the adapter's items, including -1, gives the generic all-caps home or
        /// zone title. A valid index gives the chart's upper-cased title, plus, in the modal view,
        /// the date of its current period and range. The range check comes first, so -1 never
        /// touches ChartListAdapter, and the disabled path can call this before the adapter exists.
        /// </summary>
        private void SetTitle(int chartIndex)
        {
            if (chartIndex > -1 && chartIndex < ChartListAdapter.Items.Count)
            {
                var chart = ChartListAdapter.Items[chartIndex];

                if (IsModal)
                {
                    var periodType = chart.Periods[chart.CurrentPeriodIndex].Period;
                    var rangeIndex = chart.Periods[chart.CurrentPeriodIndex].CurrentRangeIndex;
                    var date = ProjectMetrics.Instance().GetDateTimeForPeriod(periodType, rangeIndex);
                    Title = $"{chart.Title.ToUpper()} ({date})";
                }
                else
                {
                    Title = chart.Title.ToUpper();
                }
                Card.CardTitle.SetAllCaps(false);
            }
            else
            {
                Card.CardTitle.SetAllCaps(true);
                Title = Context.Resources.GetString(_isRootZone ? Resource.String.home_title_charts : Resource.String.zone_title_charts);     
            }
        }

        /// <summary>
        /// Icons depend on the group only on the non-modal home tile: the live-consumption page
        /// hides settings and the outside-temperature page shows info. Everywhere else settings is
        /// visible and info is hidden. IndexOf returns -1 for an absent group, which never equals a
        /// page index.
        /// </summary>
        private void ShowChart(int chartIndex)
        {
            var isInfoIconVisible = false;
            var isSettingsIconVisible = true;
            if (_isRootZone && !IsModal)
            {
                // home page is displayed
                if (chartIndex == _chartMetricsGroups.IndexOf(ChartMetricsGroup.LiveConsumption))
                {
                    isSettingsIconVisible = false;
                }
                else if (chartIndex == _chartMetricsGroups.IndexOf(ChartMetricsGroup.OutsideTemperatureAndMainMeter))
                {
                    isInfoIconVisible = true;
                }
            }

            Card.CardInfo.Visibility = isInfoIconVisible ? ViewStates.Visible : ViewStates.Gone;
            Card.CardSettings.Visibility = isSettingsIconVisible ? ViewStates.Visible : ViewStates.Gone;

            ChartListAdapter.ShowChart(chartIndex);
            SetTitle(chartIndex);
        }

        private void ShowChartDisabled(int messageId)
        {
            // The disabled image and text keep their layout visibility, since only the enabled
            // path hides them.
            List.Visibility = Dots.Visibility = Card.CardSettings.Visibility = Card.CardInfo.Visibility = ViewStates.Gone;
            SetTitle(-1);
            SetChartDisabledText(messageId);
        }

        private void SetChartDisabledText(int messageId)
        {
            var defaultMessage = string.Empty;

            if (messageId == 0)
            {
                defaultMessage = Context.GetString(Resource.String.zone_chart_disabled_text_mqtt);
            }
            else if (messageId == 1)
            {
                defaultMessage = Context.GetString(Resource.String.zone_chart_disabled_text_upgrade);
            }

            // The message marks its link with %start% and %end%. lastIdx is found in the original
            // string and shifted back by the marker length, so it points into the string with the
            // markers removed. For 'Go to %start%Settings%end%', firstIdx is 6, %end% is at 21 and
            // lastIdx is 14, so 'Settings' spans 6 to 14 in 'Go to Settings'.
            var firstIdx = defaultMessage.IndexOf("%start%");
            var lastIdx = defaultMessage.IndexOf("%end%") - "%start%".Length;
            defaultMessage = defaultMessage.Replace("%start%", string.Empty).Replace("%end%", string.Empty);

            // The same range gets the theme colour and a click span; message 0 opens settings and
            // message 1 opens the subscription page.
            var spanned = new SpannableString(defaultMessage);
            spanned.SetSpan(new ForegroundColorSpan(Theme.MainColor), firstIdx, lastIdx, SpanTypes.ExclusiveExclusive);

            var clickableSpan = new SmartHouseClickableSpan
            {
                UnderlineText = false
            };

            if (messageId == 0)
            {
                clickableSpan.Click += OnSettingsClick;
            }
            else if (messageId == 1)
            {
                clickableSpan.Click += OnSubscriptionClick;
            }
            spanned.SetSpan(clickableSpan, firstIdx, lastIdx, SpanTypes.ExclusiveExclusive);

            ChartDisabledText.TextFormatted = spanned;
            // LinkMovementMethod lets the TextView pass taps to the clickable span.
            ChartDisabledText.MovementMethod = new LinkMovementMethod();
        }

        protected override void SetTheme()
        {
            base.SetTheme();
            // 5 dp of bottom padding, converted to pixels for this display.
            var params5DP = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Context.Resources.DisplayMetrics);
            SetPadding(0, 0, 0, params5DP);
            var screenSizeConfig = ScreenHelper.PopulateScreenSizingConfig(Context);
            ChartDisabledText.SetTextSize(ComplexUnitType.Sp, screenSizeConfig.Body);
        }

        public override void OnDestroyView()
        {
            // ChartListAdapter is null when the constructor stopped on a disabled path, and then
            // the metrics and range handlers were never attached.
            if (ChartListAdapter != null)
            {
                ProjectMetrics.Instance().MetricsDownloaded -= OnMetricsDownloaded;
                if (ChartListAdapter.LiveConsumptionView != null)
                {
                    // Stops the live-consumption view's automatic updates when the tile is torn
                    // down.
                    ChartListAdapter.LiveConsumptionView.StopAutoUpdate();
                }
                if (IsModal)
                {
                    ChartListAdapter.RangeIndexChanged -= OnRangeIndexChanged;
                }
            }
            PageIndexChanged -= OnPageIndexChanged;
            if (!IsModal)
            {
                if (Card?.CardInfo != null)
                {
                    Card.CardInfo.Click -= OnCardInfoClick;
                }
            }
            base.OnDestroyView();
        }

        public void LoadData()
        {
            // Nothing to load when the constructor disabled charts, because the adapter does not
            // exist then.
            if (!_chartEnabled)
            {
                return;
            }

            // A group counts as available when its metrics query returns at least one item; a null
            // result counts as unavailable.
            var outdoorTemperature = ProjectMetrics.Instance().GetGroupOfMetrics(ChartMetricsGroup.OutsideTemperatureAndMainMeter, Zone);
            var isOutdoorTemperatureAvailable = outdoorTemperature?.Any() ?? false;
            var roomTemperature = ProjectMetrics.Instance().GetGroupOfMetrics(ChartMetricsGroup.RoomTemperatureAndHeatPower, Zone);
            var isRoomTemperatureAvailable = roomTemperature?.Any() ?? false;
            var energy = ProjectMetrics.Instance().GetGroupOfMetrics(ChartMetricsGroup.EnergyDistribution, Zone);
            var isEnergyAvailable = energy?.Any() ?? false;
            var heatPowerOly = ProjectMetrics.Instance().GetGroupOfMetrics(ChartMetricsGroup.HeatPowerOnly, Zone);
            var isHeatPowerOnlyAvailable = heatPowerOly?.Any() ?? false;

            _chartMetricsGroups = new List<ChartMetricsGroup>();
            // List order is page order. The home zone gets live consumption (non-modal only, and
            // only if the zone has a MeterReader), then outside temperature, energy and heat
            // power. Other zones get room temperature, energy, and heat power only when they have
            // child zones. Availability is checked on EnergyDistribution and HeatPowerOnly, but
            // the GRP groups are the ones added.
            if (_isRootZone)
            {
                if (!IsModal && Zone.ControllerObjects.OfType<MeterReader>().FirstOrDefault() != null)
                {
                    _chartMetricsGroups.Add(ChartMetricsGroup.LiveConsumption);
                }
                if (isOutdoorTemperatureAvailable)
                {
                    _chartMetricsGroups.Add(ChartMetricsGroup.OutsideTemperatureAndMainMeter);
                }
                if (isEnergyAvailable)
                {
                    _chartMetricsGroups.Add(ChartMetricsGroup.EnergyDistributionGRP);
                }
                if (isHeatPowerOnlyAvailable)
                {
                    _chartMetricsGroups.Add(ChartMetricsGroup.HeatPowerOnlyGRP);
                }
            }
            else
            {
                if (isRoomTemperatureAvailable)
                {
                    _chartMetricsGroups.Add(ChartMetricsGroup.RoomTemperatureAndHeatPower);
                }
                if (isEnergyAvailable)
                {
                    _chartMetricsGroups.Add(ChartMetricsGroup.EnergyDistributionGRP);
                }
                if (isHeatPowerOnlyAvailable)
                {
                    var children = Zone.Children;
                    var hasChildren = children != null && children.Count() > 0;  
                    
                    if (hasChildren)
                    {
                        _chartMetricsGroups.Add(ChartMetricsGroup.HeatPowerOnlyGRP);
                    }
                }
            }

            var smartChartList = ChartDataManager.SmartChartsFactory(
                _chartDataManager.ConfigureCharts, 
                _chartMetricsGroups);
            // The count must be set before the margin, which reads it, and the items must be in
            // the adapter before ShowChart(0) reads them for the title.
            PagesCount = smartChartList.Count;
            SetChartsContainerMargin();
            ChartListAdapter.UpdateItems(smartChartList);
            ShowChart(0);
        }
    }
}
