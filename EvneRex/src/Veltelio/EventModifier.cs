/*
 * Plain data carriers for project and zone notifications, RPC errors, alarm triggers and received
 * events. The event-args types set their values once in the constructor and expose them through
 * protected setters, while the DTOs are freely settable.
 */
using System;
using System.Net;

namespace Veltelio
{
    /// <summary>
    /// Pairs a ProjectModifiedEventArgs with the exception that accompanied it.
    /// </summary>
    public class RehashingFailedEventArgs : EventArgs
    {
        public ProjectModifiedEventArgs ProjectModifiedEventArgs { get; protected set; }
        public Exception Exception { get; protected set; }

        public RehashingFailedEventArgs(ProjectModifiedEventArgs e, Exception exception)
        {
            ProjectModifiedEventArgs = e;
            Exception = exception;
        }
    }

    public class ZoneModifiedEventArgs : BaseEventArgs
    {
        public Guid ZoneId { get; protected set; }
        public int ZoneChangeType { get; protected set; }
        public DateTime TimeStamp { get; protected set; }

        /// <summary>
        /// operationId is optional and defaults to null; it is passed to BaseEventArgs.
        /// </summary>
        public ZoneModifiedEventArgs(Guid zoneId, int zoneChangeType, DateTime timeStamp, string operationId = null) : base(operationId)
        {
            ZoneId = zoneId;
            ZoneChangeType = zoneChangeType;
            TimeStamp = timeStamp;
        }
    }

    /// <summary>
    /// Unlike the event-args types, every property here is publicly settable.
    /// </summary>
    public class RpcErrorResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
    }

    public class ProjectModifiedEventArgs : BaseEventArgs
    {
        public DateTime PreviousTimestamp { get; protected set; }

        public ProjectModifiedEventArgs(DateTime previousTimestamp, string operationId = null) : base(operationId)
        {
            PreviousTimestamp = previousTimestamp;
        }
    }

    /// <summary>
    /// Derives from neither EventArgs nor BaseEventArgs, so it carries no operation id.
    /// </summary>
    public class EventReceivedEventArgs
    {
        public EventReceivedEventArgs(DateTime timestamp, string subject, string text)
        {
            Timestamp = timestamp;
            Subject = subject;
            Text = text;
        }

        public DateTime Timestamp { get; protected set; }
        public string Subject { get; protected set; }
        public string Text { get; protected set; }
    }

    /// <summary>
    /// TriggerValue and the Guid properties are nullable, so an unset trigger detail stays null
    /// rather than becoming 0 or Guid.Empty.
    /// </summary>
    public class TriggerAlarmData
    {
        public double? TriggerValue { get; set; }
        public Guid? TriggerZoneId { get; set; }
        public string TriggerZoneName { get; set; }
        public TriggerAlarmDataGpsCoordinates TriggerPosition { get; set; }
        public Guid? TriggerDeviceId { get; set; }
        public EventResponibility EventResponsibility { get; set; }
        public Guid? EventIdProposal { get; set; }
    }

    public class TriggerAlarmDataGpsCoordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// Internal class with only an empty constructor and no state.
    /// </summary>
    class TrafficServerInterface
    {
        public TrafficServerInterface()
        {
        }
    }
}
