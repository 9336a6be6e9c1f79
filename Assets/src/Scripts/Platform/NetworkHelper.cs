/*
 * IP helpers: find this host's first non-loopback IPv4 address (null when no network is
 * available), format a uint as dotted IPv4, and resolve a host name to an endpoint using its first
 * DNS address.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Assets.Scripts.Platform
{
    internal static class NetworkHelper
    {
        public static IPAddress GetLocalIpAddress()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return null;
            }
            var host = Dns.GetHostEntry(Dns.GetHostName());
            return (from ip in host.AddressList where ip.AddressFamily == AddressFamily.InterNetwork where !IPAddress.IsLoopback(ip) select ip).FirstOrDefault();
        }

        public static string UintToIpAddress(uint ip)
        {
            // BitConverter gives the bytes in machine order, so on little-endian hardware
            // 0x0100007F formats as 127.0.0.1.
            var ipAddress = new IPAddress(System.BitConverter.GetBytes(ip));
            return ipAddress.ToString();                                        // gets dotted notation
        }

        public static IPEndPoint GetIPEndPointByDns(this string address, int port)
        {
            return new IPEndPoint(Dns.GetHostEntry(address).AddressList[0], port);
        }
    }
}
