/*
 * Declares contracts between the controller client and its collaborators: telemetry, battery
 * readings, connection and debug-message handling, controller objects and schedulers, poll
 * progress, Sonos discovery, universal rules and web-call completion. Operation id strings appear
 * both on the telemetry methods and on IWebClientCallback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Veltelio
{
    public interface IAITelemetry
    {
        /// <summary>
        /// The property and metric dictionaries and the operation id are optional and default to
        /// null, so a caller may pass only the exception.
        /// </summary>
        void TrackException(Exception exceptionTelemetry, Dictionary<string, string> properties = null, Dictionary<string, double> metrics = null, string operationId = null);
        void TrackTrace(string message, Dictionary<string, string> properties = null, string operationId = null);
        void TrackEvent(string eventName, Dictionary<string, string> properties = null, Dictionary<string, double> metrics = null, string operationId = null);
    }

    public interface IBattery
    {
        int RemainingChargePercent { get; }
        BatteryStatus Status { get; }
        PowerSource PowerSource { get; }
    }

    public interface IConnectionStateDelegate
    {
        void OnClientStateChanged();
        void OnInvalidToken();
        void OnConnected();
        void OnAppCommands(ControllerClient.AppCommandsEventArgs e);
    }

    /// <summary>
    /// Internal, unlike its neighbours, so code outside this assembly cannot see it unless granted
    /// friend access.
    /// </summary>
    internal interface IConnectionStateMonitor
    {
        void Unsubscribe();
        void SubscribeToDebugMessages();
        void UnsubscribeFromDebugMessages();
        void UploadDebugMessages();
    }

    public interface IConnectionStateRepository
    {
        bool IsLogAllowed();
        void ClearRepo();
        void AddMessage(string message, DebugOptions bitKind);
        void UploadMessages();
    }

    public interface IControllerClient
    {
        void Disconnect();
        ControllerClient.ControllerClientConnectionState ConnectionState { get; }
        event ControllerClient.ControllerClientConnectionStateChangedEventHandler ConnectionStateChanged;
        event ControllerClient.ProfileErrorEventHandler ProfileError;
    }

    public interface IModusType
    {
        /// <summary>
        /// SetUniversalSchedulerSlotAsync takes this interface where the thermostat and light
        /// variants take fixed enums, and the raw integer is all it exposes.
        /// </summary>
        int GetRawValue();
    }

    public interface IObjects
    {
        /// <summary>
        /// Arguments are a params array, so any number and type of arguments compile against any
        /// action.
        /// </summary>
        Task InvokeAsync(ControllerAction function, params object[] arguments);
        Task InvokeStateAsync(ControllerAction function, int state);
        /// <summary>
        /// The three scheduler setters share weekday, time-after-midnight and occupancy parameters
        /// and differ only in their slot and mode types.
        /// </summary>
        Task SetThermostatSchedulerSlotAsync(ThermostatSchedulerSlot slot, ThermostatModusType type, WeekDays weekDays, TimeSpan timeAfterMidnight, bool isOccupied);
        Task SetEnableAsync(ControllerObject obj, bool value);
        Task SetLightSchedulerSlotAsync(LightSchedulerSlot slot, RoomLightModusType type, WeekDays weekDays, TimeSpan timeAfterMidnight, bool isOccupied);
        Task SetUniversalSchedulerSlotAsync(UniversalSchedulerSlot slot, IModusType type, WeekDays weekDays, TimeSpan timeAfterMidnight, bool isOccupied);
        event AlarmEventHandler AlarmTriggered;
        event AlarmEventHandler AlarmCancelled;
        event AlarmEventHandler AlarmCountdownAborted;
        event AlarmEventHandler AlarmCountdown;
    }

    public interface IPollCompleted
    {
        void PollCompleted();
        void AllControllersUpdated();
        void UpdateFailed(ControllerFirmware controllerFirmware);
    }

    public interface ISonosDelegate
    {
        void DevicesFound();
        void DevicesNotFound();
        void NoAccessError();
        void OtherError(Exception e);
        void MediaSavedToServer();
    }

    public interface IUniversalRuleListener
    {
        void AddSlot(UniversalRule addRule);
        void ChangeSlot(UniversalRule changeRule);
        void DeleteSlot(UniversalRule deleteRule);
    }

    public interface IUniversalRuleView
    {
        void OpenRuleForEdit(UniversalRule rule);
    }

    public interface IWebClientCallback
    {
        /// <summary>
        /// Takes an optional existing id, null by default, and returns a string id, the same kind
        /// of value the completion methods receive as operationId.
        /// </summary>
        string NewOperationId(string operationId = null);
        void CompletionHandling(string operationId, string eventName, Dictionary<string, string> properties = null);
        void CompletionErrorHandling(string operationId, Exception exception, Dictionary<string, string> properties = null);
    }
}
