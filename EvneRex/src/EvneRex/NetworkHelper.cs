using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Essentials;
using static Android.Provider.Settings;

namespace EvneRex
{
    /// <summary>
    /// Static helpers for checking the network. They cover three things: general connectivity from
    /// Xamarin.Essentials, the device's Wi‑Fi IPv4 address, the first IPv4 address found by a DNS
    /// lookup, and whether a URL answers a HEAD request.
    /// </summary>
    public class NetworkHelper
    {
        public static bool IsConnected()
        {
            NetworkAccess current = Connectivity.NetworkAccess;
            // Local‑only access counts as connected here, along with full and constrained internet
            // access.
            return current == NetworkAccess.Internet || current == NetworkAccess.ConstrainedInternet || current == NetworkAccess.Local;
        }

        public static string GetMyIpAddress(Context context)
        {
            int address = 0;

            var manager = context?.GetSystemService(Android.Content.Context.WifiService) as Android.Net.Wifi.WifiManager;
            if (manager is object)
            {
                var info = manager.ConnectionInfo;
                if (info is object)
                {
                    address = info.IpAddress;
                }
            }

            
            var ipAddress = new System.Net.IPAddress((uint)address);
            return ipAddress.ToString();
        }

        /// <summary>
        /// IPv6 results are skipped. The method returns null when the host has no IPv4 address, and
        /// any exception from the DNS lookup is not caught here.
        /// </summary>
        public static string GetIPAddress(string hostNameOrAddress) {
            IPAddress address = Dns.GetHostAddresses(hostNameOrAddress)
                         .FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);

            return address?.ToString();
        }

        /// <summary>
        /// A HEAD request asks only for headers. Any exception, including one for an error status,
        /// makes the result false.
        /// </summary>
        public static async Task<bool> IsUrlAviableAsync(string url)
        {
                try
                {
                    var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                    httpWebRequest.Method = "HEAD"; // do not 'GET'
                
                    var response = await httpWebRequest.GetResponseAsync().ConfigureAwait(false); 
                    return true;
                }
                catch
                {
                    return false;
                }
        }
    }
}
