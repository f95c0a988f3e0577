/*
 * Static helpers that list the address strings of local network interfaces of one type that are
 * up, as IPv4, IPv6 or both, plus the two loopback addresses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace VelvaVel.Utils;

internal class TcpIpUtils
{
    /// <summary>
    /// Defaults to Ethernet. Every unicast address of the IPv4 family on each matching up interface
    /// yields one string, so an interface with two addresses contributes two. The query is
    /// deferred, so interfaces are read when the result is enumerated, not when the method is
    /// called.
    /// </summary>
    public static IEnumerable<string> GetAllLocalIPv4(NetworkInterfaceType interfaceType = NetworkInterfaceType.Ethernet)
    {
        return from item in NetworkInterface.GetAllNetworkInterfaces()
                                            .Where(item => item.NetworkInterfaceType == interfaceType && item.OperationalStatus == OperationalStatus.Up)
                                            .SelectMany(item => item.GetIPProperties().UnicastAddresses,
                                                        (item,
                                                         ip) => new {item, ip})
               where item.ip.Address.AddressFamily == AddressFamily.InterNetwork
               select item.ip.Address.ToString();
    }

    public static IEnumerable<string> GetAllLocalIPv6(NetworkInterfaceType interfaceType =
                                                          NetworkInterfaceType.Ethernet)
    {
        return from item in NetworkInterface.GetAllNetworkInterfaces()
                                            .Where(item => item.NetworkInterfaceType == interfaceType && item.OperationalStatus == OperationalStatus.Up)
                                            .SelectMany(item => item.GetIPProperties().UnicastAddresses,
                                                        (item,
                                                         ip) => new {item, ip})
               where item.ip.Address.AddressFamily == AddressFamily.InterNetworkV6
               select item.ip.Address.ToString();
    }

    public static IEnumerable<string> GetAllLocalIpAddresses(NetworkInterfaceType interfaceType =
                                                                 NetworkInterfaceType.Ethernet)
    {
        // IPv4 addresses come first, then IPv6, and each half queries the interfaces separately
        // when enumerated.
        return GetAllLocalIPv4(interfaceType)
              .Concat(GetAllLocalIPv6(interfaceType));
    }

    public static string[] GetLoopbackAddresses()
    {
        return [IPAddress.Loopback.ToString(),
                IPAddress.IPv6Loopback.ToString()];
    }
}
