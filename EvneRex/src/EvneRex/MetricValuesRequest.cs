/*
 * Pairs a metric-values request with the status of that request.
 */
using static Veltelio.WebClient;

namespace EvneRex
{
    public class MetricValuesRequest
    {
        public GetMetricsValuesRequest Request { get; set; }
        
        public RequestStatus Status { get; set; }
    }
}
