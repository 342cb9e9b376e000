/*
 * Keeps one framed TCP connection to a controller host open and turns its byte stream into typed
 * messages, object updates and events. Start runs a background loop that connects, rotating
 * through the configured ports, optionally wraps the stream in TLS, and sends a handshake. After a
 * connect succeeds, OnStateChanged starts a periodic ping and a read loop that frames bytes with
 * ReadMessageAsync and hands each message to ParseMessageAsync. ParseMessageAsync updates the
 * objects in Objects from SSN and RSN lines and raises events for the other message kinds.
 * Outgoing text goes through WriteMessage: it is split into parts, queued, and sent one message at
 * a time under _streamSemaphore, which connects, reconnects and writes also take.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Veltelio.ControllerLogger;
using Veltelio.Util;
using Veltelio.Util.OperationContext;
namespace Veltelio
{
    /// <summary>
    /// Users call WriteMessage to send and subscribe to the events to receive. Connection state
    /// changes only through OnConnectionStateChanged, and the constructor begins connecting right
    /// away.
    /// </summary>
    public class ControllerClient : IDisposable
    {
        /// <summary>
        /// Carries every framed message that the read loop receives, before it is parsed, together
        /// with the hash of the client that received it.
        /// </summary>
        public class DebugMessageFromClientEventArgs : EventArgs
        {
            public DebugMessageFromClientEventArgs(ControllerMessage controllerMessage, string clientHash)
            {
                ControllerMessage = controllerMessage;
                ClientHash = clientHash;
                // The timestamp is taken in UTC when the event args are built. That happens just
                // before ParseMessageAsync runs, so it marks the moment the read loop handed the
                // message on.
                TimeStampUtc = DateTime.UtcNow;
            }

            public ControllerMessage ControllerMessage { get; protected set; }

            public string ClientHash { get; protected set; }

            public DateTime TimeStampUtc { get; }


        }

        /// <summary>
        /// Raised at most once per client, for the first received value that contains the text
        /// "magic".
        /// </summary>
        public class ProfileErrorEventArgs : EventArgs
        {
            public ProfileErrorEventArgs(ControllerMessage controllerMessage)
            {
                ControllerMessage = controllerMessage;
            }

            public ControllerMessage ControllerMessage { get; protected set; }
        }

        /// <summary>
        /// The event args classes below each wrap the ControllerMessage that caused the event.
        /// Subscribers parse the message text themselves.
        /// </summary>
        public class ConnectionAnnouncementEventArgs : EventArgs
        {
            public ConnectionAnnouncementEventArgs(ControllerMessage controllerMessage)
            {
                ControllerMessage = controllerMessage;
            }

            public ControllerMessage ControllerMessage { get; protected set; }
        }

        public class HueResponseEventArgs : EventArgs
        {
            public HueResponseEventArgs(ControllerMessage controllerMessage)
            {
                ControllerMessage = controllerMessage;
            }

            public ControllerMessage ControllerMessage { get; protected set; }
        }

        /// <summary>
        /// DiscoveredDeviceType records which message prefix produced the event: SONOS gives Sonos
        /// and HUE gives HueGateway.
        /// </summary>
        public class DeviceDiscoveryEventArgs : EventArgs
        {
            public DeviceDiscoveryEventArgs(ControllerMessage controllerMessage, DiscoveredDeviceType discoveredDeviceType)
            {
                ControllerMessage = controllerMessage;
                DiscoveredDeviceType = discoveredDeviceType;
            }

            public ControllerMessage ControllerMessage { get; protected set; }
            public DiscoveredDeviceType DiscoveredDeviceType { get; protected set; }
        }

        public class LoginResponseEventArgs : EventArgs
        {
            public LoginResponseEventArgs(ControllerMessage controllerMessage)
            {
                ControllerMessage = controllerMessage;
            }

            public ControllerMessage ControllerMessage { get; protected set; }
        }

        public class ErrorResponseEventArgs : EventArgs
        {
            public ErrorResponseEventArgs(ControllerMessage controllerMessage)
            {
                ControllerMessage = controllerMessage;
            }

            public ControllerMessage ControllerMessage { get; protected set; }
        }

        public class AppCommandsEventArgs : EventArgs
        {
            public AppCommandsEventArgs(ControllerMessage controllerMessage)
            {
                ControllerMessage = controllerMessage;
            }

            public ControllerMessage ControllerMessage { get; protected set; }
        }

        /// <summary>
        /// Used as both the first delay and the repeat period of the ping timer, so the first ping
        /// goes out 30 seconds after a connect.
        /// </summary>
        protected static readonly TimeSpan PingPeriod = TimeSpan.FromSeconds(30);
        public event ControllerClientConnectionStateChangedEventHandler ConnectionStateChanged;
        /// <summary>
        /// Reads the old state before it assigns the new one, so subscribers get the true from/to
        /// pair. Handlers run synchronously on the calling thread. When Start calls this, that
        /// thread still holds _streamSemaphore.
        /// </summary>
        private void OnConnectionStateChanged(ControllerClientConnectionState to, Exception e = null)
        {
            var from = ConnectionState;
            ConnectionState = to;
            ControllerLogger?.LogInfo($"OnConnectionStateChanged: {GetType().FullName} -- {from} -> {to}");
            ConnectionStateChanged?.Invoke(this, from, to, e);
        }

        /// <summary>
        /// Raised for each received message, whatever its type, before ParseMessageAsync filters or
        /// parses it.
        /// </summary>
        public event DebugMessageFromClientEventHandler DebugMessageFromClient;
        private void OnDebugMessageFromClient(ControllerMessage message, string clientHash)
        {
            DebugMessageFromClient?.Invoke(this, new DebugMessageFromClientEventArgs(message,clientHash));

        }

        public event ProfileErrorEventHandler ProfileError;

        private void OnProfileError(ControllerMessage message)
        {
			ProfileError?.Invoke(this, new ProfileErrorEventArgs(message));

		}

		public event ConnectionAnnouncementEventHandler ConnectionAnnouncement;
        private void OnConnectionAnnouncement(ControllerMessage message)
        {
            ConnectionAnnouncement?.Invoke(this, new ConnectionAnnouncementEventArgs(message));

        }

        public event HueResponseEventHandler HueResponseAnnouncement;
        private void OnHueResponseAnnouncement(ControllerMessage message)
        {
            HueResponseAnnouncement?.Invoke(this, new HueResponseEventArgs(message));

        }

        public event DeviceDiscoveryEventHandler DeviceDiscovery;
        private void OnDeviceDiscovery(ControllerMessage message, DiscoveredDeviceType discoveredDeviceType)
        {
            DeviceDiscovery?.Invoke(this, new DeviceDiscoveryEventArgs(message, discoveredDeviceType));
        }

        public event LoginResponseEventHandler LoginResponseAnnouncement;
        private void OnLoginResponseAnnouncement(ControllerMessage message)
        {
            LoginResponseAnnouncement?.Invoke(this, new LoginResponseEventArgs(message));
        }

        /// <summary>
        /// Reuses LoginResponseEventArgs. It is raised only through ServerDiscoveredProcessing.
        /// </summary>
        public event LoginResponseEventHandler ServerDiscovered;
        private void OnServerDiscovered(ControllerMessage message)
        {
            ServerDiscovered?.Invoke(this, new LoginResponseEventArgs(message));
        }

        public event ErrorResponseEventHandler ErrorResponseAnnouncement;
        private void OnErrorResponseAnnouncement(ControllerMessage message)
        {
            ErrorResponseAnnouncement?.Invoke(this, new ErrorResponseEventArgs(message));
        }

        public event AppCommandsEventHandler AppCommandsAnnouncement;
        private void OnAppCommandsAnnouncement(ControllerMessage message)
        {
            AppCommandsAnnouncement?.Invoke(this, new AppCommandsEventArgs(message));
        }

        /// <summary>
        /// Turns each token into a double, an int or the original string, in that order of
        /// attempts, and keeps the same count and order as the input. A token the double parser
        /// accepts stays a double even if it would also parse as an int. For example, {"21.5",
        /// "abc", ""} gives {21.5, "abc", ""}.
        /// </summary>
        private static object[] TryParseIt(string[] inputs)
        {
            var items = new List<object>();
            for (var i = 0; i < inputs.Count(); i++)
            {
                double d;
                int x;
                if (Extensions.TryParseInvariantDouble(inputs[i], out d))
                {
                    items.Add(d);
                }
                else if (Extensions.TryParseInvariantInt(inputs[i], out x))
                {
                    items.Add(x);
                }
                else
                {
                    items.Add(inputs[i]);
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Handles only ReceivedValue messages. It picks one branch: a connect announcement, the
        /// one-time profile error, or dispatch on the text before the first space (the op). SSN
        /// lines fill objects and mark them Received. RSN lines refresh only objects that are
        /// already Received. Other ops raise events or start profile reloads.
        /// </summary>
        protected virtual async Task ParseMessageAsync(ControllerMessage message)
        {
            ControllerLogger?.LogDebug("C >>>>> " + message.Value);
            // Forces the rest of the method to run after an asynchronous continuation. The read
            // loop awaits this method, so messages are still parsed one at a time and in arrival
            // order.
            await Task.Yield();
            if (message.Type == ControllerMessage.RecordType.ReceivedValue)
            {
                var value = message.Value;

                // Runs only while the client is not yet Connected, so a "<connect " line that
                // arrives after the Connected state does not trigger a re-request.
                if (Objects != null && ConnectionState != ControllerClientConnectionState.Connected &&
                    value.StartsWith("<connect ", StringComparison.OrdinalIgnoreCase))
                {
                    // Sends one "d_obj <id>" request for each id key in the repository. The keys
                    // are formatted with the invariant culture.
                    WriteMessages(Objects.Data.Select(o => $"d_obj {Extensions.ToInvariantString(o.Key)}").ToList());
                    for (var i = 0; i < Objects.Data.Count; i++)
                    {
                        var kvp = Objects.Data.ElementAt(i);
                        foreach (var o in kvp.Value)
                        {
                            // Adds the Requested flag to each object and keeps all its other
                            // fields and flags. The SSN replies that follow later add Received.
                            o.Set(o.Name, o.Type, o.Enabled, o.State, o.DataState | ControllerObjectDataState.Requested);
                        }
                    }
                }
                else if (!ProfileErrorReported && message.Value.IndexOf("magic", StringComparison.OrdinalIgnoreCase) !=
                         -1)
                {
                    // ProfileErrorReported is set after the event is raised and is never cleared
                    // in this class. Later messages that contain "magic" fall through to op
                    // dispatch instead.
                    OnProfileError(message);
                    ProfileErrorReported = true;
                }

                else
                {
                    // A value with no space has no op. Such a value is only checked for
                    // "restored_finished" below.
                    var index = value.IndexOf(' ');
                    if (index != -1)
                    {
                        var op = value.Substring(0, index);
                        int index2;
                        int id;
                        Guid guid;


                        switch (op)
                        {
                            // RSN line layout: "RSN <id> <name> <type> <enabled> <state>
                            // <payload...>", with fields split on single spaces. The variable
                            // index ends each field at odd steps and index2 at even steps. RSN
                            // updates an object only after an SSN has marked it Received, and each
                            // update clears ReceivedAppTimestamp.
                            case "RSN":
                                if (Objects != null)
                                {
                                    var index3 = value.IndexOf(' ', index + 1);
                                    index2 = index3;
                                    // On entry, index is the space after "RSN" and index2 is the
                                    // space after the id. A line with nothing after the id, or
                                    // with an id that is not an int, updates nothing.
                                    if (index3 != -1 && Extensions.TryParseInvariantInt(value.Substring(index + 1, index2 - (index + 1)), out id))
                                    {
                                        HashSet<ControllerObject> data;
                                        Objects.Data.TryGetValue(id, out data);

                                        if (data != null)
                                        {
                                            // Only objects that already carry the Received flag
                                            // are refreshed. Objects that were requested but never
                                            // answered by an SSN are skipped.
                                            var items = data.Where(o => (o.DataState & ControllerObjectDataState.Received) == ControllerObjectDataState.Received);
                                            for (var i = 0; i < items.Count(); i++)
                                            {
                                                var origObj = items.ElementAt(i);
                                                var origName = origObj.Name;
                                                var origType = origObj.Type;
                                                var origEnabled = origObj.Enabled;
                                                var origState = origObj.State;

                                                int x;
                                                // The field walk below moves index and index2
                                                // forward, so it saves them here and restores them
                                                // at the end. Each object in the set then parses the
                                                // same line from the id onward.
                                                var origIndex = index;
                                                var origIndex2 = index2;

                                                // The name is the text between the space after the
                                                // id and the next space, so a name cannot contain
                                                // spaces. If nothing follows the name, the object
                                                // keeps its current name and the other fields.
                                                if ((index = value.IndexOf(' ', index2 + 1)) != -1)
                                                {
                                                    origName = value.Substring(index2 + 1, index - (index2 + 1));
                                                    if ((index2 = value.IndexOf(' ', index + 1)) != -1)
                                                    {
                                                        if (Extensions.TryParseInvariantInt(value.Substring(index + 1, index2 - (index + 1)),
                                                            out x))
                                                        {
                                                            // RSN writes the parsed type straight onto the
                                                            // object before Set. The later Memory check reads
                                                            // origObj.Type, so that check uses the type sent on
                                                            // this line.
                                                            origType = (ControllerObjectType)x;
                                                            origObj.Type = origType;

                                                        }
                                                        if ((index = value.IndexOf(' ', index2 + 1)) != -1)
                                                        {
                                                            if (Extensions.TryParseInvariantInt(value.Substring(index2 + 1, index - (index2 + 1)),
                                                                out x))
                                                            {
                                                                // Any int other than 0 counts as enabled. A token
                                                                // that is not an int keeps the object's current
                                                                // Enabled value.
                                                                origEnabled = x != 0;
                                                            }

                                                            var index4 = value.IndexOf(' ', index + 1);
                                                            index2 = index4;
                                                            if (index4 != -1)
                                                            {
                                                                if (Extensions.TryParseInvariantInt(value.Substring(index + 1, index2 - (index + 1)),
                                                                    out x))
                                                                {
                                                                    // When the state parses, the value payload after it
                                                                    // is read by type. When the state does not parse, or
                                                                    // the line ends at the state, Set gets no value.
                                                                    origState = x;

                                                                    // Memory objects take only the first payload token,
                                                                    // read by the character scanner below rather than by
                                                                    // splitting on spaces.
                                                                    if (origObj.Type == ControllerObjectType.Memory)
                                                                    {
                                                                        index2++;

                                                                        // The scanner starts at the character after the
                                                                        // space that ends the state. It skips whitespace and
                                                                        // branches on the first character of the token.
                                                                        for (; index2 < value.Length; index2++)
                                                                        {
                                                                            var ch = value[index2];
                                                                            if (char.IsWhiteSpace(ch))
                                                                            {
                                                                                continue;
                                                                            }

                                                                            switch (ch)
                                                                            {
                                                                                case '-':
                                                                                case '0':
                                                                                case '1':
                                                                                case '2':
                                                                                case '3':
                                                                                case '4':
                                                                                case '5':
                                                                                case '6':
                                                                                case '7':
                                                                                case '8':
                                                                                case '9':
                                                                                    {
                                                                                        // A token that starts with '-' or a digit runs to
                                                                                        // the next whitespace or to the end of the line. Any
                                                                                        // '.' in it marks the token as a double. For
                                                                                        // example, "-3.5" becomes the double -3.5 and "42"
                                                                                        // becomes the int 42.
                                                                                        var isDouble = false;


                                                                                        index = index2++;

                                                                                        for (; index2 < value.Length; index2++)
                                                                                        {
                                                                                            if (char.IsWhiteSpace(value[index2]))
                                                                                            {
                                                                                                break;
                                                                                            }

                                                                                            if (value[index2] == '.')
                                                                                            {
                                                                                                isDouble = true;
                                                                                            }
                                                                                        }

                                                                                        // index holds the token's first character and index2
                                                                                        // the whitespace or end of line that stops it, so
                                                                                        // the length is index2 - index.
                                                                                        String s = value.Substring(index,
                                                                                            index2 - index);

                                                                                        if (isDouble)
                                                                                        {
                                                                                            double d;
                                                                                            if (Extensions.TryParseInvariantDouble(s, out d))
                                                                                            {
                                                                                                origObj.Set(origName,
                                                                                                    origType,
                                                                                                    origEnabled,
                                                                                                    origState,
                                                                                                    origObj.DataState &
                                                                                                        ~ControllerObjectDataState
                                                                                                            .ReceivedAppTimestamp,
                                                                                                    d);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                origObj.Set(origName,
                                                                                                    origType,
                                                                                                    origEnabled,
                                                                                                    origState,
                                                                                                    origObj.DataState &
                                                                                                        ~ControllerObjectDataState
                                                                                                            .ReceivedAppTimestamp);
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {

                                                                                            // Reuses index as the out variable for the parsed
                                                                                            // int. That is harmless only because index is
                                                                                            // restored from origIndex after this object. A token
                                                                                            // such as "12x" fails to parse, and Set then runs
                                                                                            // without a value.
                                                                                            if (Extensions.TryParseInvariantInt(s, out index))
                                                                                            {
                                                                                                origObj.Set(origName,
                                                                                                    origType,
                                                                                                    origEnabled,
                                                                                                    origState,
                                                                                                    origObj.DataState &
                                                                                                        ~ControllerObjectDataState
                                                                                                            .ReceivedAppTimestamp,
                                                                                                    index);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                origObj.Set(origName,
                                                                                                    origType,
                                                                                                    origEnabled,
                                                                                                    origState,
                                                                                                    origObj.DataState &
                                                                                                        ~ControllerObjectDataState
                                                                                                            .ReceivedAppTimestamp);
                                                                                            }

                                                                                        }
                                                                                    }
                                                                                    break;
                                                                                // A quoted value reads up to a closing quote. Quotes
                                                                                // inside it are kept as literal characters.
                                                                                case '\"':
                                                                                    {


                                                                                        var sb = new List<char>();
                                                                                        index2++;
                                                                                        for (; index2 < value.Length; index2++)
                                                                                        {
                                                                                            var c = value[index2];
                                                                                            if (c == '\"')
                                                                                            {
                                                                                                // A quote counts as closing only when the line ends
                                                                                                // after it or a space follows it. So "a"b" gives the
                                                                                                // text a"b. With no closing quote, the rest of the
                                                                                                // line is taken.
                                                                                                if (index2 + 1 >= value.Length || value[index2 + 1] == ' ')
                                                                                                {
                                                                                                    break;
                                                                                                }
                                                                                                sb.Add('\"');
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                sb.Add(c);
                                                                                            }
                                                                                        }

                                                                                        origObj.Set(origName,
                                                                                            origType,
                                                                                            origEnabled,
                                                                                            origState,
                                                                                            origObj.DataState &
                                                                                                ~ControllerObjectDataState.ReceivedAppTimestamp,
                                                                                            new String(sb.ToArray()));
                                                                                    }
                                                                                    break;
                                                                                // Any other first character skips the token and
                                                                                // updates the object without a value.
                                                                                default:
                                                                                    {
                                                                                        index2++;
                                                                                        for (; index2 < value.Length; index2++)
                                                                                        {
                                                                                            if (char.IsWhiteSpace(value[index2]))
                                                                                            {
                                                                                                break;
                                                                                            }
                                                                                        }

                                                                                        origObj.Set(origName,
                                                                                            origType,
                                                                                            origEnabled,
                                                                                            origState,
                                                                                            origObj.DataState &
                                                                                                ~ControllerObjectDataState.ReceivedAppTimestamp);
                                                                                    }
                                                                                    break;
                                                                            }
                                                                            // This break leaves the scan after the first
                                                                            // non-whitespace token, so later tokens on a Memory
                                                                            // line are ignored.
                                                                            break;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // These types get every token after the first six
                                                                        // space-separated fields, converted by TryParseIt
                                                                        // into an object array. Repeated spaces in the line
                                                                        // produce empty tokens, which TryParseIt keeps as
                                                                        // empty strings.
                                                                        if (origObj.Type == ControllerObjectType.ExternalThermostat ||
                                                                            origObj.Type == ControllerObjectType.Thermostat ||
                                                                            origObj.Type == ControllerObjectType.TemperatureSensor ||
                                                                            origObj.Type == ControllerObjectType.IO)
                                                                        {
                                                                            // Skip(6) drops the op, id, name, type, enabled and
                                                                            // state tokens. For example, "RSN 12 Lamp 3 1 0 21.5
                                                                            // on" leaves {"21.5", "on"}, which becomes {21.5,
                                                                            // "on"}.
                                                                            var splits = value.Split(' ').Skip(6).ToArray();
                                                                            var result = TryParseIt(splits);

                                                                            origObj.Set(origName,
                                                                                origType,
                                                                                origEnabled,
                                                                                origState,
                                                                                origObj.DataState &
                                                                                    ~ControllerObjectDataState
                                                                                        .ReceivedAppTimestamp,
                                                                                result);
                                                                        }
                                                                        else if (origObj.Type == ControllerObjectType.Delay)
                                                                        {
                                                                            var splits = value.Split(' ').Skip(6).ToArray();
                                                                            var result = TryParseIt(splits);

                                                                            origObj.Set(origName,
                                                                                origType,
                                                                                origEnabled,
                                                                                origState,
                                                                                origObj.DataState &
                                                                                    ~ControllerObjectDataState
                                                                                        .ReceivedAppTimestamp,
                                                                                result);
                                                                        }
                                                                        else if (origObj.Type == ControllerObjectType.MemoryString)
                                                                        {
                                                                            // MemoryString joins the converted tokens back with
                                                                            // single spaces, so the object gets one string
                                                                            // instead of an array.
                                                                            var splits = value.Split(' ').Skip(6).ToArray();
                                                                            var result = TryParseIt(splits);

                                                                            origObj.Set(origName,
                                                                                origType,
                                                                                origEnabled,
                                                                                origState,
                                                                                origObj.DataState &
                                                                                    ~ControllerObjectDataState
                                                                                        .ReceivedAppTimestamp,
                                                                                String.Join(" ", result));
                                                                        }
                                                                        else if (origType == ControllerObjectType.Text)
                                                                        {
                                                                            var splits = value.Split(' ').Skip(6).ToArray();
                                                                            var result = TryParseIt(splits);

                                                                            origObj.Set(origName,
                                                                                origType,
                                                                                origEnabled,
                                                                                origState,
                                                                                origObj.DataState &
                                                                                    ~ControllerObjectDataState
                                                                                        .ReceivedAppTimestamp,
                                                                                result);
                                                                        }
                                                                        else if (origType == ControllerObjectType.Timer &&
                                                                                 (index2 + 2) < value.Length && value[index2 + 1] == '7' &&
                                                                                 value[index2 + 2] == ' ')
                                                                        {
                                                                            // A Timer payload that starts with "7 " is stored as
                                                                            // 7 followed by each following non-blank token read
                                                                            // as hex. Tokens that are not hex become null. For
                                                                            // example, "7 1A ff zz" gives {7, 26, 255, null}.
                                                                            var psplits = value.Substring(index2 + 3)
                                                                                .Split(' ')
                                                                                .Where(s => !string.IsNullOrWhiteSpace(s))
                                                                                .Select(s =>
                                                                                {
                                                                                    int r;
                                                                                    // NumberStyles.AllowHexSpecifier reads the token as
                                                                                    // hex digits without a 0x prefix, so "10" is 16
                                                                                    // here, not 10.
                                                                                    if (int.TryParse(s, NumberStyles.AllowHexSpecifier,
                                                                                        CultureInfo.InvariantCulture, out r))
                                                                                    {
                                                                                        return (object)r;
                                                                                    }

                                                                                    return null;
                                                                                });

                                                                            origObj.Set(origName,
                                                                                origType,
                                                                                origEnabled,
                                                                                origState,
                                                                                origObj.DataState &
                                                                                    ~ControllerObjectDataState
                                                                                        .ReceivedAppTimestamp,
                                                                                new[] { (object)7 }.Concat(psplits)
                                                                                    .ToArray());
                                                                        }
                                                                        else if (origType == ControllerObjectType.Timer &&
                                                                                 (index2 + 2) < value.Length && value[index2 + 1] == '6' &&
                                                                                 value[index2 + 2] == ' ')
                                                                        {
                                                                            // A Timer payload that starts with "6 " may contain
                                                                            // quoted text. Spaces inside quotes are changed to
                                                                            // '~' so that a quoted phrase stays one token when
                                                                            // the line is split on spaces.
                                                                            var splits = value.Split('\"');
                                                                            for (var counter = 0; counter < splits.Count(); counter++)
                                                                            {
                                                                                if (counter % 2 == 1)
                                                                                {
                                                                                    // After a split on '"', the segments with odd
                                                                                    // indexes are the ones inside quotes. The segments
                                                                                    // with even indexes are outside quotes.
                                                                                    splits[counter] = splits[counter].Replace(' ', '~');
                                                                                }
                                                                            }

                                                                            var pdatastring = string.Join("\"", splits);

                                                                            var psplits = new List<string>();

                                                                            // The space-to-'~' change keeps the string length,
                                                                            // so index2 + 3 from the original line still points
                                                                            // just past "6 " in the rewritten string.
                                                                            var p = pdatastring.Substring(index2 + 3).Split(' ');
                                                                            // The result always has exactly 10 strings, each
                                                                            // made of up to 9 consecutive tokens joined by
                                                                            // spaces. If fewer than 90 tokens are present, the
                                                                            // last groups are empty strings. Quoted phrases keep
                                                                            // their '~' characters.
                                                                            for (var ind = 0; ind < 10; ind++)
                                                                            {
                                                                                psplits.Add(string.Join(" ", p.Skip(ind * 9).Take(9).ToArray()));
                                                                            }

                                                                            origObj.Set(origName,
                                                                                origType,
                                                                                origEnabled,
                                                                                origState,
                                                                                origObj.DataState &
                                                                                    ~ControllerObjectDataState
                                                                                        .ReceivedAppTimestamp, psplits.ToArray());
                                                                        }
                                                                        else
                                                                        {
                                                                            // Types with no payload rule here, and Timer lines
                                                                            // that start with neither "7 " nor "6 ", update the
                                                                            // header fields only.
                                                                            origObj.Set(origName,
                                                                                origType,
                                                                                origEnabled,
                                                                                origState,
                                                                                origObj.DataState &
                                                                                    ~ControllerObjectDataState.ReceivedAppTimestamp);
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Reached when the state token is not an int or the
                                                                    // line ends at it. The fallbacks below handle lines
                                                                    // that end earlier still. Each of them keeps the
                                                                    // object's values and clears only
                                                                    // ReceivedAppTimestamp.
                                                                    origObj.Set(origName,
                                                                        origType,
                                                                        origEnabled,
                                                                        origState,
                                                                        origObj.DataState & ~ControllerObjectDataState.ReceivedAppTimestamp);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                origObj.Set(origName,
                                                                    origType,
                                                                    origEnabled,
                                                                    origState,
                                                                    origObj.DataState & ~ControllerObjectDataState.ReceivedAppTimestamp);
                                                            }

                                                        }
                                                        else
                                                        {
                                                            origObj.Set(origName,
                                                                origType,
                                                                origEnabled,
                                                                origState,
                                                                origObj.DataState & ~ControllerObjectDataState.ReceivedAppTimestamp);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        origObj.Set(origName,
                                                            origType,
                                                            origEnabled,
                                                            origState,
                                                            origObj.DataState & ~ControllerObjectDataState.ReceivedAppTimestamp);
                                                    }
                                                }
                                                else
                                                {
                                                    origObj.Set(origName,
                                                        origType,
                                                        origEnabled,
                                                        origState,
                                                        origObj.DataState & ~ControllerObjectDataState.ReceivedAppTimestamp);
                                                }

                                                // Restores the cursor to the end of the id, so the
                                                // next object in the set parses the same fields
                                                // again.
                                                index = origIndex;
                                                index2 = origIndex2;
                                            }



                                        }
                                    }
                                }

                                break;

                            // SSN uses the same field layout as RSN, but it updates every object
                            // stored under the id, whatever its flags. Every path adds the
                            // Received flag, so each such object becomes eligible for later RSN
                            // refreshes. Unlike RSN, the parsed type reaches the object only
                            // through Set.
                            case "SSN":
                                if (Objects != null)
                                {
                                    var index3 = value.IndexOf(' ', index + 1);
                                    index2 = index3;
                                    if (index3 != -1 && Extensions.TryParseInvariantInt(value.Substring(index + 1, index2 - (index + 1)), out id))
                                    {
                                        HashSet<ControllerObject> data;
                                        Objects.Data.TryGetValue(id, out data);

                                        if (data != null)
                                        {
                                            // Every object in the set gets the same parsed fields.
                                            // The cursor is restored for each of them at the end
                                            // of the loop.
                                            for (var i = 0; i < data.Count; i++)
                                            {
                                                var origObj = data.ElementAt(i);
                                                var origName = origObj.Name;
                                                var origType = origObj.Type;
                                                var origEnabled = origObj.Enabled;
                                                var origState = origObj.State;

                                                int x;
                                                var origIndex = index;
                                                var origIndex2 = index2;

                                                if ((index = value.IndexOf(' ', index2 + 1)) != -1)
                                                {
                                                    origName = value.Substring(index2 + 1, index - (index2 + 1));
                                                    if ((index2 = value.IndexOf(' ', index + 1)) != -1)
                                                    {
                                                        if (Extensions.TryParseInvariantInt(value.Substring(index + 1, index2 - (index + 1)),
                                                            out x))
                                                        {
                                                            origType = (ControllerObjectType)x;
                                                        }
                                                        if ((index = value.IndexOf(' ', index2 + 1)) != -1)
                                                        {
                                                            if (Extensions.TryParseInvariantInt(value.Substring(index2 + 1, index - (index2 + 1)),
                                                                out x))
                                                            {
                                                                origEnabled = x != 0;
                                                            }

                                                            var index4 = value.IndexOf(' ', index + 1);
                                                            index2 = index4;
                                                            if (index4 != -1)
                                                            {
                                                                if (Extensions.TryParseInvariantInt(value.Substring(index + 1, index2 - (index + 1)),
                                                                    out x))
                                                                {
                                                                    origState = x;

                                                                    // Collects the value payload in order. Set receives
                                                                    // it even when it stays empty, for example when the
                                                                    // state is the last field followed by a space.
                                                                    var psplits = new List<object>();

                                                                    // Same rule as in RSN: a "7 " Timer payload becomes
                                                                    // 7 followed by the hex tokens, with null for tokens
                                                                    // that do not parse as hex.
                                                                    if (origType == ControllerObjectType.Timer && (index2 + 2) < value.Length &&
                                                                        value[index2 + 1] == '7' && value[index2 + 2] == ' ')
                                                                    {
                                                                        psplits.Add(7);
                                                                        psplits.AddRange(value.Substring(index2 + 3)
                                                                            .Split(' ')
                                                                            .Where(s => !string.IsNullOrWhiteSpace(s))
                                                                            .Select(s =>
                                                                            {
                                                                                int r;
                                                                                if (int.TryParse(s, NumberStyles.AllowHexSpecifier,
                                                                                    CultureInfo.InvariantCulture, out r))
                                                                                {
                                                                                    return (object)r;
                                                                                }

                                                                                return null;
                                                                            }));


                                                                    }
                                                                    else if (origType == ControllerObjectType.Timer && (index2 + 2) < value.Length &&
                                                                             value[index2 + 1] == '6' && value[index2 + 2] == ' ')
                                                                    {
                                                                        // Same ten groups of nine tokens as in RSN, with
                                                                        // spaces inside quotes changed to '~' first so that
                                                                        // the string positions stay valid.
                                                                        var splits = value.Split('\"');
                                                                        for (var counter = 0; counter < splits.Count(); counter++)
                                                                        {
                                                                            if (counter % 2 == 1)
                                                                            {
                                                                                splits[counter] = splits[counter].Replace(' ', '~');
                                                                            }
                                                                        }

                                                                        var pdatastring = string.Join("\"", splits);


                                                                        var p = pdatastring.Substring(index2 + 3).Split(' ');
                                                                        for (var ind = 0; ind < 10; ind++)
                                                                        {
                                                                            psplits.Add(string.Join(" ", p.Skip(ind * 9).Take(9).ToArray()));
                                                                        }

                                                                    }
                                                                    else if (origType == ControllerObjectType.Text)
                                                                    {
                                                                        // Text objects take every token after the first six
                                                                        // fields, converted by TryParseIt.
                                                                        var splits = value.Split(' ').Skip(6).ToArray();
                                                                        var result = TryParseIt(splits);

                                                                        psplits.AddRange(result);


                                                                    }
                                                                    else
                                                                    {
                                                                        // All other types scan every payload token, not just
                                                                        // the first one. For example, "SSN 12 Lamp 3 1 0
                                                                        // 21.5" walks index/index2 through 3, 6, 11, 13, 15
                                                                        // and 17, reads the state "0", and then scans from
                                                                        // position 18 to give {21.5}.
                                                                        index2++;

                                                                        for (; index2 < value.Length; index2++)
                                                                        {
                                                                            var ch = value[index2];
                                                                            if (char.IsWhiteSpace(ch))
                                                                            {
                                                                                continue;
                                                                            }

                                                                            switch (ch)
                                                                            {
                                                                                case '-':
                                                                                case '0':
                                                                                case '1':
                                                                                case '2':
                                                                                case '3':
                                                                                case '4':
                                                                                case '5':
                                                                                case '6':
                                                                                case '7':
                                                                                case '8':
                                                                                case '9':
                                                                                    {
                                                                                        var isDouble = false;


                                                                                        index = index2++;

                                                                                        for (; index2 < value.Length; index2++)
                                                                                        {
                                                                                            if (char.IsWhiteSpace(value[index2]))
                                                                                            {
                                                                                                break;
                                                                                            }

                                                                                            if (value[index2] == '.')
                                                                                            {
                                                                                                isDouble = true;
                                                                                            }
                                                                                        }

                                                                                        String s = value.Substring(index,
                                                                                            index2 - index);

                                                                                        if (isDouble)
                                                                                        {
                                                                                            double d;
                                                                                            if (Extensions.TryParseInvariantDouble(s, out d))
                                                                                            {
                                                                                                psplits.Add(d);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // A token that starts like a number but fails to
                                                                                                // parse still takes a null slot, so the positions of
                                                                                                // later values do not shift.
                                                                                                psplits.Add(null);
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {

                                                                                            if (Extensions.TryParseInvariantInt(s, out index))
                                                                                            {
                                                                                                psplits.Add(index);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                psplits.Add(null);
                                                                                            }

                                                                                        }

                                                                                    }
                                                                                    break;
                                                                                case '\"':
                                                                                    {


                                                                                        var sb = new List<char>();
                                                                                        index2++;
                                                                                        for (; index2 < value.Length; index2++)
                                                                                        {
                                                                                            var c = value[index2];
                                                                                            if (c == '\"')
                                                                                            {
                                                                                                if (index2 + 1 >= value.Length || value[index2 + 1] == ' ')
                                                                                                {
                                                                                                    break;
                                                                                                }
                                                                                                sb.Add('\"');
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                sb.Add(c);
                                                                                            }
                                                                                        }

                                                                                        psplits.Add(new String(sb.ToArray()));
                                                                                    }
                                                                                    break;

                                                                                default:
                                                                                    {
                                                                                        index2++;
                                                                                        for (; index2 < value.Length; index2++)
                                                                                        {
                                                                                            if (char.IsWhiteSpace(value[index2]))
                                                                                            {
                                                                                                break;
                                                                                            }
                                                                                        }

                                                                                        // Tokens that are neither numeric nor quoted keep
                                                                                        // their slot as null. A bare word such as "on"
                                                                                        // therefore gives null here, while TryParseIt would
                                                                                        // keep it as a string.
                                                                                        psplits.Add(null);
                                                                                    }
                                                                                    break;
                                                                            }
                                                                        }


                                                                    }

                                                                    // The value array and the Received flag go to the
                                                                    // object in a single Set call.
                                                                    origObj.Set(origName,
                                                                       origType,
                                                                       origEnabled,
                                                                       origState,
                                                                       origObj.DataState |
                                                                       ControllerObjectDataState.Received,
                                                                       psplits.ToArray());
                                                                }
                                                                else
                                                                {
                                                                    // When the state does not parse or ends the line,
                                                                    // the object still gains Received, with its header
                                                                    // fields updated and no values.
                                                                    origObj.Set(origName,
                                                                        origType,
                                                                        origEnabled,
                                                                        origState,
                                                                        origObj.DataState | ControllerObjectDataState.Received);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                origObj.Set(origName,
                                                                    origType,
                                                                    origEnabled,
                                                                    origState,
                                                                    origObj.DataState | ControllerObjectDataState.Received);
                                                            }

                                                        }
                                                        else
                                                        {
                                                            origObj.Set(origName,
                                                                origType,
                                                                origEnabled,
                                                                origState,
                                                                origObj.DataState | ControllerObjectDataState.Received);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        origObj.Set(origName,
                                                            origType,
                                                            origEnabled,
                                                            origState,
                                                            origObj.DataState | ControllerObjectDataState.Received);
                                                    }
                                                }
                                                else
                                                {
                                                    origObj.Set(origName,
                                                        origType,
                                                        origEnabled,
                                                        origState,
                                                        origObj.DataState | ControllerObjectDataState.Received);
                                                }

                                                index = origIndex;
                                                index2 = origIndex2;
                                            }



                                        }
                                    }
                                }

                                break;

                            // The case guard matches only a reply that carries the GUID of the
                            // most recent ping. A reply to an older ping fails the guard, lands in
                            // default and is ignored.
                            case "PONG" when Guid.TryParse(message.Value.Substring("PONG ".Length), out guid) && guid == PingGuid:
                                PongGuidTime = DateTime.UtcNow;
                                // Latency is the time from the timer tick that sent the ping to
                                // the moment of this reply. For example, a ping sent at time t and
                                // answered 120 ms later reports 120 ms.
                                var latency = PongGuidTime - PingGuidTime;
                                PingReply?.Invoke(latency);
                                FailedToSendMessage?.Invoke(this, message.ToString(), null);
                                break;

                            // The cases below raise events with the whole message. They do not
                            // parse the message further.
                            case "ahc":
                                {
                                    OnConnectionAnnouncement(message);
                                    break;
                                }
                            case "SONOS":
                                {
                                    OnDeviceDiscovery(message, DiscoveredDeviceType.Sonos);
                                    break;
                                }
                            case "HUE":
                                {
                                    OnDeviceDiscovery(message, DiscoveredDeviceType.HueGateway);
                                    break;
                                }
                            // Hue responses arrive in numbered blocks, and
                            // HueResponsePreProcessing puts them back together before raising a
                            // single event.
                            case "HueResponseBlock":
                                {
                                    HueResponsePreProcessing(message);
                                    break;
                                }
                            // Both login-to and login raise the same login response event.
                            case "login-to":
                            case "login":
                                {
                                    LoginResponseProcessing(message);
                                    break;
                                }
                            case "err:":
                                {
                                    ErrorResponseProcessing(message);
                                    break;
                                }

                            case "new_profile":
                                // Runs the profile reload in the background with the argument 5,
                                // so parsing goes on without waiting for it.
                                AsyncHelper.RunBackgroundTask(async () => { await ProjectData.Global.NewProfileAsync(message, 5); }, true);
                                break;
                            case "APP":
                                {
                                    OnAppCommandsProcessing(message);
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                    else if (value.IndexOf("restored_finished", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        // Only messages without any space reach here. If the text contains
                        // "restored_finished" anywhere, ignoring case, a background profile reload
                        // starts with the argument 0.
                        AsyncHelper.RunBackgroundTask(() => ProjectData.Global.NewProfileAsync(message, 0).ConfigureAwait(false), true);
                    }
                }
            }
        }

        /// <summary>
        /// The only caller of OnServerDiscovered, so ServerDiscovered fires only when this is
        /// called.
        /// </summary>
        private void ServerDiscoveredProcessing(ControllerMessage message)
        {
            OnServerDiscovered(message);
        }
        private void LoginResponseProcessing(ControllerMessage message)
        {
            OnLoginResponseAnnouncement(message);
        }

        private void ErrorResponseProcessing(ControllerMessage message)
        {
            OnErrorResponseAnnouncement(message);
        }

        private void OnAppCommandsProcessing(ControllerMessage message)
        {
            OnAppCommandsAnnouncement(message);
        }

        /// <summary>
        /// Puts a multi-block Hue response back together in HueResponse. A "HueResponseBlock 0000 "
        /// block clears the buffer and starts it. Other numbered blocks append their text, and a
        /// "HueResponseBlock 9999" block finishes the response and raises the event. The three
        /// checks run in that order and look for the prefix anywhere in the text, ignoring case.
        /// </summary>
        private void HueResponsePreProcessing(ControllerMessage message)
        {
            const string delimitor = "HueResponseBlock 0000 ";
            const string delimitor2 = "HueResponseBlock 9999";
            // The 22-character prefix "HueResponseBlock 0000 " is cut from each block. This relies
            // on every block number having four digits, so later blocks line up at the same
            // offset.
            var indexOfStart = delimitor.Length;

            if (message.Value.IndexOf(delimitor, StringComparison.OrdinalIgnoreCase) != -1)
            {
                // The buffer is created the first time it is needed and reused after that. Clear
                // drops any partial response that was never finished.
                HueResponse ??= new StringBuilder();
                HueResponse.Clear();
                HueResponse.Append(message.Value.Substring(indexOfStart));
            }
            else if (message.Value.IndexOf(delimitor2, StringComparison.OrdinalIgnoreCase) != -1)
            {
                // Replaces six fixed two-character sequences in the whole assembled text with
                // single characters before it is published. Any text in the 9999 block itself is
                // not appended.
                HueResponse.Replace("Ã¸", "ø");
                HueResponse.Replace("Ã˜", "Ø");
                HueResponse.Replace("Ã…", "Å");
                HueResponse.Replace("Ã¥", "å");
                HueResponse.Replace("Ã†", "Æ");
                HueResponse.Replace("Ã¦", "æ");
                // Publishes the assembled text as a new ReceivedValue message prefixed with
                // "HueResponse ", with an empty header.
                OnHueResponseAnnouncement(new ControllerMessage(ControllerMessage.RecordType.ReceivedValue, "HueResponse " + HueResponse, string.Empty));
            }
            else if (message.Value.IndexOf("HueResponseBlock ", StringComparison.OrdinalIgnoreCase) != -1)
            {
                // A middle block that arrives before any start block is dropped, because the
                // buffer is still null.
                HueResponse?.Append(message.Value.Substring(indexOfStart));
            }

        }

        protected event PingReplyHandler PingReply;

        /// <summary>
        /// The host is asked to echo back "PONG &lt;guid&gt;". ParseMessageAsync then matches that
        /// reply against PingGuid.
        /// </summary>
        protected virtual string GetPingMessage()
        {
            return "echo PONG " + PingGuid;
        }

        /// <summary>
        /// Change(-1, -1) disables the timer without disposing it, so StartPinging can enable it
        /// again.
        /// </summary>
        protected virtual void StopPinging()
        {
            _pingTimer?.Change(-1, -1);
        }

        /// <summary>
        /// Creates the timer once and re-arms it on each connect. Each tick makes a new GUID and
        /// records the send time before it queues the ping through WriteMessage.
        /// </summary>
        protected virtual void StartPinging()
        {
            if (_pingTimer == null)
            {
                _pingTimer = new Timer(state =>
                {
                    PingGuid = Guid.NewGuid();
                    PingGuidTime = DateTime.UtcNow;

                    WriteMessage(GetPingMessage());
                });
            }

            _pingTimer.Change(PingPeriod, PingPeriod);
        }

        /// <summary>
        /// Reads bytes until the MessageEnd byte and returns one framed message. It discards bytes
        /// until a start byte arrives. Bytes after HeaderBegin go into the header, and bytes after
        /// any other start byte go into the body. The last start byte seen sets the message type,
        /// and header and body are decoded separately with the given encoding.
        /// </summary>
        static private async Task<ControllerMessage> ReadMessageAsync(SingleByteReader reader, Encoding encoding)
        {
            var header = new SingleByteBuilder();
            var message = new SingleByteBuilder();
            byte messageType = SmuxControlBytes.HeaderBegin;
            var current = header;

            var skipToMessageBegin = true;

            while (true)
            {
                var b = await reader.Read();


                // Bytes before the first start byte are dropped, for example the leftover part of
                // a frame after a resync.
                if (skipToMessageBegin)
                {
                    if (!StartReadBytes.Contains(b))
                    {
                        continue;
                    }
                }

                // An opening HeaderBegin ends the skipping and leaves current on the header
                // builder. The bytes that follow form the header until the next start byte.
                if (skipToMessageBegin && b == SmuxControlBytes.HeaderBegin)
                {
                    skipToMessageBegin = false;
                    continue;
                }

                // Every other start byte switches to the body and records the type. A second
                // HeaderBegin here therefore starts a body whose type is HeaderBegin.
                if (StartReadBytes.Contains(b))
                {
                    current = message;
                    messageType = b;
                    skipToMessageBegin = false;
                    continue;
                }


                // The header and body builders are decoded only here, so a frame that never ends
                // keeps this method reading.
                if (b == SmuxControlBytes.MessageEnd)
                {
                    return new ControllerMessage(messageType, encoding.GetString(message.ToArray()), encoding.GetString(header.ToArray()));
                }

                current.AddByte(b);
            };
        }

        /// <summary>
        /// Only these four bytes may begin a frame or switch from the header to the body.
        /// </summary>
        public static byte[] StartReadBytes = new byte[] { SmuxControlBytes.MessageBegin, SmuxControlBytes.ErrorBegin, SmuxControlBytes.DebugBegin, SmuxControlBytes.HeaderBegin };

        /// <summary>
        /// Queues each string as its own message, in order. Each string is split separately if it
        /// is too long.
        /// </summary>
        public void WriteMessages(IEnumerable<string> messages)
        {
            foreach (var message in messages)
            {
                WriteMessage(message);
            }
        }

        public string Host { get; set; }

        public ControllerLogger.IControllerLogger ControllerLogger { get; protected set; }

        public string ClientHash { get; set; }

        public bool IsController { get; set; }

        /// <summary>
        /// Holds one outgoing text and the operation id of the caller. This lets
        /// WriteMessageToServer tag the frame after the send has moved to another thread.
        /// </summary>
        private class MessageTask
        {
            public readonly string Message;
            public readonly string OperationId;

            public MessageTask(string message)
            {
                Message = message;
                // The id is captured when WriteMessage builds the task, not when the message is
                // sent.
                OperationId = OperationContext.OperationId;
            }
        }
        /// <summary>
        /// Shared by WriteMessage, the send loop and the reconnect flush. Every access takes a lock
        /// on the queue itself.
        /// </summary>
        private readonly Queue<MessageTask> _messageQueue = new Queue<MessageTask>();

        private readonly DoubleAsyncTask _sendMessages = new DoubleAsyncTask();

        /// <summary>
        /// Adds the parts of the message to the queue and makes sure that a single send loop drains
        /// it. The loop peeks at the head of the queue and dequeues only after a write succeeds, so
        /// a failed message stays first and is sent again after a reconnect. When the client is not
        /// connected, the loop reports the head message as failed and stops, and Start pokes it
        /// again once the client is connected.
        /// </summary>
        public void WriteMessage(string message)
        {
            var newTasks = GetMessageTaskParts(message);

            lock (_messageQueue)
            {
                foreach (var messageTask in newTasks)
                {
                    _messageQueue.Enqueue(messageTask);
                }
            }

            // The loop body is registered only once. Later calls only poke it, so messages are
            // written one at a time and in order.
            if (!_sendMessages.HasTask)
            {
                Func<MessageTask> peekMessage = () =>
                {
                    lock (_messageQueue)
                    {
                        return _messageQueue.Count > 0 ? _messageQueue.Peek() : null;
                    }
                };

                _sendMessages.SetTask(async () =>
                {
                    while (true)
                    {
                        // Peeks instead of dequeuing, so a write that throws leaves the message in
                        // place.
                        var nextMessage = peekMessage();
                        if (null == nextMessage)
                        {
                            break;
                        }

                        // Reports only the head message as failed (isFailed true). The messages
                        // behind it stay queued for the next connect, unless FlushQueueOnReconnect
                        // clears them.
                        if (ConnectionState != ControllerClientConnectionState.Connected)
                        {
                            FailedToSendMessage?.Invoke(this, nextMessage.Message, nextMessage.OperationId, true);
                            return;
                        }

                        try
                        {
                            await WriteMessageToServer(nextMessage);
                            // Checks the count before dequeuing because a reconnect with
                            // FlushQueueOnReconnect may have cleared the queue while the write was
                            // in progress.
                            lock (_messageQueue)
                            {
                                if (_messageQueue.Count > 0)
                                {
                                    _messageQueue.Dequeue();
                                }
                            }

                            // Success is reported through the same event, with isFailed left at
                            // its default of false.
                            FailedToSendMessage?.Invoke(this, nextMessage.Message, nextMessage.OperationId);
                        }
                        catch (Exception e)
                        {
                            // A write error marks the connection Disconnected with a 5-second
                            // reconnect delay and closes the socket. After the 1-second pause, the
                            // next pass finds the client not Connected and stops the loop, and the
                            // message stays queued.
                            await OnConnectionProblem(null, e);

                            FailedToSendMessage?.Invoke(this, nextMessage.Message, nextMessage.OperationId, true);

                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }
                });
            }

            _sendMessages.Poke();
        }

        /// <summary>
        /// Cuts the text into chunks of at most MaxMessageLength characters. A single chunk is sent
        /// unchanged. Several chunks are each prefixed "Messagepart i/n &lt;guid&gt; ", sharing one
        /// guid. For example, 8000 characters become parts 1/3 and 2/3 of 3700 characters and part
        /// 3/3 of 600. An empty message gives no parts, so nothing is queued.
        /// </summary>
        private static IEnumerable<MessageTask> GetMessageTaskParts(string message)
        {
            var messages = new List<string>();
            var currentMessage = "";
            var currentCount = 0;

            foreach (var c in message)
            {
                if (currentCount < MaxMessageLength)
                {
                    currentMessage += c;
                    currentCount++;
                }
                else
                {
                    messages.Add(currentMessage);
                    currentMessage = c.ToString();
                    currentCount = 1;
                }
            }

            if (currentCount > 0)
            {
                messages.Add(currentMessage);
            }

            // Exactly 3700 characters still make one part with no prefix. The prefix on multi-part
            // messages makes each sent part longer than 3700.
            if (messages.Count == 1)
            {
                return messages.Select(x => new MessageTask(x)).ToList();
            }

            var partTasks = new List<MessageTask>();
            var total = messages.Count;
            var id = Guid.NewGuid().ToString();

            for (var index = 0; index < total; index++)
            {
                partTasks.Add(new MessageTask($"Messagepart {index + 1}/{total} {id} {messages[index]}"));
            }

            return partTasks;
        }

        public event FailedToSendMessageHandler FailedToSendMessage;

        /// <summary>
        /// Writes one frame: optionally HeaderBegin with "oid &lt;operation id&gt;", then
        /// MessageBegin, the encoded text and MessageEnd. There is no separate header terminator,
        /// because the reader switches from the header to the body on MessageBegin. Set hasLock to
        /// true only when the caller already holds _streamSemaphore; that semaphore has a single
        /// slot, so waiting on it again would never return.
        /// </summary>
        private async Task WriteMessageToServer(MessageTask task, bool hasLock = false)
        {
            var bytes = new ByteBuilder();

            // Header bytes are sent only when a derived class sets SendHeaders.
            if (SendHeaders)
            {
                bytes.AddByte(SmuxControlBytes.HeaderBegin);
                bytes.AddReference(Encoding.GetBytes("oid " + task.OperationId));
            }
            bytes.AddByte(SmuxControlBytes.MessageBegin);
            bytes.AddReference(Encoding.GetBytes(task.Message));
            bytes.AddByte(SmuxControlBytes.MessageEnd);

            if (hasLock == false)
            {
                await _streamSemaphore.WaitAsync();
            }

            // Write errors are logged and rethrown, so the send loop in WriteMessage keeps the
            // message and reconnects, and a failed handshake fails the connect.
            try
            {
                if (_stream.CanWrite)
                {
                    await _stream.WriteAsync(bytes.ToArray(), 0, bytes.Length).ConfigureAwait(false);
                    await _stream.FlushAsync();
                }
                else
                {
                    throw new IOException("Cannot write to stream");
                }
            }
            catch (Exception e)
            {
                this.ControllerLogger?.LogError(e.ToString());
                throw;
            }
            finally
            {
                if (hasLock == false)
                {
                    _streamSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Starts as Initial and changes only through OnConnectionStateChanged. The send loop reads
        /// it to decide whether to write.
        /// </summary>
        public ControllerClientConnectionState ConnectionState { get; private set; } = ControllerClientConnectionState.Initial;


        /// <summary>
        /// The largest number of characters per outgoing chunk, counted in characters, not encoded
        /// bytes.
        /// </summary>
        private const int MaxMessageLength = 3700;
        /// <summary>
        /// When true, messages still queued from before a reconnect are dropped after the handshake
        /// and before Connected is raised.
        /// </summary>
        public bool FlushQueueOnReconnect { private get; set; }
        /// <summary>
        /// Decides whether WriteMessageToServer adds the operation-id header to each frame.
        /// </summary>
        protected bool SendHeaders;
        /// <summary>
        /// Sent directly on each successful connect, ahead of any queued message, while the connect
        /// still holds the stream lock.
        /// </summary>
        public string Handshake { private get; set; }

        /// <summary>
        /// These fields belong to each client and are written by OnTcpConnected. They pass the
        /// connect result to TryConnect.
        /// </summary>
        bool _isSocketConnected = false;
        ManualResetEvent _threadSynchObject = new ManualResetEvent(false);
        Exception _socketException;

        /// <summary>
        /// The ports Start cycles through. _portIndex and _portOk pick which port the next attempt
        /// uses.
        /// </summary>
        readonly int[] _port;
        private int _portIndex;
        /// <summary>
        /// Set to false before each attempt and back to true only after a full connect. A false
        /// value tells the next attempt to advance the port index.
        /// </summary>
        private bool _portOk = true;
        readonly bool _useTls;


        private TcpClient _tcpClient;
        private Stream _stream;
        /// <summary>
        /// Serializes writes, connect and cleanup in Start, OnConnectionProblem and Reconnect, so
        /// the stream is never replaced or closed during a write.
        /// </summary>
        private readonly SemaphoreSlim _streamSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// A one-shot delay that Start reads and then clears. While the delay runs, the state shows
        /// Reconnecting.
        /// </summary>
        private TimeSpan? _customReconnectDelay;
        private Timer _pingTimer;
        /// <summary>
        /// Written by Disconnect and read on every pass of the background loop in Start. It is
        /// volatile so that the loop sees the change.
        /// </summary>
        private volatile bool _shouldBeConnected;

        protected System.Text.Encoding Encoding;

        /// <summary>
        /// Set on each ping tick together with PingGuidTime. A PONG reply counts only when it
        /// carries this GUID.
        /// </summary>
        internal Guid PingGuid;
        internal DateTime PingGuidTime;
        internal DateTime PongGuidTime;
        /// <summary>
        /// Protected so that a derived class can read it or reset it. This class only ever sets it
        /// to true.
        /// </summary>
        protected bool ProfileErrorReported;



        /// <param name="host">connect server ip</param>
        /// <param name="ports">connect server ports</param>
        public ControllerClient(string host, int[] ports, System.Text.Encoding encoding, bool useTls, IControllerLogger logger = null)
        {
            Host = host;
            _port = ports;
            Encoding = encoding;
            _useTls = useTls;

            if (logger == null)
            {
                this.ControllerLogger = new ControllerLoggerImplementation();
                this.ControllerLogger.LogInfo(this.GetType().Name + "Client started with internal Logger");
            }
            else
            {
                this.ControllerLogger = logger;
                this.ControllerLogger.LogInfo(this.GetType().Name + " started with external Logger");
            }
            // Removing before adding keeps this handler from being subscribed twice.
            ConnectionStateChanged -= OnStateChanged;
            ConnectionStateChanged += OnStateChanged;

            // The prefix shows whether the instance is a TrafficServerClient. The rest is the
            // object hash code, so it is not unique across processes.
            ClientHash = this is TrafficServerClient ? "TS:" + GetHashCode() : "CT:" + GetHashCode();

            // Connecting begins at once in the background. Start is virtual, so an override runs
            // before a derived constructor body.
            Start();
        }

        /// <summary>
        /// The buffer for the Hue response being assembled. It stays null until the first start
        /// block arrives.
        /// </summary>
        protected StringBuilder HueResponse;

        /// <summary>
        /// On Connected, starts pinging and launches a read loop bound to the stream of that
        /// connection. Each frame is published as a debug event and then parsed in order. Any
        /// exception, including one thrown inside ParseMessageAsync, only gets logged and ends the
        /// loop. Reconnecting is left to the polling loop in Start. On Disconnected, pinging stops.
        /// </summary>
        void OnStateChanged(object sender, ControllerClientConnectionState from, ControllerClientConnectionState to, Exception e)
        {
            if (to == ControllerClientConnectionState.Connected)
            {
                StartPinging();

                // Captures the stream at the moment Connected is raised. Start replaces _stream
                // with the TLS stream before raising Connected, so the loop reads decrypted data.
                var stream = _stream;

                AsyncHelper.RunBackgroundTask(async () =>
                {
                    try
                    {
                        _reader = new SingleByteReader(stream);

                        while (stream != null && stream.CanRead)
                        {
                            try
                            {
                                var message = await ReadMessageAsync(_reader, Encoding);
                                // Makes the operation id from the received header the current one
                                // while the message is handled, so messages written by handlers
                                // carry that id.
                                using (new DisposableOperationId(message.Header.OperationId))
                                {
                                    OnDebugMessageFromClient(message, ClientHash);
                                    await ParseMessageAsync(message);
                                }

                            }
                            catch (IOException exception)
                            {
                                // The loop breaks on the first error of any kind. Later frames on
                                // that connection are not read until a reconnect starts a new
                                // loop.
                                this.ControllerLogger?.LogDebug("ControllerClient ReadMessageAsync -------- " + exception.Message);
                                break;
                            }
                            catch (Exception exception)
                            {
                                this.ControllerLogger?.LogDebug("ControllerClient ReadMessageAsync [IMPORTANT] -------- " + exception.Message);
                                break;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        this.ControllerLogger?.LogError("ControllerClient ReadMessageAsync2 -------- " + exception.Message);
                    }

                });
            }
            else if (to == ControllerClientConnectionState.Disconnected)
            {
                StopPinging();
            }
        }

        /// <summary>
        /// May stay null. The connect, RSN and SSN branches then do nothing.
        /// </summary>
        public ControllerObjectsRepository Objects { protected get; set; }

        /// <summary>
        /// Returns true only for Initial or Connected. A drop that starts from Connecting or
        /// Reconnecting is not reported.
        /// </summary>
        public static bool ShouldReportDisconnect(ControllerClientConnectionState oldState)
        {
            return oldState == ControllerClientConnectionState.Initial ||
                   oldState == ControllerClientConnectionState.Connected;
        }

        private static readonly TimeSpan ReconnectDelay = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Runs a background loop while _shouldBeConnected is true. About once a second it checks
        /// the socket and reconnects when needed. Each connect runs under _streamSemaphore in this
        /// order: close the old socket, pick a port, connect with a 20-second timeout, read one
        /// frame, optionally start TLS, send the handshake, optionally flush the queue, raise
        /// Connected and poke the sender. After Disconnect, it raises Disconnected and closes
        /// everything once more.
        /// </summary>
        protected virtual void Start()
        {
            _shouldBeConnected = true;

            // Each close runs inside NoExceptions, so a failing Close does not stop the later
            // steps.
            Action cleanup = () =>
            {
                NoExceptions.Run(() => _tcpClient?.Close());
                NoExceptions.Run(() => _stream?.Close());
                NoExceptions.Run(() => _stream?.Dispose());
            };

            AsyncHelper.RunBackgroundTask(async () =>
            {
                while (_shouldBeConnected)
                {
                    using (new DisposableOperationId())
                    {
                        // A connect attempt starts when there is no client yet or the socket no
                        // longer reports a connection.
                        if (_tcpClient == null || _tcpClient.SafeIsConnected() == false)
                        {
                            // Reads and clears the delay before using it, so the delay requested
                            // by OnConnectionProblem applies to one attempt only.
                            var customReconnectDelay = _customReconnectDelay;
                            _customReconnectDelay = null;
                            if (customReconnectDelay != null && customReconnectDelay.Value.TotalMilliseconds > 0)
                            {
                                OnConnectionStateChanged(ControllerClientConnectionState.Reconnecting);
                                await Task.Delay(customReconnectDelay.Value);
                            }

                            OnConnectionStateChanged(ControllerClientConnectionState.Connecting);
                            // Held for the whole connect. It blocks the send loop,
                            // OnConnectionProblem and Reconnect until the new stream is ready or
                            // the attempt fails.
                            await _streamSemaphore.WaitAsync();
                            try
                            {
                                if (_tcpClient != null)
                                {
                                    cleanup();
                                }

                                // Uses the current index after a success, and index++ after a
                                // failure. The post-increment returns the old index, so with ports
                                // {A, B} the attempts run A, then A again, then B, then A, and so
                                // on. The index wraps to 0 once it reaches the length.
                                var portIndex = _portIndex;

                                if (!_portOk)
                                {
                                    portIndex = _portIndex++;
                                }

                                var port = _port[portIndex];

                                if (_portIndex == _port.Length)
                                {
                                    _portIndex = 0;
                                }

                                // Stays false if any step below throws, so the next attempt moves
                                // to the next port.
                                _portOk = false;

                                // The timeout is 20000 milliseconds. TryConnect throws on timeout
                                // or failure, which leads to the retry path below.
                                _tcpClient = TryConnect(Host, port, 20000);//20 second timeout
                                _stream = _tcpClient.GetStream();

                                // Reads and discards the first framed message on the raw stream,
                                // before TLS. That message never reaches ParseMessageAsync. The
                                // read waits until a MessageEnd byte arrives.
                                await ReadMessageAsync(new SingleByteReader(_stream), Encoding);

                                // Wraps the network stream in TLS and authenticates against Host.
                                // Certificate checks use the process-wide ServicePointManager
                                // callback.
                                if (_useTls)
                                {
                                    var sslStream = new SslStream(_stream, false,
                                        ServicePointManager.ServerCertificateValidationCallback);
                                    _stream = sslStream;
                                    await sslStream.AuthenticateAsClientAsync(Host);
                                }

                                if (Handshake != null)
                                {
                                    // hasLock is true because this method already holds
                                    // _streamSemaphore. A handshake that fails to write fails the
                                    // whole attempt.
                                    await WriteMessageToServer(new MessageTask(Handshake), true);
                                }

                                if (FlushQueueOnReconnect)
                                {
                                    lock (_messageQueue)
                                    {
                                        _messageQueue.Clear();
                                    }
                                }

                                // Raised while the semaphore is still held. OnStateChanged
                                // handlers therefore run before any queued message can be written.
                                OnConnectionStateChanged(ControllerClientConnectionState.Connected);

                                // Restarts a send loop that stopped because the client was
                                // disconnected.
                                if (_sendMessages.HasTask)
                                {
                                    _sendMessages.Poke();
                                }

                                // Marks this port as good, so the next reconnect stays on the
                                // current index.
                                _portOk = true;
                            }
                            catch (Exception e)
                            {
                                // Any failure reports Reconnecting with the exception, waits
                                // ReconnectDelay, closes the partial connection and starts the
                                // next attempt at once. The 1-second poll wait is skipped, and the
                                // finally still releases the semaphore.
                                OnConnectionStateChanged(ControllerClientConnectionState.Reconnecting, e);
                                await Task.Delay(ReconnectDelay);
                                cleanup();
                                continue;
                            }
                            finally
                            {
                                _streamSemaphore.Release();
                            }
                        }
                    }
                    // The poll interval for checking a live connection.
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }

                // Reached only after Disconnect has cleared _shouldBeConnected. The final close is
                // taken under the semaphore, so it waits for any write in progress.
                OnConnectionStateChanged(ControllerClientConnectionState.Disconnected);

                await _streamSemaphore.WaitAsync();
                try
                {
                    cleanup();
                }
                finally
                {
                    _streamSemaphore.Release();
                }
            });
        }

        /// <summary>
        /// Starts an asynchronous connect and waits up to timeoutMSec for OnTcpConnected. The
        /// result and the error pass through this client's fields, so its calls are made one at a
        /// time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public TcpClient TryConnect(string serverIp, int port, int timeoutMSec)
        {
            // The event is cleared before BeginConnect, so WaitOne returns only for this attempt.
            // OnTcpConnected clears _isSocketConnected before it sets the result.
            _threadSynchObject.Reset();

            _socketException = null;
            var tcpClient = new TcpClient();
            tcpClient.BeginConnect(serverIp, port, OnTcpConnected, tcpClient);
            // A signal within the timeout means OnTcpConnected finished. It then either returns
            // the client or throws the stored exception.
            if (_threadSynchObject.WaitOne(timeoutMSec, false))
            {
                if (_isSocketConnected)
                {
                    return tcpClient;
                }

                throw _socketException != null ? _socketException : new TimeoutException("Socket TimeOut");
            }

            // On timeout the client is closed. The callback may still run later and write the
            // shared fields.
            tcpClient.Close();
            throw new TimeoutException("Socket TimeOut");
        }

        /// <summary>
        /// Completes the connect started by TryConnect and records success or the exception in the
        /// shared fields. The finally always sets the event, so TryConnect never waits past its
        /// timeout for a callback that failed.
        /// </summary>
        private void OnTcpConnected(IAsyncResult asyncresult)
        {
            try
            {
                _isSocketConnected = false;
                var tcpclient = asyncresult.AsyncState as TcpClient;

                // When the client has no socket left, EndConnect is skipped and the result stays
                // not connected.
                if (tcpclient.Client != null)
                {
                    tcpclient.EndConnect(asyncresult);
                    _isSocketConnected = true;
                }
            }
            catch (Exception ex)
            {
                _isSocketConnected = false;
                _socketException = ex;
            }
            finally
            {
                _threadSynchObject.Set();
            }
        }

        /// <summary>
        /// Marks the connection lost and closes the socket under the stream lock. Start then sees
        /// the dead socket and reconnects after the given delay, which is 5 seconds when none is
        /// given. The Disconnected change also stops pinging through OnStateChanged.
        /// </summary>
        protected async Task OnConnectionProblem(TimeSpan? delayBeforeRetry, Exception e = null)
        {
            await _streamSemaphore.WaitAsync();
            try
            {
                // This delay applies only to the next connect attempt in Start, which shows
                // Reconnecting while it waits.
                _customReconnectDelay = delayBeforeRetry ?? TimeSpan.FromSeconds(5);
                OnConnectionStateChanged(ControllerClientConnectionState.Disconnected, e);

                NoExceptions.Run(() => _tcpClient?.Close());
            }
            finally
            {
                _streamSemaphore.Release();
            }
        }

        /// <summary>
        /// Closes the socket and stream under the lock, so a reconnect happens while
        /// _shouldBeConnected is still true. It is async void, so callers cannot await it, and it
        /// returns once the lock is requested.
        /// </summary>
        public async void Reconnect()
        {
            await _streamSemaphore.WaitAsync();
            try
            {
                NoExceptions.Run(() => _tcpClient?.Close());
                NoExceptions.Run(() => _stream?.Close());
                NoExceptions.Run(() => _stream?.Dispose());
            }
            finally
            {
                _streamSemaphore.Release();
            }
        }

        /// <summary>
        /// Only clears the flag. The background loop in Start closes the connection on its next
        /// pass, within about a second.
        /// </summary>
        public virtual void Disconnect()
        {
            _shouldBeConnected = false;
        }

        /// <summary>
        /// Only logs. Connection resources are released by Dispose, not here.
        /// </summary>
        ~ControllerClient()
        {
            this.ControllerLogger?.LogInfo("ControllerClient Disposed");
        }

        /// <summary>
        /// Stops the loop and pinging, detaches OnStateChanged, then closes the socket and stream.
        /// Because the handler is detached first, the final Disconnected change raised by Start no
        /// longer runs OnStateChanged.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
            StopPinging();
            ConnectionStateChanged -= OnStateChanged;
            Reconnect();
        }

        /// <summary>
        /// The reader of the current read loop. Each connect replaces it.
        /// </summary>
        private SingleByteReader _reader;

        /// <summary>
        /// Receives the state before and after each change, plus the exception that caused it, if
        /// any.
        /// </summary>
        public delegate void ControllerClientConnectionStateChangedEventHandler(object sender, ControllerClientConnectionState from, ControllerClientConnectionState to, Exception e);
        public delegate void DebugMessageFromClientEventHandler(object sender, DebugMessageFromClientEventArgs e);
        public delegate void ProfileErrorEventHandler(object sender, ProfileErrorEventArgs e);
        public delegate void ConnectionAnnouncementEventHandler(object sender, ConnectionAnnouncementEventArgs e);
        public delegate void HueResponseEventHandler(object sender, HueResponseEventArgs e);
        public delegate void DeviceDiscoveryEventHandler(object sender, DeviceDiscoveryEventArgs e);
        public delegate void LoginResponseEventHandler(object sender, LoginResponseEventArgs e);
        public delegate void ErrorResponseEventHandler(object sender, ErrorResponseEventArgs e);
        public delegate void AppCommandsEventHandler(object sender, AppCommandsEventArgs e);
        public delegate void PingReplyHandler(TimeSpan latency);
        /// <summary>
        /// Reports each send outcome. isFailed is true when the message did not go out and false,
        /// by default, when it was written.
        /// </summary>
        public delegate void FailedToSendMessageHandler(object sender, string message, string operationId, bool isFailed = false);

        /// <summary>
        /// Initial lasts until the first change. Start moves through Connecting and, after a
        /// failure, Reconnecting before Connected. Disconnected comes from OnConnectionProblem or
        /// from the end of the loop after Disconnect.
        /// </summary>
        public enum ControllerClientConnectionState
        {
            Initial,
            Disconnected,
            Connecting,
            Reconnecting,
            Connected
        }
    }
}
