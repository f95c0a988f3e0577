using System.Collections.Generic;
using System.Net;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    public class IpAddressComparer : Comparer<string>
    {
        public IpAddressComparer()
        {
        }

        public override int Compare(string ip1, string ip2)
        {
            IPAddress ip1_parsed, ip2_parsed;
            byte[] ip1_parsed_bytes, ip2_parsed_bytes;

            if (IPAddress.TryParse(ip1, out ip1_parsed) == false)
                ip1_parsed = IPAddress.Parse("0.0.0.0");
            if (IPAddress.TryParse(ip2, out ip2_parsed) == false)
                ip2_parsed = IPAddress.Parse("0.0.0.0");

            ip1_parsed_bytes = ip1_parsed.GetAddressBytes();
            ip2_parsed_bytes = ip2_parsed.GetAddressBytes();

            // IPv4 addresses have 4 bytes and IPv6 addresses have 16, so every IPv4 address sorts
            // before every IPv6 address.
            if (ip1_parsed_bytes.Length != ip2_parsed_bytes.Length)
                return ip1_parsed_bytes.Length > ip2_parsed_bytes.Length ? 1 : -1;

            for (int i = 0; i < ip1_parsed_bytes.Length; i++)
            {
                if (ip1_parsed_bytes[i] != ip2_parsed_bytes[i])
                    return ip1_parsed_bytes[i] > ip2_parsed_bytes[i] ? 1 : -1;
            }

            return 0; // both are equal
        }
    }
}
