/*
 * An immutable message that pairs a device address with an online flag, both set once in the
 * constructor.
 */
namespace FenleLix.Messages
{
    class DeviceOnlineStatusChangeMessage
    {
        public bool IsOnline { get; }
        public string Address { get; }

        public DeviceOnlineStatusChangeMessage(string address, bool isOnline)
        {
            Address = address;
            IsOnline = isOnline;
        }
    }
}
