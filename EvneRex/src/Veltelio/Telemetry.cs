/*
 * Holds telemetry records and routes them through one process-wide delegate: a caller installs a
 * sender with SetChannel, then each Telemetry passed to Write goes to that sender, or is dropped
 * if none is set. Also defines a subscription product record and an exception that wraps an HTTP
 * response and reads its body on demand.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Veltelio
{
    public class SubscriptionProduct
    {
        public string ProductId { get; set; }
        public string Description { get; set; }
        public int DurationMonths { get; set; }
        public string Price { get; set; }
    }

    public class Telemetry
    {
        public delegate void TelemetrySender(Telemetry t);
        /// <summary>
        /// Static, so it is shared by every instance; SetChannel overwrites it, so only the most
        /// recently set channel receives records.
        /// </summary>
        static TelemetrySender _sender;

        public TelemetryType TelemetryType { get; set; }
        public string Title { get; set; }
        public string ComponentName { get; set; }

        public string ApplicationVersion { get; set; }

        public double? Duration { get; set; }
        TraceSeverityLevel? _SeverityLevel;
        public TraceSeverityLevel? SeverityLevel
        {
            get { return _SeverityLevel; }
            set { _SeverityLevel = value; }
        }

        public string DependencyKind { get; set; }

        public string TraceDetails { get; set; }

        public IDictionary<string, string> Properties { get; set; }

        public IDictionary<string, double> Metrics { get; set; }

        public Telemetry()
        {
            // GetType() returns the runtime type, so a subclass defined in another assembly
            // reports that assembly's version.
            ApplicationVersion = GetType().GetTypeInfo().Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Properties and Metrics are left null by this constructor; token must not be null because
        /// ClientType is read from it.
        /// </summary>
        public Telemetry(string title, Token token, TelemetryType type = TelemetryType.Event, TraceSeverityLevel severityLevel = TraceSeverityLevel.Information)
        {
            TelemetryType = type;
            Title = title;
            ComponentName = token.ClientType;
            ApplicationVersion = GetType().GetTypeInfo().Assembly.GetName().Version.ToString();
            SeverityLevel = severityLevel;
        }

        public static void Write(Telemetry t)
        {
            // With no channel set, the record is discarded without error.
            if (_sender != null) _sender(t);
        }

        public static void SetChannel(TelemetrySender sender)
        {
            _sender = sender;
        }
    }

    public class HttpResponseException : Exception
    {
        private string _contentAsString;

        /// <summary>
        /// The message combines the status code name and the reason phrase, e.g. NotFound with "Not
        /// Found" gives "NotFound (Not Found)".
        /// </summary>
        public HttpResponseException(System.Net.Http.HttpResponseMessage responseMessage)
            : base(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ({1})", responseMessage.StatusCode, responseMessage.ReasonPhrase))
        {
            Response = responseMessage;
        }

        public System.Net.Http.HttpResponseMessage Response { get; protected set; }

        public string ContentAsString
        {
            get
            {
                // The body is read on first access by blocking on the async read, then cached, so
                // later calls return the same string without reading again.
                if (_contentAsString == null)
                {
                    _contentAsString = Response.Content.ReadAsStringAsync().Result;
                }

                return _contentAsString;
            }
        }
    }
}
