/*
 * Holds one set of chart metrics for a zone and date range, and keeps y-axis min/max ranges per
 * metric type and chart period. GetMinMaxRange turns bucket averages into a padded, rounded range.
 * UpdateMinMax merges that range into a static dictionary, so ranges only widen across calls and
 * across every SmartMetrics instance. The static Remove methods reset that shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvneRex
{
    public class SmartMetrics
    {
        public SmartMetrics() { }

        /// <summary>
        /// Static, so all instances share it; entries stay until RemoveMinMaxItem or
        /// RemoveAllMinMaxItems is called. Keys come from GetKey.
        /// </summary>
        private static Dictionary<string, Tuple<double?, double?>> _minMaxDict { get; set; } = new Dictionary<string, Tuple<double?, double?>>();
        
        public DateTime CreatedAt { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        public Veltelio.Zone Zone { get; set; }

        public ChartPeriodType ChartPeriodType { get; set; }

        public List<ChartMetricsGroup> ChartMetricsGroups { get; set; }

        public List<Veltelio.UnityWebService.Client.ProjectMetricItem> MetricItems { get; set; }

        public List<Veltelio.UnityWebService.Client.ProjectMetricValueSet> MetricValues { get; set; }


        public Tuple<double?, double?> UpdateMinMax(Veltelio.UnityWebService.Client.ProjectMetricType metricType,
                                                  ChartPeriodType period,
                                                  List<Veltelio.UnityWebService.Client.ProjectMetricBucketValue> dataset,
                                                  bool isRound = true,
                                                  bool hasMinAdjustment = true,
                                                  bool hasMaxAdjustment = true
                                                  )
        {
            var oldMinMax = new Tuple<double?, double?>(null, null);
            var key = GetKey(metricType, period);

            if (_minMaxDict.ContainsKey(key))
            {
                oldMinMax = _minMaxDict[key];
            }

            var newMinmax = GetMinMaxRange(dataset, isRound, hasMinAdjustment, hasMaxAdjustment);


            // With no stored range, the new range replaces it as is, even when both bounds are
            // null.
            if (oldMinMax.Item1 == null)
            {
                _minMaxDict[key] = newMinmax;
                return _minMaxDict[key];
            }

            // A dataset with no averages returns nulls and leaves the stored range alone.
            // Otherwise the range is widened, never narrowed. Both old bounds are read because
            // GetMinMaxRange sets both or neither.
            if (newMinmax.Item1!=null && newMinmax.Item2!=null)
            {
                _minMaxDict[key] = new Tuple<double?, double?>(
                Math.Min(newMinmax.Item1.Value, oldMinMax.Item1.Value),
                Math.Max(newMinmax.Item2.Value, oldMinMax.Item2.Value));
            }          
 
            return _minMaxDict[key];
        }


        /// <summary>
        /// Returns a (null, null) pair when the list is null or has no non-null AverageValue.
        /// </summary>
        public static Tuple<double?, double?> GetMinMaxRange(List<Veltelio.UnityWebService.Client.ProjectMetricBucketValue> values, 
                                                             bool isRound=true,
                                                             bool hasLeftAdjustment = true,
                                                             bool hasRightAdjustment = true)
        {  
            if (values != null)
            {
                if (values.Any(v => v.AverageValue != null))
                {
                    // LINQ Min and Max on nullable doubles skip nulls, so the casts only see real
                    // averages.
                    double min = (double)values.Min(v => v.AverageValue);
                    double max = (double)values.Max(v => v.AverageValue);
                    // The padding is 2% of the larger absolute bound, for example min -50 and max
                    // 200 give 4.
                    double adjustmentValue = Math.Max(Math.Abs(max), Math.Abs(min)) * 0.02;

                    // The padding becomes 1 when rounding, or when 2% is under 0.01. For example
                    // min 10 and max 50 give 2% = 1.0, so the result is (9, 51) either way.
                    if (Math.Abs(adjustmentValue) < 0.01 | isRound)
                    {
                        adjustmentValue = 1;
                    }

                    min = hasLeftAdjustment ? min - adjustmentValue : min;
                    max = hasRightAdjustment ? max + adjustmentValue : max;

                    // Rounded ranges get whole numbers; otherwise two decimals, so -54 and 204
                    // stay as -54.00 and 204.00.
                    var roundLevel = isRound ? 0 : 2;
                    return new Tuple<double?, double?>(Math.Round(min, roundLevel), Math.Round(max, roundLevel));

                }
            }
            return new Tuple<double?, double?>(null, null);
        }

        public Tuple<double?, double?> GetMinMaxItem(Veltelio.UnityWebService.Client.ProjectMetricType metricType, ChartPeriodType period)
        {
            var key = GetKey(metricType, period);
            if (!_minMaxDict.ContainsKey(key))
            {
                return new Tuple<double?, double?>(null, null);
            }

            return _minMaxDict[key];
        }

        public static void RemoveMinMaxItem(Veltelio.UnityWebService.Client.ProjectMetricType metricType, ChartPeriodType period)
        {
            var key = GetKey(metricType, period);
            if (_minMaxDict.ContainsKey(key))
            {
                _minMaxDict.Remove(key);
            }
        }

        public static void RemoveAllMinMaxItems()
        {
            _minMaxDict.Clear();
        }

        private static String GetKey(Veltelio.UnityWebService.Client.ProjectMetricType metricType, ChartPeriodType period)
        {
            // The key uses the enum numbers, period first, so period 1 and type 3 give "1_3".
            return String.Format($"{(int)period}_{(int)metricType}");
        }
    }
}
