/*
 * Puts a direct controller connection and a traffic-server connection behind one
 * IControllerClient. Both inner clients share one ControllerObjectsRepository, and the repository
 * sends its commands back through WriteMessageAsync. That method uses the primary client when it
 * is connected and the traffic server otherwise. Events from either client are raised again from
 * this object. On each connection change the repository is told first, then ConnectionLastState is
 * worked out again, then the public event fires. ConnectionAnnouncement messages set
 * IsAhcDisconnected, which decides which of the two remote states is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veltelio.ControllerLogger;
using Veltelio.UnityWebService.Client;
using Veltelio.Util;
using TwoPS.Tapper;

namespace Veltelio
{
    /// <summary>
    /// Holds two optional connections. TrafficServerClient is always boxed, and
    /// PrimaryControllerClient may hold null until InitializePrimaryController or the constructor
    /// assigns it.
    /// </summary>
    public class MultiplexingControllerClient : IControllerClient
    {
        #region Public event handling

        /// <summary>
        /// Raised with the inner client as sender, not this object. The other re-raised events
        /// below pass this instead.
        /// </summary>
        public event ControllerClient.ControllerClientConnectionStateChangedEventHandler ConnectionStateChanged;
        public event AlarmEventHandler AlarmTriggered;
        public event AlarmEventHandler AlarmCancelled;
        public event AlarmEventHandler AlarmCountdownAborted;
        public event AlarmEventHandler AlarmCountdown;

        public event ControllerClient.ProfileErrorEventHandler ProfileError;
        public event ControllerClient.ConnectionAnnouncementEventHandler ConnectionAnnouncement;
        public event ControllerClient.DeviceDiscoveryEventHandler DeviceDiscovery;
        public event ControllerClient.HueResponseEventHandler HueResponse;
        public event ControllerClient.LoginResponseEventHandler LoginResponse;
        public event ControllerClient.ErrorResponseEventHandler ErrorResponse;
        public event ControllerClient.DebugMessageFromClientEventHandler DebugMessageFromClientResponse;
        public event ControllerClient.AppCommandsEventHandler AppCommandsResponse;

        #endregion Public event handling

        #region Public members

        public IControllerLogger ControllerLogger;

        /// <summary>
        /// Both boxes are created in the constructor. The second delegate given to each box wires a
        /// client to this object before returning it.
        /// </summary>
        public Boxer<TrafficServerClient> TrafficServerClient;
        public Boxer<ControllerClient> PrimaryControllerClient;

        public bool IsReadOnly
        {
            get;
            set;
        }

        public bool IsSendCmdToControllerOnly
        {
            get;
            set;
        }

        /// <summary>
        /// Static, so handlers subscribed here receive last-state changes from every
        /// MultiplexingControllerClient instance.
        /// </summary>
        public static event ConnectionLastStateEventHandler ConnectionLastStateChange;

        public class ConnectionLastStateEventArgs : EventArgs
        {
            public ConnectionLastStateEventArgs(MultiplexingClientConnectionState connectionState)
            {
                ConnectionState = connectionState;
            }

            public MultiplexingClientConnectionState ConnectionState { get; protected set; }
        }

        public delegate void ConnectionLastStateEventHandler(object sender, ConnectionLastStateEventArgs e);

        /// <summary>
        /// The setter raises ConnectionLastStateChange on every assignment, even when the value
        /// does not change. Listeners may therefore see the same state several times in a row.
        /// </summary>
        public MultiplexingClientConnectionState ConnectionLastState
        {
            get { return _connectionLastState; }
            set
            {
                _connectionLastState = value;
                if (ConnectionLastStateChange != null)
                {
                    ConnectionLastStateChange(this, new ConnectionLastStateEventArgs(_connectionLastState));
                }
            }
        }

        /// <summary>
        /// Order of preference: a connected primary, then a connected traffic server. If neither is
        /// connected it falls back to the primary value, which may be null when no primary was ever
        /// assigned.
        /// </summary>
        public ControllerClient ActiveControllerClientForObjects
        {
            get
            {
                if (PrimaryControllerClient == null)
                    return TrafficServerClient.Value;
                if (PrimaryControllerClient != null && PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected)
                    return PrimaryControllerClient.Value;
                if (TrafficServerClient != null && TrafficServerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected)
                    return TrafficServerClient.Value;
                return PrimaryControllerClient.Value;
            }
        }

        /// <summary>
        /// With only one client present, that client's state is used, and Disconnected is used when
        /// it has none. With both present, the state whose enum value is larger wins, so the order
        /// of ControllerClientConnectionState members decides which client dominates.
        /// </summary>
        public ControllerClient.ControllerClientConnectionState ConnectionState
        {
            get
            {
                if (PrimaryControllerClient == null || PrimaryControllerClient?.Value == null)
                {
                    return TrafficServerClient?.Value?.ConnectionState ?? ControllerClient.ControllerClientConnectionState.Disconnected;
                }

                if (TrafficServerClient == null || TrafficServerClient?.Value == null)
                {
                    return PrimaryControllerClient?.Value?.ConnectionState ?? ControllerClient.ControllerClientConnectionState.Disconnected;
                }
                return (ControllerClient.ControllerClientConnectionState)Math.Max((int)TrafficServerClient?.Value?.ConnectionState, (int)PrimaryControllerClient?.Value?.ConnectionState);
            }
        }

        #endregion Public members

        #region Public interface

        /// <summary>
        /// Only trafficServerClient is required. The logger defaults to an internal implementation,
        /// and both flags are copied into properties before the repository is built.
        /// </summary>
        public MultiplexingControllerClient(
            TrafficServerClient trafficServerClient,
            ControllerClient primaryControllerClient = null,
            bool isReadOnly = false,
            bool isSendCmdToControllerOnly = false,
            IControllerLogger controllerLogger = null)
        {
            if (controllerLogger == null)
            {
                ControllerLogger = new ControllerLoggerImplementation();
                ControllerLogger.LogInfo(this.GetType().Name + "Client started with internal Logger");
            }
            else
            {
                ControllerLogger = controllerLogger;
                ControllerLogger.LogInfo(this.GetType().Name + " started with external Logger");
            }
            IsReadOnly = isReadOnly;
            IsSendCmdToControllerOnly = isSendCmdToControllerOnly;

            // The wiring marks this client as not the controller and shares _objectsRepository
            // with it. Unlike the primary wiring, it also forwards DebugMessageFromClient. A null
            // client is returned untouched, with nothing subscribed.
            TrafficServerClient = new Boxer<TrafficServerClient>(
                trafficServerClient2 => trafficServerClient2,
                trafficServerClient2 =>
                {
                    if (trafficServerClient2 == null)
                        return trafficServerClient2;

                    trafficServerClient2.IsController = false;
                    trafficServerClient2.Objects = _objectsRepository;
                    trafficServerClient2.ConnectionStateChanged += TrafficServerClientConnectionStateChanged;
                    trafficServerClient2.ProfileError += OnProfileError;
                    trafficServerClient2.ConnectionAnnouncement += OnConnectionAnnouncement;
                    trafficServerClient2.DeviceDiscovery += OnDeviceDiscovery;
                    trafficServerClient2.HueResponseAnnouncement += OnHueResponseAnnouncement;
                    trafficServerClient2.LoginResponseAnnouncement += OnLoginResponseAnnouncement;
                    trafficServerClient2.ErrorResponseAnnouncement += OnErrorResponseAnnouncement;
                    trafficServerClient2.DebugMessageFromClient += OnDebugMessageFromClient;
                    trafficServerClient2.AppCommandsAnnouncement += OnAppCommandsAnnouncement;
                    // Set on both clients so that each one's outgoing queue is flushed when it
                    // reconnects.
                    trafficServerClient2.FlushQueueOnReconnect = true;
                    return trafficServerClient2;
                });
            // Mirrors the traffic wiring but marks the client as the controller.
            // InitializePrimaryController detaches exactly this set of handlers from an old
            // client, so the two lists must stay in step.
            PrimaryControllerClient = new Boxer<ControllerClient>(
                controllerClient => controllerClient,
                controllerClient =>
                {
                    if (controllerClient == null)
                        return controllerClient;
                    controllerClient.IsController = true;
                    controllerClient.Objects = _objectsRepository;
                    controllerClient.ConnectionStateChanged += PrimaryControllerClientConnectionStateChanged;
                    controllerClient.ProfileError += OnProfileError;
                    controllerClient.ConnectionAnnouncement += OnConnectionAnnouncement;
                    controllerClient.DeviceDiscovery += OnDeviceDiscovery;
                    controllerClient.HueResponseAnnouncement += OnHueResponseAnnouncement;
                    controllerClient.LoginResponseAnnouncement += OnLoginResponseAnnouncement;
                    controllerClient.ErrorResponseAnnouncement += OnErrorResponseAnnouncement;
                    controllerClient.AppCommandsAnnouncement += OnAppCommandsAnnouncement;
                    controllerClient.FlushQueueOnReconnect = true;

                    return controllerClient;
                });

            // All repository commands go out through WriteMessageAsync, so they follow its
            // primary-or-traffic choice. IsReadOnly is a bool copied at this point, so setting the
            // property later does not reach the repository.
            _objectsRepository = new ControllerObjectsRepository(async (string s) =>
            {
                await WriteMessageAsync(s);
            }, IsReadOnly);
            // Repository alarm events are raised again with this object as sender, so subscribers
            // never see the repository.
            _objectsRepository.AlarmTriggered += (sender, e) => AlarmTriggered?.Invoke(this, e);
            _objectsRepository.AlarmCancelled += (sender, e) => AlarmCancelled?.Invoke(this, e);
            _objectsRepository.AlarmCountdown += (sender, e) => AlarmCountdown?.Invoke(this, e);
            _objectsRepository.AlarmCountdownAborted += (sender, e) => AlarmCountdownAborted?.Invoke(this, e);

            // Whenever project data rehashes, all object subscriptions are dropped. Callers must
            // subscribe again afterwards.
            ProjectData.Global.Rehashing += (sender, args) => _objectsRepository.UnsubscribeAll();

            // The clients are assigned only after _objectsRepository exists, because the wiring
            // delegates read that field. A null primary is skipped, so that box keeps holding
            // null.
            TrafficServerClient.Value = trafficServerClient;
            if (primaryControllerClient != null)
                PrimaryControllerClient.Value = primaryControllerClient;
        }
        /// <summary>
        /// Starts as true, so a remote connection reports ConnectedRemoteNoAhc until an "ahc
        /// connected" announcement arrives.
        /// </summary>
        public bool IsAhcDisconnected { get; set; } = true;

        public void Connect()
        {
            //Nothing to do here
        }

        /// <summary>
        /// Acts on the traffic server first, then on the primary. A client that is null is skipped.
        /// </summary>
        public void Disconnect()
        {
            TrafficServerClient.Value?.Disconnect();
            PrimaryControllerClient.Value?.Disconnect();
        }

        public void Reconnect()
        {
            TrafficServerClient.Value?.Reconnect();
            PrimaryControllerClient.Value?.Reconnect();
        }

        public void RegisterObject(ControllerObject obj)
        {
            _objectsRepository.RegisterObject(obj);
        }

        /// <summary>
        /// A null object returns at once without reaching the repository.
        /// </summary>
        public async Task RegisterAndSubscribeToObjectAsync(ControllerObject obj, bool isUseStatus = false)
        {
            if (obj == null)
                return;
            await _objectsRepository.RegisterAndSubscribeToObjectAsync(obj, isUseStatus);
        }

        public async Task RegisterAndSubscribeToObjectsAsync(IEnumerable<ControllerObject> objects)
        {
            await _objectsRepository.RegisterAndSubscribeToObjectsAsync(objects);
        }

        public void UnsubscribeAll()
        {
            _objectsRepository.UnsubscribeAll();
        }

        /// <summary>
        /// The message goes to the primary when it is connected, or whenever
        /// IsSendCmdToControllerOnly is set, even if the primary is down. Otherwise it goes to the
        /// traffic server.
        /// </summary>
        public async Task WriteMessageAsync(string message)
        {
            // Yielding first makes the caller get a pending task back before any write happens,
            // even though the writes below are synchronous.
            await Task.Yield();
            if (PrimaryControllerClient != null)
            {
                if (PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected || IsSendCmdToControllerOnly)
                {
                    PrimaryControllerClient?.Value?.WriteMessage(message);
                    return;
                }
            }

            TrafficServerClient?.Value?.WriteMessage(message);
        }

        /// <summary>
        /// Always targets the traffic server, whatever state the primary is in.
        /// </summary>
        public async Task WriteMessageTSAsync(string message)
        {
            await Task.Yield();

            TrafficServerClient?.Value?.WriteMessage(message);
        }

        /// <summary>
        /// Unlike WriteMessageAsync, IsSendCmdToControllerOnly is not consulted here. The batch
        /// goes to the traffic server whenever the primary is not connected.
        /// </summary>
        public async Task WriteMessagesAsync(IEnumerable<string> messages)
        {
            await Task.Yield();
            if (PrimaryControllerClient != null)
            {
                if (PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected)
                {
                    PrimaryControllerClient?.Value?.WriteMessages(messages);
                    return;
                }
            }
            TrafficServerClient?.Value?.WriteMessages(messages);
        }

        /// <summary>
        /// This and the scheduler and enable calls below pass straight to the repository. Its
        /// writes come back through WriteMessageAsync, and ConfigureAwait(false) lets the
        /// continuation run off the caller's context.
        /// </summary>
        public async Task InvokeAsync(ControllerAction action, params object[] arguments)
        {
            await _objectsRepository.InvokeAsync(action, arguments).ConfigureAwait(false);
        }

        public async Task InvokeStateAsync(ControllerAction action, int state)
        {
            await _objectsRepository.InvokeStateAsync(action, state).ConfigureAwait(false);
        }

        public async Task SetThermostatSchedulerSlotAsync(
          ThermostatSchedulerSlot slot,
          ThermostatModusType type,
          WeekDays weekDays,
          TimeSpan timeAfterMidnight,
          bool isOccupied)
        {
            await _objectsRepository.SetThermostatSchedulerSlotAsync(slot, type, weekDays, timeAfterMidnight, isOccupied).ConfigureAwait(false);
        }

        public async Task SetLightSchedulerSlotAsync(
          LightSchedulerSlot slot,
          RoomLightModusType type,
          WeekDays weekDays,
          TimeSpan timeAfterMidnight,
          bool isOccupied)
        {
            await _objectsRepository.SetLightSchedulerSlotAsync(slot, type, weekDays, timeAfterMidnight, isOccupied).ConfigureAwait(false);
        }

        public async Task SetUniversalSchedulerSlotAsync(
          UniversalSchedulerSlot slot,
          IModusType type,
          WeekDays weekDays,
          TimeSpan timeAfterMidnight,
          bool isOccupied)
        {
            await _objectsRepository.SetUniversalSchedulerSlotAsync(slot, type, weekDays, timeAfterMidnight, isOccupied).ConfigureAwait(false);
        }

        public async Task SetEnableAsync(ControllerObject obj, bool value)
        {
            await _objectsRepository.SetEnableAsync(obj, value).ConfigureAwait(false);
        }

        public async Task SetEnableSonosDiscoveryAsync(bool value)
        {
            await _objectsRepository.SetEnableSonosDiscoveryAsync(value).ConfigureAwait(false);
        }

        public async Task ShowSonosModulesAsync()
        {
            await _objectsRepository.ShowSonosModulesAsync().ConfigureAwait(false);
        }

        public void InitializePrimaryController()
        {
            // The public IP is used when one is set, otherwise the local IP, always on port 10023
            // with code page 1252. Assigning through the box wires the new client, and the old one
            // is unsubscribed and disconnected first.
            var oldClient = PrimaryControllerClient.Value;
            // Detaching before replacing stops a stale client's events from still reaching this
            // object's handlers once the new client is wired.
            if (oldClient != null)
            {
                oldClient.ConnectionStateChanged -= PrimaryControllerClientConnectionStateChanged;
                oldClient.ProfileError -= OnProfileError;
                oldClient.ConnectionAnnouncement -= OnConnectionAnnouncement;
                oldClient.DeviceDiscovery -= OnDeviceDiscovery;
                oldClient.HueResponseAnnouncement -= OnHueResponseAnnouncement;
                oldClient.LoginResponseAnnouncement -= OnLoginResponseAnnouncement;
                oldClient.ErrorResponseAnnouncement -= OnErrorResponseAnnouncement;
                oldClient.AppCommandsAnnouncement -= OnAppCommandsAnnouncement;
                oldClient.Disconnect();
            }
            // Assigning through the box runs the primary wiring on the new client, so it shares
            // the repository and handlers just like one passed to the constructor.
            PrimaryControllerClient.Value = new ControllerClient(
            string.IsNullOrWhiteSpace(ProjectData.Global.Project.Controller.PublicIp)
                ? ProjectData.Global.Project.Controller.LocalIp
                : ProjectData.Global.Project.Controller.PublicIp,
            new[] { 10023 },
            System.Text.CodePagesEncodingProvider.Instance.GetEncoding(1252),
            false,
            ControllerLogger);
        }
        #endregion Public interface

        #region Private members

        /// <summary>
        /// Shared by both inner clients, which is why object state survives a switch between the
        /// primary and the traffic server.
        /// </summary>
        readonly ControllerObjectsRepository _objectsRepository;
        /// <summary>
        /// Makes ProfileError fire at most once per connected period. It is cleared when the
        /// combined ConnectionState leaves Connected.
        /// </summary>
        bool _profileErrorReported;
        MultiplexingClientConnectionState _connectionLastState;
        /// <summary>
        /// Counts consecutive events where both clients are connecting or reconnecting. It is reset
        /// by any connected or fully disconnected outcome.
        /// </summary>
        int _reconnectToDisconnectCounter;
        #endregion Private members

        #region Private interface

        /// <summary>
        /// Later profile errors are swallowed until a connection-state change clears the flag. A
        /// flaky profile therefore raises one event per session, not a stream of them.
        /// </summary>
        void OnProfileError(object sender, ControllerClient.ProfileErrorEventArgs e)
        {
            if (_profileErrorReported)
                return;
            _profileErrorReported = true;
            ProfileError?.Invoke(this, e);
        }

        /// <summary>
        /// The ahc flag and ConnectionLastState are updated before subscribers are told, so
        /// handlers already see the new state.
        /// </summary>
        void OnConnectionAnnouncement(object sender, ControllerClient.ConnectionAnnouncementEventArgs e)
        {
            SetIsAhcDisconnected(this, e);
            ConnectionAnnouncement?.Invoke(this, e);
        }

        void SetIsAhcDisconnected(object sender, ControllerClient.ConnectionAnnouncementEventArgs e)
        {
            var sndr = (MultiplexingControllerClient)sender;
            // Only the text "ahc connected", compared without case in the current culture, counts
            // as connected. Any other announcement text takes the else branch.
            if (e.ControllerMessage.Value.Equals("ahc connected", StringComparison.CurrentCultureIgnoreCase))
            {
                // Only ConnectedRemoteNoAhc is upgraded. A local connection or a NotConnected
                // state is left as it is.
                IsAhcDisconnected = false;
                if (ConnectionLastState == MultiplexingClientConnectionState.ConnectedRemoteNoAhc)
                {
                    ConnectionLastState = MultiplexingClientConnectionState.ConnectedRemote;
                }
            }
            else
            {
                // Any other announcement forces NotConnected, even while a client is still
                // connected. The next connection change may then compute a different state.
                IsAhcDisconnected = true;
                ConnectionLastState = MultiplexingClientConnectionState.NotConnected;
            }
        }

        void OnDeviceDiscovery(object sender, ControllerClient.DeviceDiscoveryEventArgs e)
        {
            DeviceDiscovery?.Invoke(this, e);
        }

        void OnAppCommandsAnnouncement(object sender, ControllerClient.AppCommandsEventArgs e)
        {
            AppCommandsResponse?.Invoke(this, e);
        }

        void OnHueResponseAnnouncement(object sender, ControllerClient.HueResponseEventArgs e)
        {
            HueResponse?.Invoke(this, e);
        }

        void OnLoginResponseAnnouncement(object sender, ControllerClient.LoginResponseEventArgs e)
        {
            LoginResponse?.Invoke(this, e);
        }

        void OnErrorResponseAnnouncement(object sender, ControllerClient.ErrorResponseEventArgs e)
        {
            ErrorResponse?.Invoke(this, e);
        }

        void OnDebugMessageFromClient(object sender, ControllerClient.DebugMessageFromClientEventArgs e)
        {
            DebugMessageFromClientResponse?.Invoke(this, e);
        }

        /// <summary>
        /// The repository hears about the change before anything else. The profile flag uses the
        /// combined ConnectionState, not just this client, so it stays set while the traffic server
        /// remains connected.
        /// </summary>
        void PrimaryControllerClientConnectionStateChanged(object sender, ControllerClient.ControllerClientConnectionState from, ControllerClient.ControllerClientConnectionState to, Exception e)
        {
            _objectsRepository.OnConnectionStateChanged(to);

            if (ConnectionState != ControllerClient.ControllerClientConnectionState.Connected)
                _profileErrorReported = false;

            OnConnectionStateChanged(sender, from, to, e);
        }

        /// <summary>
        /// Same sequence as the primary handler, applied to traffic server changes.
        /// </summary>
        void TrafficServerClientConnectionStateChanged(object sender, ControllerClient.ControllerClientConnectionState from, ControllerClient.ControllerClientConnectionState to, Exception e)
        {
            _objectsRepository.OnConnectionStateChanged(to);

            if (ConnectionState != ControllerClient.ControllerClientConnectionState.Connected)
                _profileErrorReported = false;

            OnConnectionStateChanged(sender, from, to, e);
        }

        /// <summary>
        /// Last state is worked out before the public event fires, so ConnectionStateChanged
        /// handlers can read an up-to-date ConnectionLastState.
        /// </summary>
        protected virtual void OnConnectionStateChanged(object sender, ControllerClient.ControllerClientConnectionState from, ControllerClient.ControllerClientConnectionState to, Exception e)
        {
            SetLastStateChanged(sender, from, to, e);
            ConnectionStateChanged?.Invoke(sender, from, to, e);
        }

        /// <summary>
        /// Reads the current state of both clients rather than the from and to values. Combinations
        /// not matched below, such as primary Disconnected with traffic Connecting, leave
        /// ConnectionLastState unchanged.
        /// </summary>
        void SetLastStateChanged(object sender, ControllerClient.ControllerClientConnectionState from, ControllerClient.ControllerClientConnectionState to, Exception e)
        {
            var cli = (ControllerClient)sender;
            // When the sender is connected, a connected primary wins with ConnectedLocal.
            // Otherwise a connected traffic server gives one of the remote states, chosen by
            // IsAhcDisconnected.
            if (cli.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected)
            {
                if (PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected)
                {
                    ConnectionLastState = MultiplexingClientConnectionState.ConnectedLocal;
                }
                else if (TrafficServerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected)
                {
                    ConnectionLastState = IsAhcDisconnected
                       ? MultiplexingClientConnectionState.ConnectedRemoteNoAhc
                       : MultiplexingClientConnectionState.ConnectedRemote;
                }

                _reconnectToDisconnectCounter = 0;
            }
            else if ((PrimaryControllerClient?.Value == null
                    || PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connecting
                    || PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Reconnecting)
                    && (TrafficServerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connecting
                    || TrafficServerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Reconnecting))
            {
                // The first event while both clients are still connecting shows Connecting, and
                // later ones show NotConnected. Example: counts 1 to 30 give Connecting, then 29
                // times NotConnected. Count 31 also gives NotConnected and resets the counter to
                // 0, so count 32 becomes 1 and shows Connecting again.
                ConnectionLastState = MultiplexingClientConnectionState.Connecting;
                _reconnectToDisconnectCounter += 1;
                if (_reconnectToDisconnectCounter > 1)
                {
                    ConnectionLastState = MultiplexingClientConnectionState.NotConnected;
                }
                if (_reconnectToDisconnectCounter > 30)
                {
                    _reconnectToDisconnectCounter = 0;
                }
            }
            else if ((PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connecting
                    || PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Reconnecting)
                    && TrafficServerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected)
            {
                // The primary is still trying while the traffic server is up, so a remote state is
                // reported and the counter starts over.
                ConnectionLastState = IsAhcDisconnected
                       ? MultiplexingClientConnectionState.ConnectedRemoteNoAhc
                       : MultiplexingClientConnectionState.ConnectedRemote;
                _reconnectToDisconnectCounter = 0;
            }
            else if ((PrimaryControllerClient?.Value == null || PrimaryControllerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Disconnected)
                && TrafficServerClient?.Value?.ConnectionState == ControllerClient.ControllerClientConnectionState.Disconnected)
            {
                // Reached with no primary, or a disconnected primary, together with a disconnected
                // traffic server.
                ConnectionLastState = MultiplexingClientConnectionState.NotConnected;
                _reconnectToDisconnectCounter = 0;
            }
        }

        /// <summary>
        /// For an Alarm, the status is read before and after Set, and events fire only on a real
        /// change. For an AlarmCountdown, the events fire on every Set. The two overloads below
        /// repeat this logic with extra values.
        /// </summary>
        protected virtual void OnSet(ControllerObject obj, string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState)
        {
            if (obj is Alarm alarm)
            {
                var oldStatus = alarm.Status;
                obj.Set(name, type, enabled, state, dataState);
                var newStatus = alarm.Status;

                if (oldStatus != newStatus)
                {
                    // A null status casts to null, and the comparison is then false. Any positive
                    // status raises AlarmTriggered. Moving to Inactive from a known status raises
                    // AlarmCancelled. A change from null to Inactive raises neither.
                    if ((int?)newStatus > 0)
                        AlarmTriggered?.Invoke(this, new AlarmEventArgs(alarm));
                    else if (newStatus == AlarmStateCodes.Inactive && oldStatus != null)
                        AlarmCancelled?.Invoke(this, new AlarmEventArgs(alarm));
                }
            }
            else
            {
                obj.Set(name, type, enabled, state, dataState);

                if (obj is AlarmCountdown alarmCountdown)
                {
                    // An Interval above 0 raises AlarmCountdown, and exactly -1 raises
                    // AlarmCountdownAborted. An Interval of 0, or any other negative value, raises
                    // nothing.
                    if (0 < alarmCountdown.Interval)
                        AlarmCountdown?.Invoke(this, new AlarmEventArgs(alarmCountdown.Alarm));
                    else if (alarmCountdown.Interval == -1)
                        AlarmCountdownAborted?.Invoke(this, new AlarmEventArgs(alarmCountdown.Alarm));
                }
            }
        }

        /// <summary>
        /// Same rules as the first overload, with the values array passed through to Set.
        /// </summary>
        protected virtual void OnSet(ControllerObject obj, string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState, object[] values)
        {
            if (obj is Alarm alarm)
            {
                var oldStatus = alarm.Status;
                obj.Set(name, type, enabled, state, dataState, values);
                var newStatus = alarm.Status;

                if (oldStatus != newStatus)
                {
                    if ((int?)newStatus > 0)
                        AlarmTriggered?.Invoke(this, new AlarmEventArgs(alarm));
                    else if (newStatus == AlarmStateCodes.Inactive && oldStatus != null)
                        AlarmCancelled?.Invoke(this, new AlarmEventArgs(alarm));
                }
            }
            else
            {
                obj.Set(name, type, enabled, state, dataState, values);

                if (obj is AlarmCountdown alarmCountdown)
                {
                    if (0 < alarmCountdown.Interval)
                        AlarmCountdown?.Invoke(this, new AlarmEventArgs(alarmCountdown.Alarm));
                    else if (alarmCountdown.Interval == -1)
                        AlarmCountdownAborted?.Invoke(this, new AlarmEventArgs(alarmCountdown.Alarm));
                }
            }
        }

        /// <summary>
        /// Same rules as the first overload, with a single value passed through to Set.
        /// </summary>
        protected virtual void OnSet(ControllerObject obj, string name, ControllerObjectType type, bool enabled, int state, ControllerObjectDataState dataState, object value)
        {
            if (obj is Alarm alarm)
            {
                var oldStatus = alarm.Status;
                obj.Set(name, type, enabled, state, dataState, value);
                var newStatus = alarm.Status;

                if (oldStatus != newStatus)
                {
                    if ((int?)newStatus > 0)
                        AlarmTriggered?.Invoke(this, new AlarmEventArgs(alarm));
                    else if (newStatus == AlarmStateCodes.Inactive && oldStatus != null)
                        AlarmCancelled?.Invoke(this, new AlarmEventArgs(alarm));
                }
            }
            else
            {
                obj.Set(name, type, enabled, state, dataState, value);

                if (obj is AlarmCountdown alarmCountdown)
                {
                    if (0 < alarmCountdown.Interval)
                        AlarmCountdown?.Invoke(this, new AlarmEventArgs(alarmCountdown.Alarm));
                    else if (alarmCountdown.Interval == -1)
                        AlarmCountdownAborted?.Invoke(this, new AlarmEventArgs(alarmCountdown.Alarm));
                }
            }
        }
        #endregion Private interface
    }
}
