/*
 * Event data for a finished metrics download: the metrics group, its chart period and, when the
 * download failed, the API exception.
 */
using Veltelio.UnityWebService.Client;
using System;

namespace EvneRex
{
    public class MetricsDownloadedEventArgs : EventArgs
    {
        /// <summary>
        /// The exception defaults to null, so a null SwException marks a download that succeeded.
        /// </summary>
        public MetricsDownloadedEventArgs(ChartMetricsGroup chartMetricsGroup, ChartPeriodType chartPeriodType, ApiException e = null)
        {
            ChartMetricGroup = chartMetricsGroup;
            ChartPeriodType = chartPeriodType;
            SwException = e;
        }

        public ChartMetricsGroup ChartMetricGroup { get; protected set; }

        public ChartPeriodType ChartPeriodType { get; protected set; }

        public ApiException SwException { get; protected set; }
    }
}
