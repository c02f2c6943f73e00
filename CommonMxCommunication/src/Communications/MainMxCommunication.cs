using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using CommonMxCommunication.Properties;
using CommonMxCommunication.ViewModels;
using CommonMxCommunication.Views;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;

namespace CommonMxCommunication.Communications
{
    /// <summary>
    /// Offers MX devices to the program: a device is found by its IP address through a network interface of this
    /// computer, and can be given an address there by DHCP. The views share one settings view model.
    /// </summary>
    [Export(typeof(ICommunication))]
    public class MainMxCommunication : IDhcpConfigurableCommunication
    {
        private readonly MxSettingsViewModel _settings = new MxSettingsViewModel();

        public MainMxCommunication()
        {
            CommonProtocolView = new CommonView { DataContext = _settings };
            FindDeviceContentControl = new FindView { DataContext = _settings };
            ReplaceCommunicationView = new FindView { DataContext = _settings };
        }

        public string Title => Resources.ProtocolName;

        /// <summary>
        /// One channel for each IPv4 address of a working network interface.
        /// </summary>
        public IEnumerable<CommunicationChannel> Channels =>
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                .SelectMany(nic =>
                {
                    var properties = nic.GetIPProperties();
                    return properties.UnicastAddresses
                        .Where(unicast => unicast.Address.AddressFamily == AddressFamily.InterNetwork)
                        .Select(unicast => new EthernetChannel(nic.Name, unicast.Address, unicast.IPv4Mask,
                            properties.GatewayAddresses.Select(gateway => gateway.Address).FirstOrDefault(IsIpV4),
                            properties.DnsAddresses.FirstOrDefault(IsIpV4)));
                })
                .ToList();

        public bool CanSearchDevice => IPAddress.TryParse(_settings.IpAddress, out _);

        public bool IsNetworkScanAvailable => false;

        public ContentControl ScanContentControl => null;

        public ContentControl FindDeviceContentControl { get; }

        public ContentControl CommonProtocolView { get; }

        public ContentControl ReplaceCommunicationView { get; }

        public List<Type> KnownTypes => new List<Type>(DeviceModbusConnection.KnownTypes) { typeof(MxDeviceCommunication) };

        /// <summary>
        /// MX devices keep their configuration in themselves.
        /// </summary>
        public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; } = new List<IDeviceConfiguration>();

        public Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken)
        {
            return FindDeviceAsync(IPAddress.Parse(_settings.IpAddress), password, cancellationToken);
        }

        /// <summary>
        /// The device at the address, null when it gives no identity; an unreachable address throws
        /// DeviceOfflineException.
        /// </summary>
        public Task<Device> FindDeviceAsync(IPAddress address, string password, CancellationToken cancellationToken)
        {
            return new MxDeviceCommunication(address.ToString(), _settings.Port, _settings.ModbusAddress).RereadDevice(password, cancellationToken);
        }

        public Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The device at the address now set, keeping the services (and so the session password) it had.
        /// </summary>
        public IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel)
        {
            return new MxDeviceCommunication(_settings.IpAddress, _settings.Port, _settings.ModbusAddress, communication.GetServices())
            {
                DeviceNumber = (communication as MxDeviceCommunication)?.DeviceNumber,
                Version = communication.Version
            };
        }

        /// <summary>
        /// A device is reached by its address through any interface.
        /// </summary>
        public CommunicationChannel GetChannel(IDeviceCommunication communication)
        {
            return Channels.FirstOrDefault();
        }

        public IPAddress GetDefaultIp(CommunicationChannel channel)
        {
            return ((EthernetChannel)channel).Address;
        }

        public IPAddress GetDefaultMask(CommunicationChannel channel)
        {
            return ((EthernetChannel)channel).Mask;
        }

        public IPAddress GetDefaultRouter(CommunicationChannel channel)
        {
            return ((EthernetChannel)channel).Router ?? IPAddress.Any;
        }

        public IPAddress GetDefaultDns(CommunicationChannel channel)
        {
            return ((EthernetChannel)channel).Dns ?? IPAddress.Any;
        }

        private static bool IsIpV4(IPAddress address)
        {
            return address.AddressFamily == AddressFamily.InterNetwork;
        }
    }
}
