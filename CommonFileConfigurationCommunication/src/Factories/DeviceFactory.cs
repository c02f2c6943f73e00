using System.Collections.Generic;
using System.Linq;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonFileConfigurationCommunication.Options;
using CommonFileConfigurationCommunication.Services;
using CommonFileConfigurationCommunication.Services.Firmware;
using CommonFileConfigurationCommunication.Services.JalmenexProtocol;
using CommonFileConfigurationCommunication.Services.ModbusRtu;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Localization = FenleLix.Localization.Properties.Resources;
using Resources = CommonFileConfigurationCommunication.Properties.Resources;

namespace CommonFileConfigurationCommunication.Factories
{
    /// <summary>
    /// Builds devices from their configurations. A device's services are registered under the name of
    /// the interface the program asks for, and the check services under their own names.
    /// </summary>
    public static class DeviceFactory
    {
        /// <summary>
        /// A device on the serial line that the settings describe. additionalStatuses becomes the
        /// device's own list.
        /// </summary>
        public static Device CreateDevice(DeviceConfiguration configuration, SerialPortDeviceCommunicationSettings settings, List<AdditionalStatus> additionalStatuses)
        {
            IDeviceCommunication communication;
            if (configuration.IsJalmenex)
            {
                var jalmenexSettings = new OwenSerialPortDeviceCommunicationSettings(settings.Address, settings.BaudRate, settings.Parity,
                    settings.DataBits, settings.StopBits, settings.SerialPort, configuration.AddressLength);
                communication = new DeviceOwenCommunication(jalmenexSettings, configuration.Version, string.Empty, CreateServices(configuration, jalmenexSettings));
            }
            else
            {
                communication = new DeviceModbusSerialCommunication(byte.Parse(settings.Address), configuration.Version, string.Empty, settings.BaudRate,
                    settings.Parity, settings.DataBits, settings.StopBits, settings.SerialPort, CreateServices(configuration, settings));
            }

            return WithInfo(new Device(configuration.RootCatalogue, communication, configuration.Model, additionalStatuses));
        }

        /// <summary>
        /// A device with no connection yet; its services get their connection settings once a
        /// communication is chosen for it. Until then those of a Jalmenex device hold only its address length.
        /// </summary>
        public static Device CreateDevice(DeviceConfiguration configuration, string protocolName)
        {
            var settings = configuration.IsJalmenex ? new OwenSerialPortDeviceCommunicationSettings(null, 0, default, 0, default, null, configuration.AddressLength) : null;
            return WithInfo(new Device(configuration.RootCatalogue, new DeviceOfflineCommunication(CreateServices(configuration, settings), protocolName, configuration.Version), configuration.Model));
        }

        /// <summary>
        /// The information service reads through whatever communication the device has at the time.
        /// </summary>
        private static Device WithInfo(Device device)
        {
            device.DeviceCommunication.GetServices().Values.OfType<InfoService>().FirstOrDefault()?.Device = device;
            return device;
        }

        private static Dictionary<string, IDeviceService> CreateServices(DeviceConfiguration configuration, SerialPortDeviceCommunicationSettings settings)
        {
            var services = new Dictionary<string, IDeviceService> { { nameof(IReadWriteService), new ReadWriteService { CommunicationSettings = settings } } };
            // A check service with no parameters would let every answer pass, so there is none then.
            var onlineCheckParameters = configuration.ParametersWith<OnlineCheckOption>();
            if (onlineCheckParameters.Any())
            {
                services.Add(nameof(OnlineCheckService), new OnlineCheckService(onlineCheckParameters));
            }

            var conflictCheckParameters = configuration.ParametersWith<ConflictCheckOption>();
            if (conflictCheckParameters.Any())
            {
                services.Add(nameof(ConflictCheckService), new ConflictCheckService(conflictCheckParameters));
            }

            var infoParameters = configuration.ParametersWith<DeviceInfoOption>();
            if (infoParameters.Any())
            {
                services.Add(nameof(IInfoService), new InfoService(infoParameters));
            }

            if (!configuration.IsJalmenex)
            {
                services.Add(nameof(IProtocolInfoService), new ModbusProtocolInfo(Resources.ModbusRtu));
                return services;
            }

            services.Add(nameof(IProtocolInfoService), new JalmenexProtocolInfo(Localization.OwenProtocol));
            var loader = new JalmenexMasterLoader { CommunicationSettings = settings };
            var clock = configuration.ParametersWith<TimeServiceOption>().FirstOrDefault();
            if (clock != null)
            {
                var clockCommunication = (JalmenexParameterCommunication)clock.CommunicationParameters;
                services.Add(nameof(ITimeService), new JalmenexTimeService(loader, clockCommunication.Hash, clockCommunication.ChannelIndex,
                    clockCommunication.Index, clockCommunication.Converter));
            }

            if (configuration.FirmwareCatalogue != null)
            {
                services.Add(nameof(IFirmwareUpdateService), new FirmwareLocalUpdateService(configuration.FirmwareCatalogue, loader));
            }

            return services;
        }
    }
}
