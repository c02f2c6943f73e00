/*
 * An immutable message carrying a sequence of device view models. The sequence is stored as
 * passed, without copying.
 */
using FenleLix.ViewModels;
using System.Collections.Generic;

namespace FenleLix.Messages
{
    public class DeviceSelectionChangedMessage
    {
        public DeviceSelectionChangedMessage(IEnumerable<DeviceViewModel> devices)
        {
            Devices = devices;
        }

        public IEnumerable<DeviceViewModel> Devices { get; }
    }
}
