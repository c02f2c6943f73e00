// Stand-in for the maker's DHCP server library: a plain stand-in that hands out no address (no DHCP traffic).
using System;
using System.Net;

namespace DHCPLibrary
{
    /// <summary>
    /// The real server answers devices asking for an address and raises the events below as their
    /// requests go. This stand-in answers nobody, so the events are
    /// never raised: no device gets an address from it.
    /// </summary>
    public class DhcpController
    {
        /// <summary>A device took the offered address.</summary>
        public event EventHandler<IPAddress> IpAcknowledged;

        /// <summary>A device refused the offered address.</summary>
        public event EventHandler<IPAddress> IpDeclined;

        /// <summary>A DHCP request came in.</summary>
        public event EventHandler DhcpPacketReceived;

        /// <summary>A device stopped answering during the exchange for the address.</summary>
        public event EventHandler<IPAddress> ConnectionLost;

        /// <summary>The server stopped itself because another DHCP server (the string) answers on the network.</summary>
        public event EventHandler<string> ServerStoped;

        /// <summary>
        /// True when the server runs (also when it already ran).
        /// </summary>
        public bool Start()
        {
            return true;
        }

        public void Stop()
        {
        }

        /// <summary>
        /// The lease offered from now on; the stand-in offers none.
        /// </summary>
        public void SetConfig(DhcpConfig config)
        {
        }
    }
}
