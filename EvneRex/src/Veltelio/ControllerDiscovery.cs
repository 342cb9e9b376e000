/*
 * Collects home controllers from the announcements they broadcast. SpuxDiscoveryStart binds a UDP
 * socket on port 10023 inside a lock and leaves a background loop reading datagrams, and each
 * well-formed one records its serial number and IP address in the static dictionary.
 * SpuxDiscoveryStop disposes the socket, which makes the pending receive throw and ends the loop.
 * The running flag, start time and results are static, while the socket belongs to the instance,
 * and Global is the shared instance.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Veltelio.Model
{
    public class DiscoveredController
    {
        public string SerialNumber { get; set; }
        public string IpAddress { get; set; }
    }

    /// <summary>
    /// Finds home controllers on the LAN by listening for their announcements, UDP datagrams
    /// "SPUX &lt;serial number&gt; &lt;ip address&gt;" on port 10023. Nothing is sent.
    /// </summary>
    public class ControllerDiscovery
    {
        public const int SpuxPort = 10023;

        public static ControllerDiscovery Global { get; } = new ControllerDiscovery();
        /// <summary>
        /// Set when discovery starts, not when an announcement arrives.
        /// </summary>
        public static DateTime LastTimePooledUtc { get; private set; }
        public static bool IsPoolingControllers { get; private set; }
        /// <summary>
        /// Keyed by serial number, so a later announcement replaces an earlier one. It is not
        /// cleared when discovery stops.
        /// </summary>
        public static ConcurrentDictionary<string, DiscoveredController> DiscoveredControllers { get; } = new ConcurrentDictionary<string, DiscoveredController>();

        UdpClient _udp;

        public void SpuxDiscoveryStart(IConnectionStateRepository repo, Action completion)
        {
            // Checking and setting the flag under the lock keeps two concurrent starts from both
            // binding the port.
            lock (this)
            {
                if (IsPoolingControllers)
                    return;
                IsPoolingControllers = true;
                LastTimePooledUtc = DateTime.UtcNow;
                try
                {
                    // Binding fails with a SocketException if the port is already taken. The flag
                    // is then reset so that a later start can try again.
                    _udp = new UdpClient(new IPEndPoint(IPAddress.Any, SpuxPort));
                }
                catch (SocketException e)
                {
                    repo?.AddMessage("Spux discovery: " + e.Message, DebugOptions.Socket);
                    IsPoolingControllers = false;
                    return;
                }
            }
            _ = ListenAsync(_udp, repo);
        }

        async Task ListenAsync(UdpClient udp, IConnectionStateRepository repo)
        {
            try
            {
                while (true)
                {
                    var result = await udp.ReceiveAsync().ConfigureAwait(false);
                    var fields = Encoding.ASCII.GetString(result.Buffer).Trim().Split(' ');
                    if (fields.Length == 3 && fields[0] == "SPUX")
                    {
                        DiscoveredControllers[fields[1]] = new DiscoveredController { SerialNumber = fields[1], IpAddress = fields[2] };
                        repo?.AddMessage($"Spux discovery: {fields[1]} at {fields[2]}", DebugOptions.Socket);
                    }
                }
            }
            catch (Exception)
            {
                // The socket was closed by SpuxDiscoveryStop.
            }
        }

        public void SpuxDiscoveryStop(Action completion)
        {
            lock (this)
            {
                if (!IsPoolingControllers)
                    return;
                IsPoolingControllers = false;
                _udp?.Dispose();
                _udp = null;
            }
            // The completion runs outside the lock, and only when discovery was running.
            completion?.Invoke();
        }
    }
}
