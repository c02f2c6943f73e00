/*
 * An immutable message that carries only a device address, set once in the constructor.
 */
namespace FenleLix.Messages
{
    class DeviceConflictStatusChangeMessage
    {
        public string Address { get; }

        public DeviceConflictStatusChangeMessage(string address)
        {
            Address = address;
        }
    }
}
