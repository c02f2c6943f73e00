using CommonMxCommunication.Communications;

namespace CommonMxCommunication.ViewModels
{
    /// <summary>
    /// Where the MX device to find or to move to is: its IP address, Modbus TCP port and unit identifier.
    /// </summary>
    public class MxSettingsViewModel
    {
        public string IpAddress { get; set; } = string.Empty;

        public int Port { get; set; } = MxDeviceCommunication.DefaultPort;

        public byte ModbusAddress { get; set; } = 1;
    }
}
