// Stand-in for the maker's DHCP server library (no real DHCP): the lease the server offers.
using System.Collections.Generic;
using System.Net;

namespace DHCPLibrary
{
    public class DhcpConfig
    {
        /// <param name="deviceIp">Address offered to the next device.</param>
        /// <param name="serverIp">Address of this computer on the network the server serves.</param>
        public DhcpConfig(IPAddress deviceIp, IPAddress mask, IPAddress router, List<IPAddress> dns, IPAddress serverIp)
        {
            DeviceIp = deviceIp;
            Mask = mask;
            Router = router;
            Dns = dns;
            ServerIp = serverIp;
        }

        public IPAddress DeviceIp { get; }

        public IPAddress Mask { get; }

        public IPAddress Router { get; }

        public IReadOnlyList<IPAddress> Dns { get; }

        public IPAddress ServerIp { get; }
    }
}
