/*
 * Carries the data this client raises with its events. An alarm is described by the kind of
 * entity, its id, the alarm type and the alarm state; the base type keeps the operation id of the
 * message that caused the event.
 */
using Veltelio.UnityWebService.Client;
using System;
using static Veltelio.ControllerClient;

namespace Veltelio
{
    public class AlarmReceivedEventArgs
    {
        public AlarmReceivedEventArgs(GuidType guidType, Guid guid, AlarmTypeCodes alarmCode, AlarmStateCodes status)
        {
            GuidType = guidType;
            Guid = guid;
            AlarmCode = alarmCode;
            Status = status;
        }

        public GuidType GuidType { get; protected set; }

        public Guid Guid { get; protected set; }

        public AlarmTypeCodes AlarmCode { get; protected set; }

        public AlarmStateCodes Status { get; protected set; }
    }

    /// <summary>
    /// The operation id is set once here, and only subclasses can change it afterwards.
    /// </summary>
    public class BaseEventArgs: EventArgs
    {
        public string OperationId { get; protected set; }

        public BaseEventArgs(string operationId)
        {
            OperationId = operationId;
        }
    }
}
