using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veltelio;
using Veltelio.UnityWebService.Client;
using static Veltelio.WebClient;

namespace EvneRex
{
    /// <summary>
    /// The selected project's metrics for the charts: which metrics each chart group shows in a
    /// zone, and their values per period and range, fetched from the web service once and then
    /// served from a cache. MetricsDownloaded tells that a fetch has ended.
    /// </summary>
    public class ProjectMetrics
    {
        private static readonly ProjectMetrics _instance = new ProjectMetrics();

        private readonly object _lock = new object();
        private Guid? _projectId;
        private Task<List<ProjectMetricItem>> _metricItems;
        private readonly Dictionary<string, SmartMetrics> _cache = new Dictionary<string, SmartMetrics>();
        private readonly Dictionary<string, MetricValuesRequest> _requests = new Dictionary<string, MetricValuesRequest>();

        public static ProjectMetrics Instance() => _instance;

        public Zone ActiveZone { get; set; }

        public ConfigureCharts ConfigureCharts { get; set; }

        public event EventHandler<MetricsDownloadedEventArgs> MetricsDownloaded;

        /// <summary>
        /// Null while no project preferences are loaded.
        /// </summary>
        public static bool? IsLoggingEnabled() => ProjectData.Global.Project?.Preferences?.LoggingEnabled;

        /// <summary>
        /// The metrics of the group that belong to the zone: outside temperature and main meter of
        /// the whole project, room temperatures and heat power of the zone itself, heat power and
        /// power meters of the zone and the zones under it. Without items the project's metric
        /// list is used, waiting for it up to 10 seconds when it is still loading; null without it.
        /// </summary>
        public List<ProjectMetricItem> GetGroupOfMetrics(ChartMetricsGroup group, Zone zone, List<ProjectMetricItem> items = null)
        {
            items = items ?? GetMetricItems();
            if (items == null || zone == null)
            {
                return null;
            }

            switch (group)
            {
                case ChartMetricsGroup.OutsideTemperatureAndMainMeter:
                    return items.Where(m => m.Type == ProjectMetricType.OutsideTemperature || m.Type == ProjectMetricType.MainMeter).ToList();
                case ChartMetricsGroup.RoomTemperatureAndHeatPower:
                    return items.Where(m => m.ZoneId == zone.Id && (m.Type == ProjectMetricType.HeatPower || m.Type == ProjectMetricType.RoomMeasuredTemperature
                        || m.Type == ProjectMetricType.RoomSetTemperature || m.Type == ProjectMetricType.RoomMode)).ToList();
                case ChartMetricsGroup.HeatPowerOnly:
                    return items.Where(m => m.Type == ProjectMetricType.HeatPower && IsInZone(m.ZoneId, zone)).ToList();
                case ChartMetricsGroup.EnergyDistribution:
                    return items.Where(m => (m.Type == ProjectMetricType.Power || m.Type == ProjectMetricType.MainMeter) && IsInZone(m.ZoneId, zone)).ToList();
                default:
                    return new List<ProjectMetricItem>();
            }
        }

        /// <summary>
        /// Null when the values are not fetched yet. The average chart draws the first set as it
        /// is, so isMakeAvg asks for nothing else.
        /// </summary>
        public SmartMetrics GetMetricsValuesFromCache(ChartPeriodType period, ChartMetricsGroup group, bool isActiveZone, bool isMakeAvg, int rangeIndex)
        {
            lock (_lock)
            {
                _cache.TryGetValue(GetKey(period, group, rangeIndex, GetZone(isActiveZone)), out var metrics);
                return metrics;
            }
        }

        /// <summary>
        /// Fetches the group's values for the period and range unless they are cached or already
        /// being fetched, then raises MetricsDownloaded, with the web service's error if it failed.
        /// </summary>
        public async Task GetFromCacheOrWeb(ChartPeriodType period, ChartMetricsGroup group, int rangeIndex, bool isActiveZone)
        {
            var zone = GetZone(isActiveZone);
            var key = GetKey(period, group, rangeIndex, zone);
            MetricValuesRequest request;
            lock (_lock)
            {
                if (_cache.ContainsKey(key))
                {
                    request = null;
                }
                else if (_requests.TryGetValue(key, out var running) && running.Status == RequestStatus.Pending)
                {
                    // The running fetch raises the event when it ends.
                    return;
                }
                else
                {
                    var range = GetPeriodRange(period, rangeIndex);
                    request = new MetricValuesRequest
                    {
                        Status = RequestStatus.Pending,
                        Request = new GetMetricsValuesRequest
                        {
                            ProjectId = ProjectData.Global.Project.Id,
                            From = range.Item1,
                            To = range.Item2,
                            TimeResolution = GetTimeResolution(period)
                        }
                    };
                    _requests[key] = request;
                }
            }

            ApiException error = null;
            if (request != null)
            {
                try
                {
                    var items = GetGroupOfMetrics(group, zone, await GetMetricItemsAsync().ConfigureAwait(false)) ?? new List<ProjectMetricItem>();
                    request.Request.MetricIds = items.Select(m => m.MetricId).ToList();
                    var values = items.Any()
                        ? await ProjectData.WebClient.GetMetricsValuesAsync(ProjectData.Global.Token, request.Request).ConfigureAwait(false)
                        : new List<ProjectMetricValueSet>();
                    lock (_lock)
                    {
                        _cache[key] = new SmartMetrics
                        {
                            CreatedAt = DateTime.Now, FromDate = request.Request.From, ToDate = request.Request.To, Zone = zone,
                            ChartPeriodType = period, ChartMetricsGroups = new List<ChartMetricsGroup> { group },
                            MetricItems = items, MetricValues = values.ToList()
                        };
                    }
                    request.Status = RequestStatus.Success;
                }
                catch (Exception ex)
                {
                    // A failed request is tried again on the next call.
                    error = ex as ApiException ?? new ApiException(ex.Message, 0, ex.ToString(), null, ex);
                    request.Status = RequestStatus.Failed;
                }
            }
            MetricsDownloaded?.Invoke(this, new MetricsDownloadedEventArgs(group, period, error));
        }

        /// <summary>
        /// The shown date of a range: the day for the day periods, the first and last day of a
        /// week, the month or the year.
        /// </summary>
        public string GetDateTimeForPeriod(ChartPeriodType period, int rangeIndex)
        {
            var range = GetPeriodRange(period, rangeIndex);
            var from = range.Item1;
            switch (period)
            {
                case ChartPeriodType.Last24HoursWith10MinStep:
                case ChartPeriodType.Last24HoursWith1HourStep:
                    var day = from.Day;
                    var suffix = day % 10 == 1 && day != 11 ? "st" : day % 10 == 2 && day != 12 ? "nd" : day % 10 == 3 && day != 13 ? "rd" : "th";
                    return string.Format((ConfigureCharts ?? new ConfigureCharts()).DayDateFormat, from, suffix);
                case ChartPeriodType.LastWeekWith1DayStep:
                    return $"{from:dd.MM} - {range.Item2.AddDays(-1):dd.MM}";
                case ChartPeriodType.LastMonthWith1DayStep:
                    return from.ToString("MMMM yyyy");
                default:
                    return from.ToString("yyyy");
            }
        }

        /// <summary>
        /// Range 0 is the current day, the last seven days, the current month or year; each step
        /// below 0 goes one of them back.
        /// </summary>
        private static Tuple<DateTime, DateTime> GetPeriodRange(ChartPeriodType period, int rangeIndex)
        {
            var today = DateTime.Today;
            switch (period)
            {
                case ChartPeriodType.Last24HoursWith10MinStep:
                case ChartPeriodType.Last24HoursWith1HourStep:
                    return Tuple.Create(today.AddDays(rangeIndex), today.AddDays(rangeIndex + 1));
                case ChartPeriodType.LastWeekWith1DayStep:
                    return Tuple.Create(today.AddDays(7 * rangeIndex - 6), today.AddDays(7 * rangeIndex + 1));
                case ChartPeriodType.LastMonthWith1DayStep:
                    var month = new DateTime(today.Year, today.Month, 1).AddMonths(rangeIndex);
                    return Tuple.Create(month, month.AddMonths(1));
                default:
                    var year = new DateTime(today.Year + rangeIndex, 1, 1);
                    return Tuple.Create(year, year.AddYears(1));
            }
        }

        private static ProjectMetricTimeResolution GetTimeResolution(ChartPeriodType period)
        {
            switch (period)
            {
                case ChartPeriodType.Last24HoursWith10MinStep:
                    return ProjectMetricTimeResolution.Minute;
                case ChartPeriodType.Last24HoursWith1HourStep:
                    return ProjectMetricTimeResolution.Hour;
                case ChartPeriodType.LastYearWith1MonthStep:
                    return ProjectMetricTimeResolution.Month;
                default:
                    return ProjectMetricTimeResolution.Day;
            }
        }

        private Zone GetZone(bool isActiveZone)
        {
            return isActiveZone && ActiveZone != null ? ActiveZone : ProjectData.Global.Project?.Zone;
        }

        private static string GetKey(ChartPeriodType period, ChartMetricsGroup group, int rangeIndex, Zone zone)
        {
            return $"{period}_{group}_{rangeIndex}_{zone?.Id}";
        }

        /// <summary>
        /// True when the metric's zone is the zone or lies under it; metrics without a zone belong
        /// to the top zone.
        /// </summary>
        private static bool IsInZone(Guid? zoneId, Zone zone)
        {
            if (zone.Parent == null)
            {
                return true;
            }
            Zone metricZone = null;
            if (zoneId != null)
            {
                ProjectData.Global.Project?.Zones?.TryGetValue(zoneId.Value, out metricZone);
            }
            for (; metricZone != null; metricZone = metricZone.Parent)
            {
                if (metricZone.Id == zone.Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The project's metric list; a new project drops the cache and starts loading its list.
        /// </summary>
        private Task<List<ProjectMetricItem>> GetMetricItemsAsync()
        {
            var project = ProjectData.Global.Project;
            lock (_lock)
            {
                if (_projectId != project?.Id || _metricItems == null || _metricItems.IsFaulted)
                {
                    _projectId = project?.Id;
                    _cache.Clear();
                    _requests.Clear();
                    _metricItems = project == null
                        ? Task.FromResult<List<ProjectMetricItem>>(null)
                        : LoadMetricItemsAsync(project);
                }
                return _metricItems;
            }
        }

        private static async Task<List<ProjectMetricItem>> LoadMetricItemsAsync(Project project)
        {
            return await ProjectData.WebClient.GetProjectMetricsAsync(ProjectData.Global.Token, project.Id).ConfigureAwait(false);
        }

        private List<ProjectMetricItem> GetMetricItems()
        {
            var items = GetMetricItemsAsync();
            try
            {
                return items.Wait(TimeSpan.FromSeconds(10)) ? items.Result : null;
            }
            catch (AggregateException ex)
            {
                Console.WriteLine(ex.ToString());
                return null;
            }
        }
    }
}
