using System;
using System.Net;
using Configurer.CommonObjects.CommunicationClasses;

namespace CommonMxCommunication.Communications
{
    /// <summary>
    /// A network interface of this computer, with the IPv4 settings that devices given an address on it share.
    /// </summary>
    public class EthernetChannel : CommunicationChannel
    {
        public EthernetChannel(string title, IPAddress address, IPAddress mask, IPAddress router, IPAddress dns)
            : base(title, Guid.NewGuid(), 1)
        {
            Address = address;
            Mask = mask;
            Router = router;
            Dns = dns;
        }

        public IPAddress Address { get; }
        public IPAddress Mask { get; }
        public IPAddress Router { get; }
        public IPAddress Dns { get; }
    }
}
