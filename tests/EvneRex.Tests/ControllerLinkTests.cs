/*
 * Exercises the controller link at three levels. A raw TCP listener plays the controller to check
 * framing and parsing byte by byte. ControllerLink starts a ControllerServer on loopback and
 * connects a MultiplexingControllerClient to it, so commands and alarms can make a full round
 * trip. A TrafficServerClient talks over TLS to a server on a fixed port. ControllerLink's
 * constructor loads the project, starts the server, connects and waits, and Subscribe then
 * registers an object and waits for its first data. Link tests share one non-parallel collection,
 * and traffic server runs are serialised across processes by a named mutex.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using StandIn.Server;
using Veltelio;
using Veltelio.UnityWebService.Client;
using Xunit;

namespace EvneRex.Tests
{
    /// <summary>
    /// The project of the stand-in web service and a stand-in controller (Data/controller.json) on
    /// loopback, with a MultiplexingControllerClient whose local link is connected to it.
    /// </summary>
    public sealed class ControllerLink : IDisposable
    {
        /// <summary>
        /// Server, Client and Project are set once in the constructor; Dispose disconnects the
        /// client before disposing the server.
        /// </summary>
        public readonly ControllerServer Server;
        public readonly MultiplexingControllerClient Client;
        public readonly Project Project;

        static ControllerLink()
        {
            // Code pages beyond the built-in encodings need this provider on .NET Core, so
            // Encoding.GetEncoding(1252) in the constructor can resolve.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public ControllerLink()
        {
            // Blocks on the async load because a constructor cannot await; Subscribe<T>(int) looks
            // its objects up in this project.
            Project = LoadProjectAsync().GetAwaiter().GetResult().Project;
            // A controller port of 0 asks for any free port, and the port actually bound is read
            // back from Server.Ports[0] below.
            Server = ControllerServer.Start("localhost", DataDirectory, null, new[] { 0 }, new int[0]);
            var local = new ControllerClient("localhost", new[] { Server.Ports[0] }, Encoding.GetEncoding(1252), false);
            // The multiplexer is handed the local client as its only link.
            Client = new MultiplexingControllerClient(null, local);
            // The constructor returns only once the client reports Connected, so a test can send
            // at once; otherwise Until fails after about five seconds.
            Until(() => Client.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected);
        }

        public static string DataDirectory => Path.Combine(AppContext.BaseDirectory, "Data");

        /// <summary>
        /// Logs in to the web service at host, takes the one project listed for "self" and fills in
        /// its details before returning both. Single throws if the account has no project or
        /// several.
        /// </summary>
        public static async Task<(Token Token, Project Project)> LoadProjectAsync(string host = null)
        {
            var token = await StandInServer.LoginAsync(host: host);
            var webClient = new Veltelio.WebClient(token.Hostname);
            var project = (await webClient.GetProjectsAsync(token, "self")).Single();
            await webClient.GetProjectDetailsAsync(token, project);
            return (token, project);
        }

        /// <summary>The project's object of that short id, registered and subscribed, once its SSN line is in.</summary>
        public T Subscribe<T>(int id) where T : ControllerObject => Subscribe((T)Project.ControllerObjects[id]);

        public T Subscribe<T>(T obj) where T : ControllerObject
        {
            // Wait only covers sending the register-and-subscribe request; the object's values
            // come later, hence the poll for the Received flag.
            Client.RegisterAndSubscribeToObjectAsync(obj).Wait();
            Until(() => (obj.DataState & ControllerObjectDataState.Received) != 0);
            return obj;
        }

        /// <summary>
        /// Polls every 50 ms, up to 100 times (about five seconds), then asserts the condition once
        /// more. A condition that turns true at the last moment still passes, and one that never
        /// does fails the test.
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        public void Dispose()
        {
            // The client is disconnected first so it is not left talking to a server that has
            // already stopped.
            Client.Disconnect();
            Server.Dispose();
        }
    }

    /// <summary>
    /// xUnit runs every class marked with this collection one at a time and not in parallel with
    /// other tests.
    /// </summary>
    [CollectionDefinition("controller link", DisableParallelization = true)]
    public class ControllerLinkCollection
    {
    }

    [Collection("controller link")]
    public class ControllerLinkTests
    {
        /// <summary>A test's own controller: sends the first frame, then hands out what it reads.</summary>
        sealed class RawController : IDisposable
        {
            /// <summary>
            /// Port 0 lets the listener take any free loopback port; Port reads back the one
            /// assigned.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            public NetworkStream Stream;

            public RawController()
            {
                _listener.Start();
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            public void Accept()
            {
                // Blocks until the client under test connects, then sends the opening frame, after
                // which the tests wait for the client to report Connected.
                Stream = _listener.AcceptTcpClient().GetStream();
                Send("\u0001<connect controller>\u0002");
            }

            public void Send(string text) => Stream.Write(Encoding.ASCII.GetBytes(text));

            /// <summary>
            /// Appends ASCII chunks until the collected text contains end and returns all of it,
            /// which may run past end. Each Read waits at most five seconds, and a timeout throws
            /// an IOException that fails the test.
            /// </summary>
            public string ReadUntil(string end)
            {
                var text = new StringBuilder();
                var buffer = new byte[8192];
                Stream.ReadTimeout = 5000;
                while (!text.ToString().Contains(end))
                    text.Append(Encoding.ASCII.GetString(buffer, 0, Stream.Read(buffer, 0, buffer.Length)));
                return text.ToString();
            }

            public void Dispose() => _listener.Stop();
        }

        class HeaderClient : ControllerClient
        {
            public HeaderClient(int port) : base("127.0.0.1", new[] { port }, Encoding.ASCII, false)
            {
                SendHeaders = true;
            }
        }

        [Fact]
        public void Frames_carry_the_operation_header_and_long_messages_go_in_parts()
        {
            using var controller = new RawController();
            var client = new HeaderClient(controller.Port);
            controller.Accept();
            ControllerLink.Until(() => client.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected);

            client.WriteMessage("d_obj 101");
            Assert.Matches("^\u0007oid [^\u0001]*\u0001d_obj 101\u0002$", controller.ReadUntil("d_obj 101\u0002"));

            // A 3702-character message must arrive in two frames, each starting Messagepart i/2.
            // The second frame carries a 36-character id of hex digits and hyphens before the tail
            // yz.
            client.WriteMessage(new string('x', 3700) + "yz");
            var bodies = controller.ReadUntil("yz\u0002").Split('\u0001').Skip(1).Select(p => p.Substring(0, p.IndexOf('\u0002'))).ToList();
            Assert.Equal(2, bodies.Count);
            Assert.StartsWith("Messagepart 1/2 ", bodies[0]);
            Assert.Matches("^Messagepart 2/2 [0-9a-f-]{36} yz$", bodies[1]);
            client.Dispose();
        }

        [Fact]
        public void A_frame_after_noise_and_a_header_updates_the_object_it_names()
        {
            using var controller = new RawController();
            var client = new ControllerClient("127.0.0.1", new[] { controller.Port }, Encoding.ASCII, false);
            // The repository's send callback writes through the same client, so any request it
            // makes goes to the raw controller.
            var repository = new ControllerObjectsRepository(s => { client.WriteMessage(s); return Task.CompletedTask; }, false);
            client.Objects = repository;
            var modus = new RoomLightModus(101);
            repository.RegisterObject(modus);
            controller.Accept();
            ControllerLink.Until(() => client.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected);

            controller.Send("noise\u0007oid 42\u0001SSN 101 LivingRoomLightModus 23 1 0 4.0\u0002\u0006debug\u0002");

            ControllerLink.Until(() => modus.ImmediateStatus == RoomLightModusType.Night);
            client.Dispose();
        }

        [Fact]
        public void A_command_comes_back_as_the_new_state_of_the_subscribed_object()
        {
            using var link = new ControllerLink();
            var modus = link.Subscribe<RoomLightModus>(101);
            Assert.Equal(RoomLightModusType.Normal, modus.ImmediateStatus);

            modus.NightAsync().Wait();

            ControllerLink.Until(() => modus.ImmediateStatus == RoomLightModusType.Night);
            // Received holds the lines the server got, so besides the state coming back this
            // checks the command went out as x_act 2005.
            Assert.Contains("x_act 2005", link.Server.Received);
        }

        [Fact]
        public void An_alarm_going_off_and_back_raises_triggered_and_cancelled()
        {
            using var link = new ControllerLink();
            AlarmEventArgs triggered = null, cancelled = null;
            link.Client.AlarmTriggered += (s, e) => triggered = e;
            link.Client.AlarmCancelled += (s, e) => cancelled = e;
            var alarm = link.Subscribe<Alarm>(1501);
            // data is the server's own record of object 1501; changing its first value and pushing
            // it sends the new state to subscribers.
            var data = link.Server.Data.Objects.Single(o => o.Id == 1501);

            data.Values[0] = "7";
            link.Server.PushAsync(data).Wait();
            // Waiting for triggered before resetting makes sure the client saw the non-zero value
            // before the zero one.
            ControllerLink.Until(() => triggered != null);
            data.Values[0] = "0";
            link.Server.PushAsync(data).Wait();

            ControllerLink.Until(() => cancelled != null);
            Assert.Same(alarm, triggered.Alarm);
            Assert.Equal(AlarmStateCodes.Inactive, alarm.Status);
        }

        /// <summary>
        /// The traffic server ports are fixed in TrafficServerClient, so runs on this machine take
        /// them one at a time.
        /// </summary>
        static void WithTrafficServer(bool paid, Action<ControllerServer, TrafficServerClient> test)
        {
            // The named mutex is shared by every process on the machine, so parallel test runs
            // wait here too; the finally releases it even if the test throws.
            using var mutex = new Mutex(false, "evnerex-standin-traffic-server");
            mutex.WaitOne();
            try
            {
                // The handshake is later checked against ProjectData.Global.Token, so the global
                // token and project are set before the client is created.
                var (token, project) = ControllerLink.LoadProjectAsync().GetAwaiter().GetResult();
                ProjectData.Global.Token = token;
                ProjectData.Global.Project = project;
                // Only the traffic port is opened, with a TLS certificate for localhost and no
                // controller ports.
                using var server = ControllerServer.Start("localhost", ControllerLink.DataDirectory, CertificateStore.GetOrCreate("localhost").Certificate, new int[0], new[] { 3428 });
                // paid decides whether the server treats the subscription as paid, which the
                // refusal test turns off.
                server.IsBillingPaid = () => paid;
                var client = new TrafficServerClient("localhost");
                try
                {
                    test(server, client);
                }
                finally
                {
                    // Teardown order is client first, then the server as its using scope closes,
                    // then the mutex.
                    client.Dispose();
                }
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        [Fact]
        public void Traffic_server_login_over_tls_announces_the_controller()
        {
            WithTrafficServer(true, (server, client) =>
            {
                string announcement = null;
                client.ConnectionAnnouncement += (s, e) => announcement = e.ControllerMessage.Value;

                // Waiting for both the announcement and unicode on means the handshake has
                // finished before it is inspected.
                ControllerLink.Until(() => announcement != null && server.Received.Contains("unicode on"));

                Assert.Equal("ahc connected", announcement);
                // Received[0] is the first thing the server got, the login handshake.
                var handshake = server.Received[0];
                Assert.Contains($"<tokenId>{ProjectData.Global.Token.Id}</tokenId><secret>{ProjectData.Global.Token.Secret}</secret>", handshake);
                Assert.Contains("<mac>02:00:00:00:00:01</mac><dev>WEB</dev>", handshake);
            });
        }

        [Fact]
        public void Traffic_server_refuses_while_the_subscription_is_unpaid()
        {
            SubscriptionExpiredEventArgs expired = null;
            SubscriptionExpiredEventHandler handler = (s, e) => expired = e;
            // The handler sits on a global event, so finally removes it to keep it from firing in
            // later tests.
            ProjectData.Global.SubscriptionExpired += handler;
            try
            {
                WithTrafficServer(false, (server, client) =>
                {
                    ControllerLink.Until(() => expired != null);
                    Assert.True(expired.IsSubscriptionExpired);
                    // With billing unpaid the client must not end up Connected.
                    Assert.NotEqual(ControllerClient.ControllerClientConnectionState.Connected, client.ConnectionState);
                });
            }
            finally
            {
                ProjectData.Global.SubscriptionExpired -= handler;
            }
        }

        [Fact]
        public void Traffic_server_pushes_events_and_alarms()
        {
            WithTrafficServer(true, (server, client) =>
            {
                EventReceivedEventArgs received = null;
                AlarmReceivedEventArgs alarm = null;
                client.EventReceived += (s, e) => received = e;
                client.AlarmReceived += (s, e) => alarm = e;
                // Pushes are sent only after the handshake has finished, so the client is
                // listening for them.
                ControllerLink.Until(() => client.ConnectionState == ControllerClient.ControllerClientConnectionState.Connected && server.Received.Contains("unicode on"));
                var alarmId = Guid.NewGuid();

                server.PushEventAsync(new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc), "Back door", "The back door was opened").Wait();
                server.PushAlarmAsync((int)GuidType.Alarm, alarmId, (int)AlarmTypeCodes.GeneralAlarm, (int)AlarmStateCodes.Active).Wait();

                ControllerLink.Until(() => received != null && alarm != null);
                // Compared in UTC, so a timestamp the client reports in local time still matches.
                Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc), received.Timestamp.ToUniversalTime());
                Assert.Equal("Back door", received.Subject);
                Assert.Equal("The back door was opened", received.Text);
                Assert.Equal(alarmId, alarm.Guid);
                Assert.Equal(AlarmStateCodes.Active, alarm.Status);
            });
        }
    }
}
