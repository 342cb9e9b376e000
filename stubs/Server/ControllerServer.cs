// Stand-in for the traffic server and the home controller (TCP line protocol). It serves the
// controller objects of Data/controller.json on this machine: the home controller port (10023,
// cp1252, no TLS, no handshake) and the traffic server ports (3428 etc., UTF-8, a handshake,
// TLS with the server's certificate when the client starts one). Frames are
// [07]header [01]text[02]; the lines it understands are the ones ControllerObjectsRepository
// writes (d_obj, x_act, x_state, e_obj, w_slot, sonos_*) and the pings; a command changes the
// objects as its action says and every connected client gets their RSN lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace StandIn.Server
{
    public class ControllerServer : IDisposable
    {
        public const int ControllerPort = 10023;
        public static readonly int[] TrafficPorts = { 3428, 3429, 3430, 3431, 3432, 81, 82, 110 };

        /// <summary>One controller object: the fields of its SSN/RSN line.</summary>
        public class ControllerObjectData
        {
            public int Id;
            public string Name;
            public int Type;
            public bool Enabled = true;
            public int State;
            public List<string> Values = new List<string>();

            public string Line(string op) =>
                $"{op} {Id} {Name} {Type} {(Enabled ? 1 : 0)} {State} " + string.Join(" ", Values); // a space ends the state field, as the client reads it
        }

        /// <summary>What an action does to one object: a new state, new values, or one value at Index.
        /// In each, "$1".."$n" stand for the arguments of x_act, "$state" for the state of x_state and
        /// "@&lt;id&gt;" for the first value of another object.</summary>
        public class Effect
        {
            public int Object;
            public string State;
            public string Values;
            public string Index;
        }

        public class ActionData
        {
            public int Id;
            public string Name;
            public List<Effect> Set = new List<Effect>();
        }

        public class ControllerData
        {
            public string SerialNumber;
            public List<ControllerObjectData> Objects = new List<ControllerObjectData>();
            public List<ActionData> Actions = new List<ActionData>();
            public List<string> Sonos = new List<string>();
        }

        class Connection
        {
            public Stream Stream;
            public Encoding Encoding;
            public readonly SemaphoreSlim Lock = new SemaphoreSlim(1);
        }

        static ControllerServer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        readonly List<TcpListener> _listeners = new List<TcpListener>();
        readonly List<Connection> _connections = new List<Connection>();
        readonly X509Certificate2 _certificate;

        public ControllerData Data { get; }

        /// <summary>Checks a handshake's token id and secret; null lets every token in.</summary>
        public Func<string, string, bool> IsValidToken { get; set; }

        /// <summary>Whether the home's subscription is paid (the web service's billing); unpaid by default.</summary>
        public Func<bool> IsBillingPaid { get; set; } = () => false;

        /// <summary>Every line a client sent, for tests to look at.</summary>
        public List<string> Received { get; } = new List<string>();

        public int[] Ports => _listeners.Select(l => ((IPEndPoint)l.LocalEndpoint).Port).ToArray();

        /// <summary>Listens on the host's addresses; a port 0 takes a free port (see Ports). Ports that
        /// cannot be had (81, 82 and 110 need rights) are left out.</summary>
        public static ControllerServer Start(string host, string dataDir, X509Certificate2 certificate, int[] controllerPorts, int[] trafficPorts)
        {
            var server = new ControllerServer(dataDir, certificate);
            var addresses = Dns.GetHostAddresses(host);
            foreach (var (port, traffic) in controllerPorts.Select(p => (p, false)).Concat(trafficPorts.Select(p => (p, true))))
            {
                foreach (var address in addresses)
                {
                    try
                    {
                        var listener = new TcpListener(address, port);
                        listener.Start();
                        server._listeners.Add(listener);
                        _ = server.AcceptAsync(listener, traffic);
                    }
                    catch (SocketException e)
                    {
                        Console.WriteLine($"Controller stand-in: port {port} on {address} not served: {e.Message}");
                    }
                }
            }
            return server;
        }

        ControllerServer(string dataDir, X509Certificate2 certificate)
        {
            _certificate = certificate;
            Data = JsonConvert.DeserializeObject<ControllerData>(File.ReadAllText(Path.Combine(dataDir, "controller.json")));
        }

        public void Dispose()
        {
            foreach (var listener in _listeners)
                listener.Stop();
            lock (_connections)
            {
                foreach (var connection in _connections)
                    connection.Stream.Dispose();
                _connections.Clear();
            }
        }

        async Task AcceptAsync(TcpListener listener, bool traffic)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = ServeAsync(client, traffic);
            }
        }

        async Task ServeAsync(TcpClient client, bool traffic)
        {
            var connection = new Connection { Stream = client.GetStream(), Encoding = traffic ? Encoding.UTF8 : Encoding.GetEncoding(1252) };
            try
            {
                // The client reads one plain frame and drops it before anything else.
                await WriteFrameAsync(connection, "<connect controller>");
                var reader = new FrameReader(connection.Stream);
                if (traffic)
                {
                    // A TLS client hello starts with 0x16; a plain frame with a control byte.
                    if (await reader.PeekAsync() == 0x16 && _certificate != null)
                    {
                        var ssl = new SslStream(new ReplayStream(connection.Stream, 0x16), false);
                        await ssl.AuthenticateAsServerAsync(_certificate, false, false);
                        connection.Stream = ssl;
                        reader = new FrameReader(ssl);
                    }
                    var handshake = connection.Encoding.GetString(await reader.ReadFrameAsync());
                    Log(handshake);
                    var status = LoginStatus(handshake);
                    if (status != null)
                    {
                        await WriteFrameAsync(connection, $"LOGIN-TO {Data.SerialNumber} {status}");
                        return;
                    }
                    await WriteFrameAsync(connection, "WELCOME");
                }
                lock (_connections)
                    _connections.Add(connection);
                if (traffic)
                    await WriteFrameAsync(connection, "ahc connected");
                var parts = new Dictionary<string, StringBuilder>();
                while (true)
                {
                    var line = connection.Encoding.GetString(await reader.ReadFrameAsync());
                    if (line.StartsWith("Messagepart ", StringComparison.Ordinal))
                    {
                        // "Messagepart i/n <guid> <text>": the parts are joined when the last arrives.
                        var fields = line.Split(' ', 4);
                        var (index, total) = (fields[1].Split('/')[0], fields[1].Split('/')[1]);
                        if (!parts.TryGetValue(fields[2], out var sb))
                            parts[fields[2]] = sb = new StringBuilder();
                        sb.Append(fields.Length > 3 ? fields[3] : "");
                        if (index != total)
                            continue;
                        parts.Remove(fields[2]);
                        line = sb.ToString();
                    }
                    Log(line);
                    await HandleAsync(connection, line);
                }
            }
            catch (Exception)
            {
                // The client went away.
            }
            finally
            {
                lock (_connections)
                    _connections.Remove(connection);
                client.Dispose();
            }
        }

        void Log(string line)
        {
            lock (Received)
                Received.Add(line);
        }

        string LoginStatus(string handshake)
        {
            var tokenId = Tag(handshake, "tokenId");
            if (tokenId == null || IsValidToken != null && !IsValidToken(tokenId, Tag(handshake, "secret")))
                return "INVALID-TOKEN";
            if (!IsBillingPaid())
                return "SUBSCRIPTION-EXPIRED";
            return null;
        }

        static string Tag(string text, string tag)
        {
            var start = text.IndexOf("<" + tag + ">", StringComparison.Ordinal);
            var end = text.IndexOf("</" + tag + ">", StringComparison.Ordinal);
            return start < 0 || end < start ? null : text.Substring(start + tag.Length + 2, end - start - tag.Length - 2);
        }

        async Task HandleAsync(Connection connection, string line)
        {
            var fields = line.Split(' ');
            switch (fields[0])
            {
                case "echo" when fields.Length == 3 && fields[1] == "PONG":
                    await WriteFrameAsync(connection, "PONG " + fields[2]);
                    break;
                case "GIMME" when fields.Length == 3 && fields[1] == "PONG":
                    await WriteFrameAsync(connection, "PONG " + fields[2]);
                    break;
                case "unicode":
                    await WriteFrameAsync(connection, "UNICODE ON");
                    connection.Encoding = Encoding.UTF8;
                    break;
                case "d_obj":
                    var obj = Find(fields[1]);
                    if (obj != null)
                        await WriteFrameAsync(connection, obj.Line("SSN"));
                    break;
                case "x_act":
                    await RunAsync(fields[1], SplitArguments(line), null);
                    break;
                case "x_state":
                    await RunAsync(fields[1], new List<string>(), fields[2]);
                    break;
                case "e_obj":
                    var enable = Find(fields[1]);
                    if (enable != null)
                    {
                        lock (Data)
                            enable.Enabled = fields[2] != "0";
                        await PushAsync(enable);
                    }
                    break;
                case "w_slot":
                    var scheduler = Find(fields[1]);
                    if (scheduler != null && int.TryParse(fields[2], out var slot) && slot > 0)
                    {
                        lock (Data)
                        {
                            while (scheduler.Values.Count <= slot)
                                scheduler.Values.Add("0");
                            scheduler.Values[slot] = fields[3];
                        }
                        await PushAsync(scheduler);
                    }
                    break;
                case "sonos_show":
                    foreach (var sonos in Data.Sonos)
                        await WriteFrameAsync(connection, sonos);
                    break;
            }
        }

        ControllerObjectData Find(string id) =>
            int.TryParse(id, out var n) ? Data.Objects.FirstOrDefault(o => o.Id == n) : null;

        /// <summary>The arguments after "x_act &lt;id&gt;"; a quoted one keeps its spaces and quotes.</summary>
        static List<string> SplitArguments(string line)
        {
            var result = new List<string>();
            var rest = line.Split(' ', 3).Skip(2).FirstOrDefault() ?? "";
            for (var i = 0; i < rest.Length; i++)
            {
                if (rest[i] == ' ')
                    continue;
                var end = rest[i] == '"' ? rest.IndexOf("\" ", i + 1, StringComparison.Ordinal) + 1 : rest.IndexOf(' ', i);
                if (end <= 0)
                    end = rest.Length;
                result.Add(rest.Substring(i, end - i));
                i = end;
            }
            return result;
        }

        async Task RunAsync(string actionId, List<string> arguments, string state)
        {
            var action = int.TryParse(actionId, out var id) ? Data.Actions.FirstOrDefault(a => a.Id == id) : null;
            if (action == null)
                return;
            string Fill(string template)
            {
                var text = template.Replace("$state", state ?? "0");
                for (var i = arguments.Count; i > 0; i--)
                    text = text.Replace("$" + i, arguments[i - 1]);
                var source = text.StartsWith("@") ? Find(text.Substring(1)) : null;
                return source != null ? source.Values.FirstOrDefault() ?? "0" : text;
            }
            var changed = new List<ControllerObjectData>();
            lock (Data)
            {
                foreach (var effect in action.Set)
                {
                    var obj = Data.Objects.FirstOrDefault(o => o.Id == effect.Object);
                    if (obj == null)
                        continue;
                    if (effect.State != null && int.TryParse(Fill(effect.State), out var newState))
                        obj.State = newState;
                    if (effect.Values != null && int.TryParse(effect.Index == null ? null : Fill(effect.Index), out var index))
                    {
                        while (obj.Values.Count <= index)
                            obj.Values.Add("0");
                        obj.Values[index] = Fill(effect.Values);
                    }
                    else if (effect.Values != null)
                        obj.Values = Fill(effect.Values).Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (!changed.Contains(obj))
                        changed.Add(obj);
                }
            }
            foreach (var obj in changed)
                await PushAsync(obj);
        }

        /// <summary>Sends the object's RSN line to every connected client.</summary>
        public async Task PushAsync(ControllerObjectData obj)
        {
            string line;
            lock (Data)
                line = obj.Line("RSN");
            await PushAsync(line);
        }

        /// <summary>Sends a line to every connected client, e.g. "DB:EVENT,&lt;t&gt;U&lt;secs since 1980&gt;,'subject','text'",
        /// "ALARM &lt;guidType&gt; &lt;guid&gt; &lt;type&gt; &lt;state&gt;" or "PROJECT_MODIFIED &lt;projectId&gt; &lt;utc&gt;".</summary>
        public async Task PushAsync(string line)
        {
            List<Connection> connections;
            lock (_connections)
                connections = _connections.ToList();
            foreach (var connection in connections)
            {
                try
                {
                    await WriteFrameAsync(connection, line);
                }
                catch (Exception)
                {
                    // A client that went away is dropped by its reader.
                }
            }
        }

        public Task PushEventAsync(DateTime utc, string subject, string text) =>
            PushAsync($"DB:EVENT,<t>U{(long)(utc - new DateTime(1980, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds},'{subject}','{text}'");

        public Task PushAlarmAsync(int guidType, Guid guid, int alarmType, int state) =>
            PushAsync($"ALARM {guidType} {guid} {alarmType} {state}");

        public Task PushProjectModifiedAsync(Guid projectId, DateTime utc) =>
            PushAsync($"PROJECT_MODIFIED {projectId} {utc:yyyy-MM-ddTHH:mm:ssZ}");

        /// <summary>As a home controller that has loaded a rebuilt profile: "new_profile" on its links, then the traffic server's PROJECT_MODIFIED.</summary>
        public async Task PushNewProfileAsync(Guid projectId, DateTime utc)
        {
            await PushAsync("new_profile "); // a space ends the command, as the client reads it
            await PushProjectModifiedAsync(projectId, utc);
        }

        static async Task WriteFrameAsync(Connection connection, string text)
        {
            var body = connection.Encoding.GetBytes(text);
            var frame = new byte[body.Length + 2];
            frame[0] = 1;
            body.CopyTo(frame, 1);
            frame[frame.Length - 1] = 2;
            await connection.Lock.WaitAsync();
            try
            {
                await connection.Stream.WriteAsync(frame, 0, frame.Length);
                await connection.Stream.FlushAsync();
            }
            finally
            {
                connection.Lock.Release();
            }
        }

        /// <summary>A stream that gives one byte already read before the rest of the inner stream.</summary>
        class ReplayStream : Stream
        {
            readonly Stream _inner;
            int _first;

            public ReplayStream(Stream inner, byte first)
            {
                _inner = inner;
                _first = first;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (_first < 0 || count == 0)
                    return _inner.Read(buffer, offset, count);
                buffer[offset] = (byte)_first;
                _first = -1;
                return 1;
            }

            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
                _first < 0 ? _inner.ReadAsync(buffer, offset, count, cancellationToken) : Task.FromResult(Read(buffer, offset, count));

            public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
            {
                if (_first < 0 || buffer.Length == 0)
                    return _inner.ReadAsync(buffer, cancellationToken);
                buffer.Span[0] = (byte)_first;
                _first = -1;
                return new ValueTask<int>(1);
            }

            public override void Write(byte[] buffer, int offset, int count) => _inner.Write(buffer, offset, count);
            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _inner.WriteAsync(buffer, offset, count, cancellationToken);
            public override ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default) => _inner.WriteAsync(buffer, cancellationToken);
            public override void Flush() => _inner.Flush();
            public override Task FlushAsync(CancellationToken cancellationToken) => _inner.FlushAsync(cancellationToken);
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            protected override void Dispose(bool disposing) => _inner.Dispose();
        }

        /// <summary>Reads [07]header, then [01|05|06]body[02]; returns the body of type 1 frames.</summary>
        class FrameReader
        {
            readonly Stream _stream;
            readonly byte[] _one = new byte[1];
            int _peeked = -1;

            public FrameReader(Stream stream)
            {
                _stream = stream;
            }

            public async Task<byte> PeekAsync()
            {
                if (_peeked < 0)
                    _peeked = await ReadByteAsync();
                return (byte)_peeked;
            }

            async Task<byte> ReadByteAsync()
            {
                if (_peeked >= 0)
                {
                    var b = (byte)_peeked;
                    _peeked = -1;
                    return b;
                }
                if (await _stream.ReadAsync(_one, 0, 1) != 1)
                    throw new EndOfStreamException();
                return _one[0];
            }

            public async Task<byte[]> ReadFrameAsync()
            {
                while (true)
                {
                    var type = await ReadByteAsync();
                    if (type != 1 && type != 5 && type != 6 && type != 7)
                        continue;
                    var body = new List<byte>();
                    byte b;
                    // A header runs up to the next begin byte.
                    while ((b = await ReadByteAsync()) != 2 && !(type == 7 && (b == 1 || b == 5 || b == 6)))
                        body.Add(b);
                    if (type == 7)
                        _peeked = b;
                    else if (type == 1)
                        return body.ToArray();
                }
            }
        }
    }
}
