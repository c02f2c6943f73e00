// Stand-in for the maker's plug-in library: an IP address value.
using System.Net;

namespace PluginsCommonAccessLibrary.BaseValueTypes
{
    public class IpValue : BaseValue<IPAddress>
    {
        public IpValue(IPAddress value) : base(value)
        {
        }

        protected override BaseValue<IPAddress> Create(IPAddress value)
        {
            return new IpValue(value);
        }

        protected override IPAddress Parse(string text)
        {
            return IPAddress.Parse(text);
        }
    }
}
