/*
 * Connects to the traffic server over the ControllerClient transport and logs in with an XML-like
 * handshake. It turns the text lines it receives into events, alarms, project and zone
 * notifications and reconnect requests. ParseMessageAsync matches each upper-cased line against
 * known keywords and hands the work to ProjectData.Global or to its own events. It then passes the
 * message on to the base class. Start arms a ping timeout that each pong re-arms and Disconnect
 * disarms. Outgoing telemetry, device state and RPC replies are sent as a keyword followed by
 * Base64-encoded JSON.
 */
using Veltelio.UnityWebService.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Veltelio.Util;
using Newtonsoft.Json;
using Veltelio.ControllerLogger;
using System.Net;
using System.Net.Http.Headers;

namespace Veltelio
{
    public class TrafficServerClient : ControllerClient, IControllerClient
    {
        /// <summary>
        /// Optional device coordinates, written as the nested position of a device_state_changed
        /// message; any axis may be null.
        /// </summary>
        public class Position
        {
            public double? X { get; }
            public double? Y { get; }
            public double? Z { get; }

            public Position(double? x, double? y, double? z)
            {
                X = x;
                Y = y;
                Z = z;
            }
        }

        /// <summary>
        /// The health-care flag chooses both the port list and the handshake. Only the health-care
        /// handshake uses the token argument; the other one reads the token and project from
        /// ProjectData.Global, so those must be set before construction. WriteTelemetry is
        /// registered as the Telemetry channel.
        /// </summary>
        public TrafficServerClient(
            string trafficServerHostAddress, 
            bool useTls = true,
            bool isHealthCare = false, 
            Token token = null, 
            Guid? zoneId = null,
            IControllerLogger controllerLogger = null) : base(
            trafficServerHostAddress,
            isHealthCare ? _healthCarePorts : _ports,
            _utf8,
            useTls,
            controllerLogger
            )
        {
            SendHeaders = true;
            Handshake = isHealthCare ? BuildHeathCareHandshake(token) : BuildHandshake(ProjectData.Global.Token, ProjectData.Global.Project, zoneId);
            Telemetry.SetChannel(WriteTelemetry);
        }

        /// <summary>
        /// Builds the login fragment: token id and secret, the controller MAC when the project has
        /// one, fixed dev and devType tags, a feet tag and, if given, a zone tag. With a zone it
        /// ends
        /// "&lt;devType&gt;EMIL&lt;/devType&gt;&lt;feet&gt;16&lt;/feet&gt;&lt;zoneId&gt;…&lt;/zoneId&gt;".
        /// </summary>
        protected static string BuildHandshake(Token token, Project project, Guid? zoneId = null)
        {
            string secret = token.Secret;

            // A null string interpolates as empty, so the mac tag is left out whenever the
            // controller or its address is missing.
            string mac = project.Controller?.MacAddress != null
                ? "<mac>" + project.Controller.MacAddress + "</mac>"
                : null;

            // Normal handshake
            string handshake = $"<tokenId>{token.Id}</tokenId><secret>{secret}</secret>{mac}<dev>WEB</dev><devType>EMIL</devType>";

            // Optional feet attribute
            handshake += "<feet>" + 16.ToInvariantString() + "</feet>";

            if (zoneId != null)
            {
                handshake += $"<zoneId>{zoneId}</zoneId>";
            }

            return handshake;
        }

        /// <summary>
        /// Same shape as BuildHandshake, but dev is HEALTHCARE and comes first, and there is no MAC
        /// or zone tag.
        /// </summary>
        protected static string BuildHeathCareHandshake(Token token)
        {
            string secret = token.Secret;

            // Normal handshake
            string handshake = $"<dev>HEALTHCARE</dev><tokenId>{token.Id}</tokenId><secret>{secret}</secret><devType>EMIL</devType>";

            // Optional feet attribute
            handshake += "<feet>" + 16.ToInvariantString() + "</feet>";

            return handshake;
        }

        /// <summary>
        /// Port candidates handed to the base class; every entry of the health-care list also
        /// appears here.
        /// </summary>
        private static readonly int[] _ports = { 3428, 81, 82, 110, 3429, 3430, 3431, 3432 };

        private static readonly int[] _healthCarePorts = { 3428, 3429, 3430, 3431, 3432 };

        public int Port { get; protected set; }

        public Guid? ControllerId { get; protected set; }

        public DateTime? ControllerLicenseExpireTimeLocal { get; protected set; }

        /// <summary>
        /// Null until GetEventsAsync runs, and set back to null by every incoming event to mark the
        /// cache stale.
        /// </summary>
        protected List<Event> CachedEvents;

        /// <summary>
        /// Fetches the project's events for the global token and project, then replaces the cache
        /// with a copy of the list.
        /// </summary>
        public async Task<IEnumerable<Event>> GetEventsAsync(CancellationToken cancellationToken)
        {
            List<Event> valuesFromServer = await ProjectData.WebClient.GetProjectEventsAsync(ProjectData.Global.Token, ProjectData.Global.Project, cancellationToken);

            CachedEvents = valuesFromServer.ToList();

            return CachedEvents;
        }

        /// <summary>
        /// Never fetches, so callers get null when nothing is cached; GetEventsAsync refills the
        /// cache.
        /// </summary>
        public IEnumerable<Event> GetCachedEvents()
        {
            return CachedEvents;
        }

        public Task<IEnumerable<Event>> GetEventsAsync()
        {
            return GetEventsAsync(CancellationToken.None);
        }

        /// <summary>
        /// Asks the token's host for the GUI and project selected for this client. The
        /// Authorization header uses the scheme "Token" with the Base64 of "id:secret"; for
        /// example, id "a" and secret "b" give "Token YTpi".
        /// </summary>
        public async Task<GuiSelection> GetGuiSelectionAsync(Token token)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                String tokenSecret = token.Id + ":" + token.Secret;

                byte[] tokenSecretBytes = Encoding.UTF8.GetBytes(tokenSecret);

                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", Convert.ToBase64String(tokenSecretBytes));

                var response = await httpClient.GetAsync("https://" + token.Hostname + "clients/self/guiselection");

                ApiGuiSelection deserialized = JsonConvert.DeserializeObject<ApiGuiSelection>(await response.Content.ReadAsStringAsync());

                return new GuiSelection(deserialized.GuiId, deserialized.ProjectId);
            }
        }

        /// <summary>
        /// Target of the JSON body; Newtonsoft matches the property names without regard to case.
        /// </summary>
        private class ApiGuiSelection
        {
            public Guid GuiId { get; set; }
            public Guid ProjectId { get; set; }
        }

        public event EventReceivedEventHandler EventReceived;
        public event AlarmReceivedEventHandler AlarmReceived;

        /// <summary>
        /// Raises AlarmReceived with this client as sender; nothing happens when no one has
        /// subscribed.
        /// </summary>
        protected virtual void OnAlarmReceived(GuidType guidType, Guid guid, AlarmTypeCodes alarmCode, AlarmStateCodes status)
        {
            this.AlarmReceived?.Invoke(this, new AlarmReceivedEventArgs(guidType, guid, alarmCode, status));
        }

        /// <summary>
        /// Answers every server RPC with a NotImplemented error naming the function, then logs a
        /// warning; the parameter string is not read. Subclasses can override this to handle calls.
        /// </summary>
        protected virtual void OnRpcReceived(string functionContextId, string functionIdentifier, string base64ParameterString)
        {
            var rpcErrorResponse = new RpcErrorResponse
            {
                StatusCode = HttpStatusCode.NotImplemented,
                Message = "RPC " + functionIdentifier + " from Trafic server not supported in client"
            };

            // The reply carries the same context id the call arrived with.
            var responseString = BuildResponse(functionContextId, nameof(RpcErrorResponse), rpcErrorResponse);

            WriteMessage(responseString);

            ControllerLogger?.LogWarning("RPC " + functionIdentifier + " from Trafic server not supported in client");
        }

        protected virtual void OnEventReceived(DateTime timestamp, string subject, string text)
        {
            // The cache is cleared before handlers run, so a handler that calls GetCachedEvents
            // gets null rather than the old list.
            CachedEvents = null;

            this.EventReceived?.Invoke(this, new EventReceivedEventArgs(timestamp, subject, text));
        }

        /// <summary>
        /// Produces "RPC-response &lt;contextId&gt; &lt;responseName&gt; &lt;Base64 of UTF-8
        /// JSON&gt;", with single spaces between the parts.
        /// </summary>
        internal static string BuildResponse(string functionContextId, string responseName, object responseObject)
        {
            return "RPC-response " + functionContextId + " " + responseName + " " + Base64Encode(JsonConvert.SerializeObject(responseObject));
        }

        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        internal static readonly Encoding _utf8 = Encoding.UTF8;

        /// <summary>
        /// Epochs for &lt;t&gt; timestamps in DB:EVENT lines: the first has Unspecified kind and is
        /// used for local-clock values; the second is UTC.
        /// </summary>
        private static System.DateTime _nineteenEighty = new System.DateTime(1980, 1, 1);
        private static System.DateTime _nineteenEightyUtc = new System.DateTime(1980, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Only ReceivedValue records are inspected here, and every record then goes to the base
        /// implementation. Keywords are matched on an upper-cased copy, while DB:EVENT, ALARM and
        /// RPC parse the original text so their fields keep their case.
        /// </summary>
        protected override async Task ParseMessageAsync(ControllerMessage message)
        {
            // Keeps the message's operation id as the current operation context until the method
            // ends, including the awaited base call.
            using var op = new Util.OperationContext.DisposableOperationId(message.Header.OperationId);

            if (message.Type == ControllerMessage.RecordType.ReceivedValue)
            {
                ControllerLogger?.LogDebug("T <<<<< " + message.Value);

                var inputUpper = message.Value.ToUpperInvariant();

                switch (inputUpper)
                {
                    // Reply to the server greeting: request Unicode. The server's later "UNICODE
                    // ON" is what switches the encoding.
                    case "WELCOME":
                        WriteMessage("unicode on");
                        break;

                    case "UNICODE ON":
                        Encoding = _utf8;
                        break;

                    default:
                        {
                            if (inputUpper.StartsWith("LOGIN-TO "))
                            {
                                // Tokens after the prefix are controller id, status word and
                                // optional extras. They come from the upper-cased text, so ids and
                                // host names arrive upper-cased.
                                string[] tokens = inputUpper.Substring("LOGIN-TO ".Length).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                // A line with no status word is ignored, and so is any status word
                                // not listed below.
                                if (1 < tokens.Length)
                                {
                                    switch (tokens[1])
                                    {
                                        case "OFFLINE":
                                            // The optional third token is the number of seconds
                                            // offline; when missing or not a number it stays 0.
                                            // For example, "LOGIN-TO C1 OFFLINE 120" reports the
                                            // controller offline since two minutes before now.
                                            int t = 0;

                                            if (2 < tokens.Length)
                                            {
                                                tokens[2].TryParseInvariantInt(out t);
                                            }

                                            await OnConnectionProblem(TimeSpan.FromMinutes(1), new Exception("Controller " + tokens[0] + " offline since " + DateTime.UtcNow.AddSeconds(-t).ToMilitaryDateTime()));
                                            break;

                                        case "GOTO":
                                            // Redirect: switches Host to the third token, then
                                            // reports a problem with one second instead of the
                                            // usual minute.
                                            Host = tokens[2];

                                            await OnConnectionProblem(TimeSpan.FromSeconds(1));

                                            break;
                                        case "BAD-KARMA":
                                            await OnConnectionProblem(TimeSpan.FromMinutes(1));

                                            break;

                                        case "INVALID-TOKEN":
                                            // An invalid token waits ten minutes, longer than any
                                            // other refusal.
                                            await OnConnectionProblem(TimeSpan.FromMinutes(10));

                                            break;

                                        case "UNKNOWN":
                                            await OnConnectionProblem(TimeSpan.FromMinutes(1));

                                            break;

                                        case "INSUFFICIENT-ACCESS":
                                            await OnConnectionProblem(TimeSpan.FromMinutes(1));

                                            break;

                                        case "SUBSCRIPTION-EXPIRED":
                                            // Signals the expired subscription for this controller
                                            // before backing off.
                                            SubscriptionExpiredEventArgs subscriptionExpiredEventArgs = new SubscriptionExpiredEventArgs(true, tokens[0]);
                                            ProjectData.Global.SignalSubscriptionExpired(subscriptionExpiredEventArgs);
                                            await OnConnectionProblem(TimeSpan.FromMinutes(1));

                                            break;

                                        case "INVALID-CREDENTIALS":
                                            await OnConnectionProblem(TimeSpan.FromMinutes(1));

                                            break;

                                        case "NOT-AN-ADMIN":
                                            await OnConnectionProblem(TimeSpan.FromMinutes(1));

                                            break;

                                        case "FAILED":
                                            // Everything after the status word becomes the
                                            // exception text; "LOGIN-TO C1 FAILED NO ROUTE" gives
                                            // "NO ROUTE".
                                            string why = string.Join(" ", tokens.Skip(2));

                                            await OnConnectionProblem(TimeSpan.FromMinutes(1), new Exception(why));

                                            break;
                                    }
                                }
                            }
                            else if (inputUpper.StartsWith("DB:EVENT,", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // One entry per field: a string for a quoted field, a DateTime for
                                // a parsed <t> value, and null for anything else.
                                var passedTokens = new List<object>();

                                int startIndex = "DB:EVENT,".Length;
                                while (startIndex < message.Value.Length)
                                {
                                    // A quoted field runs to the first quote that is followed by a
                                    // comma or ends the line, so other quotes inside the text
                                    // survive. With no such quote, the field runs to the end of
                                    // the line.
                                    if (message.Value[startIndex] == '\'')
                                    {
                                        startIndex++;

                                        int endIndex = startIndex;

                                        while (endIndex < message.Value.Length)
                                        {
                                            if (message.Value[endIndex] == '\'' && (endIndex + 1 >= message.Value.Length || message.Value[endIndex + 1] == ','))
                                            {
                                                break;
                                            }

                                            ++endIndex;
                                        }

                                        passedTokens.Add(message.Value.Substring(startIndex, endIndex - startIndex));

                                        // Skips the closing quote and the comma after it.
                                        startIndex = endIndex + 2;
                                    }
                                    else
                                    {
                                        // An unquoted field runs to the next comma or to the end
                                        // of the line.
                                        int comma = message.Value.IndexOf(',', startIndex);

                                        string token = message.Value.Substring(startIndex, (comma != -1 ? comma : message.Value.Length) - startIndex);

                                        if (token.StartsWith("<t>"))
                                        {
                                            // "<t>U" values are seconds since 1980-01-01 UTC,
                                            // converted to local time; "<t>U60" is 00:01 UTC on
                                            // that day. Plain "<t>" values are added to the
                                            // Unspecified-kind epoch. Numbers that don't parse
                                            // give null.
                                            if (3 < token.Length && token[3] == 'U')
                                            {
                                                if (long.TryParse(token.Substring(4), NumberStyles.Integer, CultureInfo.InvariantCulture, out var tIntUtc))
                                                {
                                                    passedTokens.Add(_nineteenEightyUtc.AddSeconds(tIntUtc).ToLocalTime());
                                                }
                                                else
                                                {
                                                    passedTokens.Add(null);
                                                }
                                            }
                                            else
                                            {
                                                if (long.TryParse(token.Substring(3), NumberStyles.Integer, CultureInfo.InvariantCulture, out var tInt))
                                                {
                                                    passedTokens.Add(_nineteenEighty.AddSeconds(tInt));
                                                }
                                                else
                                                {
                                                    passedTokens.Add(null);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            passedTokens.Add(null);
                                        }

                                        if (comma == -1)
                                        {
                                            break;
                                        }

                                        startIndex = comma + 1;
                                    }
                                }

                                // Fires only for a timestamp, a subject and a text in the first
                                // three fields; extra fields are ignored.
                                // "DB:EVENT,<t>U60,'Door','Opened'" raises subject Door and text
                                // Opened.
                                if (passedTokens.Count >= 3 && passedTokens[0] is DateTime && passedTokens[1] is string && passedTokens[2] is string)
                                {
                                    OnEventReceived((DateTime)passedTokens[0], (string)passedTokens[1], (string)passedTokens[2]);
                                }
                            }
                            else if (inputUpper.StartsWith("PROJECT_MODIFIED ", StringComparison.InvariantCultureIgnoreCase))
                            {
                                ProfileErrorReported = false;

                                // Splits into at most three parts, so the timestamp part keeps any
                                // spaces it contains.
                                string[] tokens = inputUpper.Split(new[] { ' ' }, 3);

                                if (Guid.TryParse(tokens[1], out var projectId) && DateTime.TryParse(tokens[2], out var projectModifiedUtc))
                                {
                                    // A time parsed with an offset or Z gets a non-Unspecified
                                    // kind and is normalized to UTC; a time without one is kept as
                                    // written.
                                    if(projectModifiedUtc.Kind != DateTimeKind.Unspecified)
                                    {
                                        projectModifiedUtc = projectModifiedUtc.ToUniversalTime();
                                    }

                                    var previousTimestamp = ProjectData.Global.ProjectModifiedTimestamp;

                                    // Compared at whole-second resolution, so a notice within the
                                    // same second as the stored timestamp changes nothing.
                                    if (projectModifiedUtc.Ticks / TimeSpan.TicksPerSecond != previousTimestamp.Ticks / TimeSpan.TicksPerSecond)
                                    {
                                        // Notices about other projects are dropped.
                                        if (projectId == ProjectData.Global.Project?.Id)
                                        {
                                            // The new timestamp is stored before the rehash
                                            // starts, and the event args carry the previous one.
                                            ProjectData.Global.ProjectModifiedTimestamp = projectModifiedUtc;

                                            var modifiedArgs = new ProjectModifiedEventArgs(previousTimestamp, message.Header.OperationId);

                                            async void action()
                                            {
                                                await ProjectData.Global.RehashAsync(modifiedArgs);
                                            }

                                            // The rehash runs in the background, so parsing does
                                            // not wait for it.
                                            AsyncHelper.RunBackgroundTask(action);
                                        }
                                    }
                                }
                            }
                            else if (inputUpper.StartsWith("restored_finished", StringComparison.InvariantCultureIgnoreCase))
                            {
                                void action()
                                {
                                    // Starts a full profile refresh; the returned task is not
                                    // awaited.
                                    ProjectData.Global.NewProfileAsync(message, RefreshIntent.All).ConfigureAwait(false);
                                }

                                AsyncHelper.RunBackgroundTask(action);
                            }
                            else if (inputUpper.StartsWith("CLIENT_DEVICE_CONFIG_MODIFIED", StringComparison.InvariantCultureIgnoreCase))
                            {
                                ProjectData.Global.SignalClientDeviceConfigModified(message.Header.OperationId);
                            }
                            else if (inputUpper.StartsWith("ZONE_MODIFIED", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Expects zone id, last-modified time and zone number after the
                                // keyword. A value that fails to parse stays at Guid.Empty,
                                // DateTime.MinValue or 0.
                                var tokens = inputUpper.Split(' ');

                                var zoneId = Guid.Empty;

                                Guid.TryParse(tokens[1], out zoneId);
                                DateTime.TryParse(tokens[2], out var lastModified);
                                int.TryParse(tokens[3], out var zoneNumber);

                                ProjectData.Global.SignalClientDeviceZoneModified(new ZoneModifiedEventArgs(zoneId, zoneNumber, lastModified, message.Header.OperationId));
                            }
                            else if (inputUpper.StartsWith("ALARM ", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Repeated spaces are dropped, so "ALARM 1  <guid> 5 0" still
                                // yields four tokens.
                                var tokens = message.Value.Substring("ALARM ".Length)
                                                          .Split(' ', StringSplitOptions.None)
                                                          .Where(p => !String.IsNullOrWhiteSpace(p))
                                                          .ToList();

                                // All four tokens must parse, and the integers are cast directly
                                // to the enum types.
                                if (tokens.Count >= 4 &&
                                    tokens[0].TryParseInvariantInt(out var guidTypeCode) &&
                                    Guid.TryParse(tokens[1], out var guid) &&
                                    tokens[2].TryParseInvariantInt(out var alarmTypeCode) &&
                                    tokens[3].TryParseInvariantInt(out var alarmStateCode))
                                {
                                    OnAlarmReceived((GuidType)guidTypeCode, guid, (AlarmTypeCodes)alarmTypeCode, (AlarmStateCodes)alarmStateCode);
                                }
                            }
                            else if (inputUpper.StartsWith("RPC ", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Expected layout is "RPC <contextId> <function> <base64
                                // parameters>", split on single spaces.
                                var tokens = message.Value.Split(' ').ToList();

                                var functionContextId = tokens[1];

                                var functionIdentifier = tokens[2];

                                var base64ParameterString = tokens[3];

                                OnRpcReceived(functionContextId, functionIdentifier, base64ParameterString);
                            }
                            else if (inputUpper.StartsWith(nameof(EventModel.NudgeEventChangedNotification).ToUpper(), StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The whole line becomes the event text, stamped with the current
                                // local time, under a subject made of the keyword and the
                                // operation id.
                                OnEventReceived(DateTime.Now, nameof(EventModel.NudgeEventChangedNotification) + ' ' + message.Header.OperationId, message.Value);
                            }

                            break;
                        }
                }
            }

            await base.ParseMessageAsync(message).ConfigureAwait(false);
        }

        public async Task<GetControllerFirmwareResponse> GetFirmwareAsync(string controllerIdentifier)
        {
            // Creates a new WebClient for each call, pointed at the global token's host.
            var wc = new WebClient(hostAddress: ProjectData.Global.Token.Hostname, logger: ProjectData.Logger);
            
            return await wc.GetFirmwareAsync(ProjectData.Global.Token, controllerIdentifier);
        }

        public async Task<GetControllerDetailsResponse> GetControllerDetailsAsync(string controllerIdentifier)
        {
            var wc = new WebClient(hostAddress: ProjectData.Global.Token.Hostname, logger: ProjectData.Logger);

            return await wc.GetControllerDetailsAsync(ProjectData.Global.Token, controllerIdentifier);
        }

        private Timer _pingTimeout = null;

        protected override string GetPingMessage()
        {
            return "GIMME PONG " + PingGuid;
        }

        protected override void Start()
        {
            base.Start();

            if(_pingTimeout == null)
            {
                // Created with no due time or period, so it fires only after ResetPingTimer arms
                // it. The timer is set up once per client; the PingReply subscription on each Start.
                _pingTimeout = new Timer(async (state) =>
                {
                    await OnConnectionProblem(TimeSpan.Zero, new Exception("Ping Timeout!"));
                });
            }

            // Removing before adding keeps exactly one subscription when Start runs more than
            // once.
            PingReply -= ResetPingTimer;
            PingReply += ResetPingTimer;

            // Arms the timeout at once, so the first pong must arrive within two ping periods.
            ResetPingTimer(TimeSpan.Zero);
        }

        /// <summary>
        /// Arms the ping timeout: with no pong within two ping periods (plus the last latency) the
        /// connection counts as lost.
        /// </summary>
        private void ResetPingTimer(TimeSpan latency)
        {
            // With PingPeriod 30 s and latency 0.2 s, the timer fires once after 60.2 s unless
            // another pong resets it first. The infinite period stops it from repeating on its
            // own.
            _pingTimeout?.Change(PingPeriod + PingPeriod + latency, Timeout.InfiniteTimeSpan);
        }

        public override void Disconnect()
        {
            base.Disconnect();

            // Stops the timer without disposing it, so a later Start can re-arm it; the pong
            // handler is unsubscribed as well.
            _pingTimeout?.Change(-1, -1);

            PingReply -= ResetPingTimer;
        }

        /// <summary>
        /// Creates the properties dictionary if it is absent, adds the device UTC time and local
        /// IP, then sends "telemetry " plus the Base64 of the JSON. Dictionary.Add throws if either
        /// key is already present, so the same Telemetry object can't be sent twice through here.
        /// </summary>
        public void WriteTelemetry(Telemetry telemetry)
        {
            if(telemetry.Properties == null)
            {
                telemetry.Properties = new Dictionary<string, string>();
            }

            telemetry.Properties.Add("Device time utc", DateTime.UtcNow.ToString());
            telemetry.Properties.Add("Local Ip Address", IpHelper.GetLocalIpAddress());

            WriteMessage("telemetry " + Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(telemetry))));
        }

        /// <summary>
        /// Sends "device_state_changed " plus Base64 JSON holding the device id, current UTC time,
        /// battery and signal values, and a location with zone id and position; null arguments
        /// serialize as JSON null.
        /// </summary>
        public async Task WriteDeviceStateChangedAsync(Guid deviceId, int? batteryLevel, int? signalStrength, Guid? zoneId = null, Position position = null)
        {
            // Yields first, so the caller resumes before the message is written.
            await Task.Yield();

            WriteMessage("device_state_changed " + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new {
                    device_id = deviceId,
                    time = DateTime.UtcNow,
                    battery_level = batteryLevel,
                    signal_strength = signalStrength,
                    location = new {
                        zone_id = zoneId,
                        position = position
                    }
                }))));
        }
    }
}
