// Stand-in server: one program that serves one home on this machine, the vendor web service
// (HTTPS, WebService.cs) and the traffic server / home controller line protocol (TCP,
// ControllerServer.cs), from the data files in Data/. Lines typed on its input push what the
// home controller sends by itself (an object's new values, an event, a project change).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // "name[:port]": the web service listens on the port (443 when none is given).
            var host = args.Length > 0 ? args[0] : "localhost";
            var dataDir = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "Data");
            var web = WebService.Start(host, dataDir);
            var name = host.Split(':')[0];
            var controller = ControllerServer.Start(name, dataDir, CertificateStore.GetOrCreate(name).Certificate,
                new[] { ControllerServer.ControllerPort }, ControllerServer.TrafficPorts);
            controller.IsBillingPaid = () => web.BillingPaid;
            controller.IsValidToken = web.IsValidToken;
            web.ProjectRebuilt = controller.PushNewProfileAsync;
            Console.WriteLine($"Stand-in server on {host}; data in {dataDir}. Ctrl+C stops it.");
            Console.WriteLine($"Log in with host {web.Host}; trust its certificate with SSL_CERT_FILE={web.CertificateFile}");
            var projectId = (Guid)JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "home.json")))["projects"][0]["ProjectId"];
            if (Console.IsInputRedirected || tcgetpgrp(0) == getpgrp()) // a terminal is read only in the foreground (else the job stops)
                new Thread(() => ReadPushes(controller, projectId)) { IsBackground = true }.Start();
            web.WaitForShutdown();
        }

        [DllImport("libc")]
        static extern int tcgetpgrp(int fd);

        [DllImport("libc")]
        static extern int getpgrp();

        /// <summary>
        /// Typed lines send what the controller sends by itself: "set ID VALUES" sets an object's
        /// values and pushes it (set 1501 7: the alarm goes off), "event SUBJECT: TEXT" a new event,
        /// "modified" a project change. A closed input (e.g. &lt;/dev/null) ends only this reading.
        /// </summary>
        static void ReadPushes(ControllerServer controller, Guid projectId)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                var obj = words.Length == 3 && words[0] == "set" && int.TryParse(words[1], out var id) ? controller.Data.Objects.FirstOrDefault(o => o.Id == id) : null;
                var parts = words.Length > 1 && words[0] == "event" ? line.Trim().Substring(6).Split(':', 2) : null;
                if (obj != null)
                {
                    lock (controller.Data)
                        obj.Values = words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
                    controller.PushAsync(obj).Wait();
                }
                else if (parts?.Length == 2)
                    controller.PushEventAsync(DateTime.UtcNow, parts[0].Trim(), parts[1].Trim()).Wait();
                else if (line.Trim() == "modified")
                    controller.PushProjectModifiedAsync(projectId, DateTime.UtcNow).Wait();
                else if (words.Length > 0)
                    Console.WriteLine("? set ID VALUES | event SUBJECT: TEXT | modified");
            }
        }
    }
}
