using FenleLix.ViewModels;

namespace FenleLix.Messages
{
    /// <summary>Cообщение о клике на устройстве ли по дереву параметров</summary>
    public class DeviceMouseClickMessage
    {
        public DeviceMouseClickMessage(DeviceViewModel devices)
        {
            Device = devices;
        }

        public DeviceViewModel Device { get; }
    }
}
