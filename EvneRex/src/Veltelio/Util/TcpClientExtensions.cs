/*
 * Reads TcpClient.Connected and returns false for a null client or when reading the property
 * throws.
 */
using System.Net.Sockets;

namespace Veltelio.Util
{
    public static class TcpClientExtensions
    {
        public static bool SafeIsConnected(this TcpClient client)
        {
            try
            {
                return client?.Connected ?? false;
            }
            catch
            {
                return false;
            }
        }
    }
}
