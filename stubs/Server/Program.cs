// Stand-in server: one program that serves one home on this machine, the vendor web service
// (HTTPS, WebService.cs) and the traffic server / home controller line protocol (TCP,
// ControllerServer.cs), from the data files in Data/.
using System;
using System.IO;
using System.Threading;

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
            Console.WriteLine($"Stand-in server on {host}; data in {dataDir}. Ctrl+C stops it.");
            Console.WriteLine($"Log in with host {web.Host}; trust its certificate with SSL_CERT_FILE={web.CertificateFile}");
            web.WaitForShutdown();
        }
    }
}
