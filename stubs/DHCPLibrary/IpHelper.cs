// Stand-in for the maker's DHCP server library: address helpers.
using System;
using System.Linq;

namespace DHCPLibrary
{
    public static class IpHelper
    {
        /// <summary>
        /// The bytes of an IPv4 address held as a number (first octet highest), in network order,
        /// as IPAddress takes them.
        /// </summary>
        public static byte[] ReverseBytesArray(uint address)
        {
            return BitConverter.GetBytes(address).Reverse().ToArray();
        }
    }
}
