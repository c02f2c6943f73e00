using FenleLix.ViewModels;

namespace FenleLix.Messages {
    /// <summary>Сообщение об получении клика по устройству в котором указывают заменить ли данное устройство на присланное.</summary>
    public class DeviceReplacementSelectionMessage {
        public SelectableDeviceViewModel Device { get; }

        public DeviceReplacementSelectionMessage(SelectableDeviceViewModel device) {
            Device = device;
        }
    }
}
