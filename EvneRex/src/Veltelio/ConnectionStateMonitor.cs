/*
 * Watches a multiplexing controller client's events and passes them on: connection changes,
 * announcements, login responses and app-command responses become calls on an optional state
 * delegate, while socket transitions and debug messages go to an optional repository. When the
 * primary controller client is not connected and discovery has not polled for over a minute, it
 * starts a timed discovery. The completion callback of that discovery repoints the primary
 * client's host if the project's controller turns up at a different IP. Construction subscribes to
 * the client's events, and Unsubscribe detaches them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Veltelio.Model;
using Veltelio.UnityWebService.Client;
using static Veltelio.ControllerClient;

namespace Veltelio
{
    public class ConnectionStateMonitor : IConnectionStateMonitor
    {
        private MultiplexingControllerClient _client;
        private IConnectionStateRepository _repo;
        private IConnectionStateDelegate? _stateDelegate;

        ~ConnectionStateMonitor()
        {
        }

        /// <summary>
        /// The delegate and repository are optional, and the calls made on them go through
        /// null-conditional operators.
        /// </summary>
        public ConnectionStateMonitor(MultiplexingControllerClient client, IConnectionStateDelegate? stateDelegate= null, IConnectionStateRepository? repo=null)
        {
            _client = client;
            _stateDelegate= stateDelegate;
            _repo = repo;
            _client.ConnectionStateChanged += OnConnectionStateChanged;
            _client.ConnectionAnnouncement += OnConnectionAnnouncement;
            _client.LoginResponse += OnLoginResponse;
            _client.AppCommandsResponse += OnAppCommandsResponse;
            SubscribeToDebugMessages();
        }

        /// <summary>
        /// Undoes every subscription made in the constructor, including the debug handler; until
        /// this runs, the client's event lists keep a reference to this monitor.
        /// </summary>
        public void Unsubscribe()
        {
            _client.ConnectionStateChanged -= OnConnectionStateChanged;
            _client.ConnectionAnnouncement -= OnConnectionAnnouncement;
            _client.LoginResponse -= OnLoginResponse;
            _client.AppCommandsResponse -= OnAppCommandsResponse;
            UnsubscribeFromDebugMessages();
        }

        public void UploadDebugMessages()
        {
            _repo?.UploadMessages();
        }

        public void SubscribeToDebugMessages()
        {
            // Removing first makes repeated calls leave a single handler, since removing a handler
            // that is not attached does nothing.
            _client.DebugMessageFromClientResponse -= OnDebugMessageFromClient;
            _client.DebugMessageFromClientResponse += OnDebugMessageFromClient;
        }

        public void UnsubscribeFromDebugMessages()
        {
            _client.DebugMessageFromClientResponse -= OnDebugMessageFromClient;
        }


        private void OnDebugMessageFromClient(object sender, DebugMessageFromClientEventArgs e)
        {
            // Debug messages are recorded under the Cmd option, while socket transitions below use
            // Socket.
            _repo?.AddMessage(e.ControllerMessage.ToString( e, false), DebugOptions.Cmd);
        }

        protected virtual void OnClientStateChanged()
        {
            _stateDelegate?.OnClientStateChanged();
        }

        protected virtual void OnInvalidToken()
        {
            _stateDelegate?.OnInvalidToken();
        }

        protected virtual void OnConnected()
        {
            _stateDelegate?.OnConnected();
        }

        protected virtual void OnAppCommands(AppCommandsEventArgs e)
        {
            _stateDelegate?.OnAppCommands(e);
        }

        void OnAppCommandsResponse(object sender, AppCommandsEventArgs e) { OnAppCommands(e); }
        void OnLoginResponse(object sender, LoginResponseEventArgs e)
        {
            // The marker is found case-insensitively, and the 17 characters ending one character
            // before it are read as the MAC. For example, a marker at index 30 gives Substring(12,
            // 17), which is characters 12 to 28, with 29 skipped. Requiring idx > 18 keeps the
            // start index at 1 or more.
            int idx= e.ControllerMessage.Value.IndexOf("invalid-token", StringComparison.CurrentCultureIgnoreCase);
            if (idx > 18)
            {
                if ( ProjectData.Global.Project?.ProjectControllers!=null)
                {
                    var mac = e.ControllerMessage.Value.Substring(idx - 18, 17);
                    // The invalid-token notification is raised only when that MAC matches one of
                    // the project's controllers, ignoring case.
                    if ((ProjectData.Global.Project.ProjectControllers.Any(p => p.MacAddress.Equals(mac, StringComparison.OrdinalIgnoreCase))))
                    {
                        OnInvalidToken();
                    }
                }
            }

        }

        void OnConnectionStateChanged(object sender, ControllerClientConnectionState from,
            ControllerClientConnectionState to,
            System.Exception e)
        {
            var c = (ControllerClient)sender;
            // OnConnected fires only when the multiplexer's overall state is one of the three
            // connected states and the sending client itself reports Connected.
            switch (_client.ConnectionLastState)
            {
                case MultiplexingClientConnectionState.ConnectedLocal:
                case MultiplexingClientConnectionState.ConnectedRemote:
                case MultiplexingClientConnectionState.ConnectedRemoteNoAhc:
                    if (c.ConnectionState == ControllerClientConnectionState.Connected)
                    {
                        OnConnected();
                    }
                    break;

            }
          
            // Raised on every transition, whatever the switch above decided.
            OnClientStateChanged();

            // Produces a line such as "host From -> To", with "; Exception: ..." appended when an
            // exception came with the change.
            _repo?.AddMessage($"{c?.Host} {from.ToString()} -> {to.ToString()}"+ (e != null ? $"; Exception: {(e?.ToString())}" : ""), DebugOptions.Socket);

            // Discovery is considered only while a primary client exists and is not connected.
            if (_client?.PrimaryControllerClient?.Value != null && _client?.PrimaryControllerClient?.Value?.ConnectionState != ControllerClientConnectionState.Connected)
            {
                var lastPoolTime = ControllerDiscovery.LastTimePooledUtc;
                var elapsed = DateTime.UtcNow - ControllerDiscovery.LastTimePooledUtc;
                // Converting to minutes means the check needs more than 60 seconds since the last
                // poll: 90 s gives 1.5 and passes, 45 s gives 0.75 and does not. No discovery
                // starts while a poll is already running.
                var elapsedMinutes=  elapsed.TotalSeconds/60;
                if (elapsedMinutes > 1 && !ControllerDiscovery.IsPoolingControllers)
                {
                    // check if client is not connected for a period of time -> spux discovery 
                    SpuxDiscoveryAsync().ConfigureAwait(false);
                }

            }




        }

        /// <summary>
        /// Runs the discovery start on a separate task and registers a cancellation callback that
        /// stops discovery after timeout seconds (15 by default), handing DiscoveryCompletion to
        /// the stop call. The await ends when the start task finishes, and the timed stop happens
        /// independently of it.
        /// </summary>
        public async Task SpuxDiscoveryAsync(int timeout = 15)
        {
            var cts = new System.Threading.CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(timeout)); 
            var tcs = new TaskCompletionSource<bool>();
            cts.Token.Register(() => { ControllerDiscovery.Global.SpuxDiscoveryStop(DiscoveryCompletion); });
            var discoveryTask = Task.Factory.StartNew(() =>
            {
                ControllerDiscovery.Global.SpuxDiscoveryStart(_repo, DiscoveryCompletion);
            });
            await Task.WhenAny(discoveryTask, tcs.Task);
        }

        /// <summary>
        /// Matches the project's controller against the discovered controllers by serial number,
        /// ignoring case. When the discovered IP differs from the primary client's current host,
        /// the host is replaced with it. Any exception is logged through the traffic server
        /// client's logger rather than propagating.
        /// </summary>
        void DiscoveryCompletion()
        {
            try
            {
                // update controller IP if there was a change -> solois might changed IP if there is a power restart, need fixed IP to overcome IP lease issues
                if (ProjectData.Global.Project?.Controller != null)
                {
                    if (ProjectData.Global.Project?.Controller.LocalIp != null && _client.PrimaryControllerClient != null)
                    {
                        var ac = ProjectData.Global.Project?.Controller;

                        if (_client.PrimaryControllerClient == null)
                        {
                            return;
                        }
                        var currentIpAddress = _client.PrimaryControllerClient.Value.Host;
                        var foundController = (ControllerDiscovery.DiscoveredControllers
                            .FirstOrDefault(s =>
                                s.Value.SerialNumber.Equals(ac.SerialNumber, StringComparison.OrdinalIgnoreCase)));
                        if (foundController.Value != null &&
                            !foundController.Value.IpAddress.Equals(currentIpAddress,
                                StringComparison.OrdinalIgnoreCase))
                        {
                            _client.PrimaryControllerClient.Value.Host = foundController.Value.IpAddress;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                _client?.TrafficServerClient?.Value?.ControllerLogger?.LogError(e.Message);

            }
        }

        void OnConnectionAnnouncement(object sender, ConnectionAnnouncementEventArgs e)
        {
            // Only the NotConnected and ConnectedRemote states turn an announcement into a
            // client-state notification; every other state ignores it.
            switch (_client.ConnectionLastState)
            {
                case MultiplexingClientConnectionState.NotConnected:
                case MultiplexingClientConnectionState.ConnectedRemote:
                    OnClientStateChanged();
                    break;

            }
        }
    }
}
