using FenleLix.ViewModels;

namespace FenleLix.Messages
{
    /// <summary>Cообщение о клике на устройстве ли по дереву параметров</summary>
    public class DeviceMouseClickMessage
    {
        public DeviceMouseClickMessage(DeviceViewModel device)
        {
            Device = device;
        }

        public DeviceViewModel Device { get; }
    }
}
