/*
 * Loads the project from the web service, starts the application host and asks ProjectMetrics for
 * one chart group's metrics, then has ChartDataManager build and draw a chart from them. The test
 * then checks three things: the download event, the draw callback and the single series' values.
 * The metrics request is awaited before DrawChart is called, and the final assertion looks for a
 * value in the series that DrawChart produced.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Android.Widget;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xunit;

namespace EvneRex.Tests
{
    public class ChartsTests
    {
        [Fact]
        public async Task DayChartIsDrawnFromTheProjectsMetrics()
        {
            var (token, project) = await ControllerLink.LoadProjectAsync();
            ProjectData.Global.Token = token;
            ProjectData.Global.Project = project;
            HostEnvironment.StartApplication(new EvneRexlication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            var context = Application.Context;
            // The data file's first day of samples, served as yesterday.
            var rangeIndex = -1;
            var smartChart = ChartDataManager.SmartChartsFactory(new ConfigureCharts(), new List<ChartMetricsGroup> { ChartMetricsGroup.OutsideTemperatureAndMainMeter })[0];
            smartChart.Periods[0].CurrentRangeIndex = rangeIndex;
            MetricsDownloadedEventArgs downloaded = null;
            // The handler keeps the last download's arguments so the asserts can check its error
            // and period type; the test expects Daily to be reported although
            // Last24HoursWith1HourStep is requested.
            ProjectMetrics.Instance().MetricsDownloaded += (sender, e) => downloaded = e;
            ProjectMetrics.Instance().ActiveZone = project.Zone;

            await ProjectMetrics.Instance().GetFromCacheOrWeb(ChartPeriodType.Last24HoursWith1HourStep, smartChart.Group, rangeIndex, true);

            var manager = new ChartDataManager(new ConfigureCharts(), context);
            var chart = manager.InitCharts(0);
            var cell = new LinearLayout(context);
            cell.AddView(new LinearLayout(context));
            ((LinearLayout)cell.GetChildAt(0)).AddView(chart);
            // Error starts non-null, so Assert.Null below passes only if DrawChart called back
            // with null; a draw that never calls back leaves this value in place and fails.
            ApiException error = new ApiException("not drawn", 0, null, null);
            manager.DrawChart(project.Zone, chart, smartChart, false, e => error = e);

            Assert.Null(downloaded.SwException);
            Assert.Equal(ChartPeriodType.Daily, downloaded.ChartPeriodType);
            Assert.Null(error);
            // Assert.Single returns the one series and fails if the chart has none or several.
            var series = Assert.Single(chart.Series);
            Assert.Contains((IEnumerable<ProjectMetricBucketValue>)series.ItemsSource, v => v.AverageValue == -4.0);
        }
    }
}
