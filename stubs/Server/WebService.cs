// Stand-in for the vendor web service (HTTPS, https://{host}/api/v1/...): tokens, users, sites,
// clients (configuration, the panel's SIP device, its door opener), projects (zones, functions, devices, tiles, controllers), events, files, setup,
// invitations, licence/subscription/trial and controllers. It serves one home from Data/home.json,
// keeps in memory what is PUT or POSTed, and answers with its own certificate, made for the host
// it is given (see CertificateStore). Billing answers unpaid and the trial refuses unless a test
// calls SetBillingPaid / SetTrialAllowed.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
    public class WebService : IDisposable
    {
        private readonly JObject _data;
        private readonly object _lock = new object();
        private readonly ConcurrentDictionary<Guid, (string Secret, JObject User)> _tokens = new ConcurrentDictionary<Guid, (string, JObject)>();
        private WebApplication _app;
        private bool _billingPaid;
        private bool _trialAllowed;

        private WebService(JObject data)
        {
            _data = data;
        }

        /// <summary>The host name with the port, as a person types it in the login field.</summary>
        public string Host { get; private set; }

        /// <summary>The PEM file of the service's certificate (point SSL_CERT_FILE at it).</summary>
        public string CertificateFile { get; private set; }

        /// <summary>
        /// Starts the service on "name[:port]" (port 443 when none is given, a free one for 0),
        /// with the data of dataDir/home.json.
        /// </summary>
        public static WebService Start(string host, string dataDir)
        {
            var parts = host.Split(':');
            var name = parts[0];
            var port = parts.Length > 1 ? int.Parse(parts[1]) : 443;
            var service = new WebService(JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "home.json"))));
            var loopback = Dns.GetHostAddresses(name).FirstOrDefault(IPAddress.IsLoopback)
                ?? Dns.GetHostAddresses(name).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            foreach (var controller in service._data["projects"].SelectMany(p => p["Controllers"]).OfType<JObject>())
                if (controller["LocalIp"] == null || controller["LocalIp"].Type == JTokenType.Null)
                    controller["LocalIp"] = loopback.ToString();
            service.Run(name, loopback, port);
            // The weather of the projects is asked from this service's own weather page.
            foreach (var project in service._data["projects"].OfType<JObject>())
                if (project["YrWeatherUrl"] == null || project["YrWeatherUrl"].Type == JTokenType.Null)
                    project["YrWeatherUrl"] = "https://" + service.Host + "/api/v1/server/weather";
            return service;
        }

        public void SetBillingPaid(bool paid) => _billingPaid = paid;

        public void SetTrialAllowed(bool allowed) => _trialAllowed = allowed;

        /// <summary>Told the project's id and new modified time after its rebuild, as the home controller and traffic server are.</summary>
        public Func<Guid, DateTime, Task> ProjectRebuilt { get; set; }

        /// <summary>Whether billing is paid (the traffic server stand-in refuses logins while it is not).</summary>
        public bool BillingPaid => _billingPaid;

        /// <summary>Whether the id and secret are those of a token the service gave out.</summary>
        public bool IsValidToken(string id, string secret) =>
            Guid.TryParse(id, out var tokenId) && _tokens.TryGetValue(tokenId, out var token) && token.Secret == secret;

        public void Dispose() => _app?.StopAsync().GetAwaiter().GetResult();

        /// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM).</summary>
        public void WaitForShutdown() => _app.WaitForShutdown();

        private void Run(string name, IPAddress address, int port)
        {
            var (certificate, file) = CertificateStore.GetOrCreate(name);
            CertificateFile = file;
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(k => k.Listen(address, port, l => l.UseHttps(certificate)));
            _app = builder.Build();
            _app.Run(HandleAsync);
            _app.StartAsync().GetAwaiter().GetResult();
            var bound = new Uri(_app.Urls.First()).Port;
            Host = bound == 443 ? name : name + ":" + bound;
        }

        private async Task HandleAsync(HttpContext context)
        {
            var request = context.Request;
            var path = request.Path.Value.TrimEnd('/');
            string body;
            using (var reader = new StreamReader(request.Body, Encoding.UTF8))
                body = await reader.ReadToEndAsync();
            (int Status, object Body) answer;
            if (!path.StartsWith("/api/v1/", StringComparison.OrdinalIgnoreCase))
                answer = (404, null);
            else if (request.Method == "POST" && path.EndsWith("/opendoor", StringComparison.OrdinalIgnoreCase))
                lock (_lock)
                    answer = OpenDoor(path.Split('/')[^2], request.Headers.Authorization.ToString());
            else
            {
                var route = path.Substring("/api/v1/".Length).Split('/');
                var user = Authenticate(request.Headers.Authorization.ToString(), route[0] == "tokens" && request.Method == "POST");
                if (user == null && route[0] == "server")
                    user = new JObject(); // the service's own documents and directories are public
                if (user == null)
                    answer = (401, new { Message = "Authorization has been denied for this request." });
                else
                    lock (_lock)
                        answer = Answer(request.Method, route, request.Query, string.IsNullOrEmpty(body) ? null : JToken.Parse(body), user);
            }
            context.Response.StatusCode = answer.Status;
            if (answer.Body is byte[] bytes)
            {
                context.Response.ContentType = "image/png";
                await context.Response.Body.WriteAsync(bytes);
            }
            else if (answer.Body is string text)
            {
                context.Response.ContentType = text.StartsWith("<?xml") ? "text/xml" : "text/html";
                await context.Response.WriteAsync(text);
            }
            else if (answer.Body != null)
            {
                context.Response.ContentType = "application/json";
                await context.Response.WriteAsync(JsonConvert.SerializeObject(answer.Body));
            }
        }

        /// <summary>
        /// Basic "[site/][imp|]user:password" for a new token, "Token id:secret" for the rest;
        /// null when the credentials are wrong.
        /// </summary>
        private JObject Authenticate(string header, bool basic)
        {
            var space = header.IndexOf(' ');
            if (space < 0)
                return null;
            string decoded;
            try { decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(space + 1))); }
            catch (FormatException) { return null; }
            var colon = decoded.IndexOf(':');
            if (colon < 0)
                return null;
            var (name, secret) = (decoded.Substring(0, colon), decoded.Substring(colon + 1));
            var scheme = header.Substring(0, space);
            if (basic && scheme == "Basic")
            {
                var username = name.Substring(name.IndexOf('/') + 1);
                if (username.Contains('|'))
                    return null; // no one may act as another user here
                lock (_lock)
                    return _data["users"].OfType<JObject>().FirstOrDefault(u =>
                        string.Equals((string)u["Username"], username, StringComparison.OrdinalIgnoreCase) && (string)u["Password"] == secret);
            }
            return !basic && scheme == "Token" && Guid.TryParse(name, out var id) && _tokens.TryGetValue(id, out var token) && token.Secret == secret
                ? token.User : null;
        }

        private (int, object) Answer(string method, string[] route, IQueryCollection query, JToken body, JObject user)
        {
            // Ids (and file names, controller ids or MACs, invitation numbers) stand as "*" in the route's key.
            var key = method + " " + string.Join("/", route.Select((r, i) =>
                i > 0 && (Guid.TryParse(r, out _) || r == "self" || route[i - 1] == "files" || route[i - 1] == "controllers" || route[i - 1] == "invitations") ? "*" : r.ToLowerInvariant()));
            var id = route.Length > 1 && Guid.TryParse(route[1], out var parsed) ? parsed : Guid.Empty;
            var project = route[0] == "projects" ? Project(user, id) : route[0] == "devices" && Guid.TryParse(query["projectid"], out var pid) ? Project(user, pid) : null;
            var zone = route[0] == "zones" ? _data["projects"].SelectMany(p => p["Zones"]).FirstOrDefault(z => (Guid)z["ZoneId"] == id && Project(user, (Guid)z.Parent.Parent.Parent["ProjectId"]) != null) : null;
            if ((route[0] == "projects" || route[0] == "devices") && project == null || route[0] == "zones" && zone == null)
                return (403, new { Message = "No access to the project." });
            switch (key)
            {
                case "POST tokens":
                    var token = (Id: Guid.NewGuid(), Secret: Convert.ToBase64String(Guid.NewGuid().ToByteArray()));
                    _tokens[token.Id] = (token.Secret, user);
                    return (200, new { TokenId = token.Id, TokenSecret = token.Secret });
                case "DELETE tokens/*":
                    return _tokens.TryRemove(id, out _) ? (204, null) : (404, null);
                case "GET sites/*":
                    return (200, new { SiteId = user["SiteId"], Name = user["SiteName"] });
                case "GET users/*":
                    return (200, Without(user, "Password", "Projects", "SiteZones", "Residences", "GuiSelection"));
                case "PUT users/*":
                    foreach (var property in ((JObject)body).Properties().Where(p => p.Value.Type != JTokenType.Null && p.Name != "Password"))
                        user[property.Name] = property.Value;
                    return (204, null);
                case "PUT users/*/password":
                    var change = body is JArray array ? array.First : body;
                    if ((string)(change["CurrentPassword"] ?? change["currentPassword"]) != (string)user["Password"])
                        return (400, new { Message = "The current password is wrong." });
                    user["Password"] = change["NewPassword"] ?? change["newPassword"];
                    return (204, null);
                case "GET users/*/sites/*":
                    return (200, new { SiteId = user["SiteId"], Name = user["SiteName"], Zones = user["SiteZones"] });
                case "GET users/*/projects":
                    var include = ((string)query["include"] ?? "").Split(',');
                    return (200, new { Projects = Projects(user).Select(p => Project(p, include.Contains("guis") ? "Guis" : null, include.Contains("controllers") ? "Controllers" : null)) });
                case "GET users/*/residences":
                    return (200, user["Residences"]);
                case "GET clients/*/guiselection":
                    return user["GuiSelection"] == null ? (204, null) : (200, user["GuiSelection"]);
                case "PUT clients/*/pushnotification":
                    user["PushNotification"] = body;
                    return (204, null);
                case "GET clients/*/configuration":
                    return (200, _data["clientConfiguration"]);
                case "POST clients/*/sipdevice":
                    var sip = (JObject)_data["sipDevice"]?.DeepClone();
                    if (sip == null)
                        return (403, new { Message = "Calling over the internet is not enabled." });
                    sip["SipServerHost"] = Host.Split(':')[0];
                    return (200, sip);
                case "DELETE clients/*/sipdevice":
                    return (204, null);
                case "GET devices":
                    return (200, new { Devices = project["Devices"] });
                case "GET devices/*/images/latest":
                    var camera = Projects(user).SelectMany(p => p["Devices"]).FirstOrDefault(d => (Guid)d["DeviceId"] == id);
                    var snapshot = camera == null ? null : camera.Parent.Parent.Parent["Files"]?[(string)camera["Image"] ?? ""];
                    return snapshot == null ? (404, null) : (200, Convert.FromBase64String((string)snapshot));
                case "GET projects/*":
                    return (200, Project(project, ((string)query["include"] ?? "").Split(',').Select(Include).Where(i => i != null).ToArray()));
                case "GET projects/*/functions":
                    return (200, new { Functions = project["Functions"] });
                case "GET projects/*/events":
                    return (200, project["Events"]);
                case "GET projects/*/files/*":
                    var file = project["Files"]?[route[3]];
                    return file == null ? (404, null) : (200, Convert.FromBase64String((string)file));
                case "GET projects/*/setup":
                    return (200, project["Setup"]);
                case "PUT projects/*/setup":
                    project["Setup"] = body;
                    Modified(project);
                    return (204, null);
                case "PUT projects/*/preferences":
                    project["Preferences"] = body;
                    Modified(project);
                    return (204, null);
                case "GET projects/*/license":
                    return (200, new { LicenseExpireTimeLocal = project["Controllers"].First["LicenseExpireTimeLocal"], Paid = _billingPaid });
                case "GET projects/*/subscriptions/products":
                    return (200, _data["subscriptionProducts"]);
                case "POST projects/*/subscriptions":
                    if (!_billingPaid)
                        return (402, new { Message = "The payment was not made." });
                    project["Controllers"].First["LicenseExpireTimeLocal"] = DateTime.Now.AddYears(1);
                    return (204, null);
                case "POST projects/*/trial":
                    return _trialAllowed ? (204, null) : (403, new { Message = "No trial can be started for this project." });
                case "GET projects/*/invitations":
                case "GET zones/*/invitations":
                    return (200, (project ?? zone)["Invitations"] ?? new JArray());
                case "POST projects/*/invitations":
                case "POST zones/*/invitations":
                    var owner = project ?? zone;
                    if (zone != null) // a residence invitation is asked for with ToEMail and listed with its address in EMail
                        body = new JObject { ["EMail"] = body["ToEMail"], ["Role"] = body["Role"] };
                    body["InvitationId"] = (owner["Invitations"] ?? new JArray()).Select(i => (long)i["InvitationId"]).DefaultIfEmpty(0).Max() + 1;
                    owner["Invitations"] = new JArray(((JArray)owner["Invitations"] ?? new JArray()).Append(body));
                    return (204, null);
                case "DELETE projects/*/invitations/*":
                case "DELETE zones/*/invitations/*":
                    var invitation = (project ?? zone)["Invitations"]?.FirstOrDefault(i => (string)i["InvitationId"] == route[3]);
                    if (invitation == null)
                        return (404, null);
                    invitation.Remove();
                    return (204, null);
                case "GET projects/*/users":
                    // Every user with the project, one row per role that was set (a zone's, or the whole
                    // project's); owner of the whole project when none is set.
                    return (200, new JArray(_data["users"].Where(u => u["Projects"].Any(p => (Guid)p == id)).SelectMany(u =>
                        (project["Roles"]?[(string)u["UserId"]]?["Roles"] ?? new JArray(new JObject { ["Role"] = u["ProjectRole"] ?? 10 })).Select(r => new JObject
                    {
                        ["UserId"] = u["UserId"],
                        ["Name"] = u["Name"],
                        ["ZoneId"] = r["ZoneId"],
                        ["ProjectRole"] = r["Role"],
                        ["EndTimeUtc"] = r["EndTimeUtc"],
                        ["Permissions"] = project["Permissions"]
                    }))));
                case "GET zones/*/residents":
                    return (200, new JArray(_data["users"].Where(u => u["Residences"]?.Any(r => (Guid)r["ZoneId"] == id) == true)
                        .Select(u => new JObject { ["UserId"] = u["UserId"], ["Name"] = u["Name"], ["ResidenceRole"] = u["Residences"].First(r => (Guid)r["ZoneId"] == id)["Role"] ?? 2 })));
                case "DELETE zones/*/residents/*":
                    var residence = _data["users"].FirstOrDefault(u => (string)u["UserId"] == route[3])?["Residences"]?.FirstOrDefault(r => (Guid)r["ZoneId"] == id);
                    if (residence == null)
                        return (404, null);
                    residence.Remove();
                    return (204, null);
                case "PUT projects/*/users/*/roles":
                    project["Roles"] = project["Roles"] ?? new JObject();
                    project["Roles"][route[3]] = body;
                    return (204, null);
                case "GET zones/*/image":
                    var imageFile = zone.Parent.Parent.Parent["Files"]?[(string)zone["DisplayImage"] ?? ""];
                    return imageFile == null ? (404, null) : (200, Convert.FromBase64String((string)imageFile));
                case "GET zones/*":
                    return (200, zone);
                case "POST projects/*/rebuild":
                    Modified(project);
                    project["RebuildAdvice"] = 0;
                    ProjectRebuilt?.Invoke(id, (DateTime)project["LastModifiedTimeUtc"]);
                    return (204, null);
                case "GET projects/*/metrics":
                    return (200, new JArray(project["Metrics"].Select(m => Without((JObject)m, "Samples"))));
                case "GET projects/*/metrics/values":
                    return (200, MetricValues(project, query));
                case "POST controllers/*/firmware/update":
                    var updated = Projects(user).SelectMany(p => p["Controllers"]).FirstOrDefault(c => (string)c["ControllerId"] == route[1]);
                    if (updated == null)
                        return (404, null);
                    // The new firmware is installed at once: the next poll finds the update done.
                    updated["Firmware"]["InstalledVersion"] = updated["Firmware"]["AvailableVersion"];
                    updated["Firmware"]["UpdateAdvice"] = 0;
                    updated["Firmware"]["UpdateState"] = 2;
                    updated["Firmware"]["UploadProgress"] = 100;
                    return (204, null);
                case "GET support/ticketfields":
                    return (200, _data["support"]["TicketFields"]);
                case "POST support/tickets":
                    var tickets = (JArray)(_data["support"]["Tickets"] ?? (_data["support"]["Tickets"] = new JArray()));
                    body["id"] = tickets.Count + 1;
                    body["spam"] = false;
                    tickets.Add(body);
                    return (201, body);
                case "GET server/documentation/privacypolicy":
                case "GET server/documentation/termsofuse":
                    return (200, (string)_data["documents"][route[2].ToLowerInvariant()]);
                case "GET server/weather":
                    return (200, _data["weather"]);
                case "GET server/radiochannels":
                    var search = (string)query["search"];
                    var outlines = _data["radioChannels"].Where(c => search == null || ((string)c["text"]).Contains(search, StringComparison.OrdinalIgnoreCase))
                        .Select(c => $"<outline text=\"{WebUtility.HtmlEncode((string)c["text"])}\" guide_id=\"{c["guide_id"]}\" image=\"{c["image"]}\" />");
                    return (200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><opml version=\"1\"><body>" + string.Concat(outlines) + "</body></opml>");
                case "GET controllers/*":
                case "GET controllers/*/firmware":
                    var controller = Projects(user).SelectMany(p => p["Controllers"]).FirstOrDefault(c => (string)c["ControllerId"] == route[1] || (string)c["MacAddress"] == route[1]);
                    return controller == null ? (404, null) : (200, route.Length == 2 ? controller : controller["Firmware"]);
                default:
                    return (404, new { Message = "No such resource: " + key });
            }
        }

        /// <summary>
        /// The SIP server's door opener, "POST devices/{device}/opendoor" with Basic device:secret:
        /// the panel's SIP device and secret open the door (kept with the time and written out), others get 401.
        /// </summary>
        private (int, object) OpenDoor(string device, string header)
        {
            var sip = _data["sipDevice"];
            var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(sip?["SipDeviceId"] + ":" + sip?["SipDevicePassword"]));
            if (sip == null || device != (string)sip["SipDeviceId"] || header != expected)
                return (401, new { Message = "Authorization has been denied for this request." });
            sip["DoorOpenedTimeUtc"] = DateTime.UtcNow;
            Console.WriteLine($"Door opened by {device} at {DateTime.UtcNow:HH:mm:ss} UTC");
            return (200, null);
        }

        /// <summary>The samples of the asked metrics between from and to, averaged per bucket of the resolution.
        /// The data file's samples are moved by whole days so that the last of them is of today.</summary>
        private static JArray MetricValues(JObject project, IQueryCollection query)
        {
            var ids = ((string)query["metricIds"] ?? "").Split(',');
            var days = DateTime.Today - project["Metrics"].SelectMany(m => m["Samples"]).Max(v => (DateTime)v["TimestampLocal"]).Date;
            var (from, to) = (DateTime.Parse(query["from"]), DateTime.Parse(query["to"]));
            Func<DateTime, DateTime> bucket;
            switch ((string)query["resolution"])
            {
                case "Minute": bucket = t => new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, 0); break;
                case "Hour": bucket = t => new DateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0); break;
                case "Month": bucket = t => new DateTime(t.Year, t.Month, 1); break;
                case "Year": bucket = t => new DateTime(t.Year, 1, 1); break;
                default: bucket = t => t.Date; break;
            }
            return new JArray(project["Metrics"].Where(m => ids.Contains((string)m["MetricId"])).Select(m => new JObject
            {
                ["MetricId"] = m["MetricId"],
                ["Values"] = new JArray(m["Samples"].Select(v => ((DateTime)v["TimestampLocal"] + days, (double)v["AverageValue"]))
                    .Where(v => v.Item1 >= from && v.Item1 <= to).GroupBy(v => bucket(v.Item1)).OrderBy(g => g.Key)
                    .Select(g => new JObject { ["TimestampLocal"] = g.Key, ["AverageValue"] = g.Average(v => v.Item2) }))
            }));
        }

        private static string Include(string name)
        {
            switch (name.Trim().ToLowerInvariant())
            {
                case "zones": return "Zones";
                case "customtiles": return "CustomTiles";
                case "controllers": case "controllers-all": return "Controllers";
                case "address": return "Address";
                case "preferences": return "Preferences";
                case "guis": return "Guis";
                default: return null;
            }
        }

        /// <summary>The project's own fields and the included lists (the rest of the record stays out).</summary>
        private static JObject Project(JToken project, params string[] include)
        {
            var answer = new JObject();
            foreach (var name in new[] { "ProjectId", "Name", "LastModifiedTimeUtc", "ZoneId", "SiteId", "YrWeatherUrl", "Position", "CompatibilityLevel", "Permissions", "RebuildAdvice" }.Concat(include.Where(i => i != null)))
                if (project[name] != null)
                    answer[name] = project[name].DeepClone();
            return answer;
        }

        private JToken[] Projects(JObject user) =>
            _data["projects"].Where(p => user["Projects"]?.Any(id => (Guid)id == (Guid)p["ProjectId"]) == true).ToArray();

        private JObject Project(JObject user, Guid id) => (JObject)Projects(user).FirstOrDefault(p => (Guid)p["ProjectId"] == id);

        private static void Modified(JObject project) => project["LastModifiedTimeUtc"] = DateTime.UtcNow;

        private static JObject Without(JObject record, params string[] names)
        {
            var copy = (JObject)record.DeepClone();
            foreach (var name in names)
                copy.Remove(name);
            return copy;
        }
    }
}
