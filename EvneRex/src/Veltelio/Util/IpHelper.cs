/*
 * Returns the first IPv4 address found by resolving the machine's own host name, or null when
 * there is none or the lookup throws.
 */
using System.Net;
using System.Net.Sockets;
using System;


namespace Veltelio.Util
{
    internal class IpHelper
    {
        public static string GetLocalIpAddress()
        {
            try
            {
                foreach (var ipa in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                    if (ipa.AddressFamily == AddressFamily.InterNetwork)
                        return ipa.ToString();
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }
    }
}
