/*
 * Holds the address settings that a DHCP controller hands out to a device being added, and turns
 * each acknowledged lease into a device added to the host. Choosing a protocol rebuilds the
 * channel list, which selects its first channel, which reloads device IP, mask, router and first
 * DNS from that protocol's defaults and pushes a new config to the controller. Later edits push
 * the config again only while no address error is pending. Controller events, subscribed in the
 * constructor, report progress and errors to the host until CancelSearch removes them and stops
 * the controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using DHCPLibrary;
using FenleLix.Properties;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Configuration;
using Jalmenex.UI.Framework.ViewModels;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    public class IpDistributionViewModel : ViewModelBase, IDataErrorInfo, ICancellableSearch
    {
        private readonly DhcpController _dhcpController;
        private readonly AddDeviceMainViewModel _host;
        private IDhcpConfigurableCommunication _selectedProtocol;
        private ObservableCollection<CommunicationChannel> _channels;
        private CommunicationChannel _selectedChannel;
        private Visibility _areChannelsVisible;
        private IPAddress _deviceIp;
        private IPAddress _mask;
        private IPAddress _router;
        private IPAddress _dns1;
        /// <summary>
        /// Dns2 to Dns4 start from these preset addresses and, unlike Dns1, are not reloaded by
        /// UpdateConfig when the protocol or channel changes.
        /// </summary>
        private IPAddress _dns2 = IPAddress.Parse("77.88.8.8");
        private IPAddress _dns3 = IPAddress.Parse("8.8.4.4");
        private IPAddress _dns4 = IPAddress.Parse("8.8.8.8");
        private string _error;

        public IEnumerable<IDhcpConfigurableCommunication> Protocols { get; }

        public static IpDistributionViewModel GetViewModel(AddDeviceMainViewModel host, DhcpController dhcpController, IEnumerable<IDhcpConfigurableCommunication> protocols)
        {
            return new IpDistributionViewModel(host, dhcpController, protocols);
        }

        private IpDistributionViewModel(AddDeviceMainViewModel host, DhcpController dhcpController,
            IEnumerable<IDhcpConfigurableCommunication> protocols)
        {
            // _dhcpController is assigned first because setting SelectedProtocol below already
            // ends in UpdateConfig calling SetConfig on it.
            _dhcpController = dhcpController;
            // Materialises the sequence once so Protocols is not re-enumerated; First throws when
            // no protocol is given.
            var protocolArray = protocols as IDhcpConfigurableCommunication[] ?? protocols.ToArray();
            Protocols = protocolArray;
            SelectedProtocol = protocolArray.First();
            IsProtocolVisible = Protocols.Count() > 1 ? Visibility.Visible : Visibility.Collapsed;
            _host = host;
            // These five handlers stay attached until CancelSearch removes them.
            _dhcpController.IpAcknowledged += OnDhcpControllerIpAcknowledged;
            _dhcpController.IpDeclined += OnDhcpControllerIpDeclined;
            _dhcpController.DhcpPacketReceived += OnDhcpControllerDhcpPacketReceived;
            _dhcpController.ConnectionLost += OnDhcpControllerConnectionLost;
            _dhcpController.ServerStoped += OnDhcpControllerServerStoped;
        }

        private void OnDhcpControllerServerStoped(object sender, string otherServer)
        {
            // A report of another DHCP server replaces the host's search view with an error view
            // naming that server.
            Dispatcher.Invoke(() =>_host.SearchViewModel = 
                new ErrorViewModel(string.Format(MainResources.DHCPServerConflictTxt, otherServer)));
        }

        private void OnDhcpControllerConnectionLost(object sender, IPAddress ipAddress)
        {
            Dispatcher.Invoke(() =>
            {
                _host.IsProgressRingActive = false;
                _host.ErrorText = string.Format(MainResources.DhcpTimeoutError, ipAddress);
            });
        }

        private void OnDhcpControllerDhcpPacketReceived(object sender, EventArgs eventArgs)
        {
            _host.IsProgressRingActive = true;
        }

        public IDhcpConfigurableCommunication SelectedProtocol
        {
            get { return _selectedProtocol; }

            set
            {
                _selectedProtocol = value;
                // Rebuilding Channels selects the new protocol's first channel, so changing the
                // protocol resets device IP, mask, router and Dns1 to that channel's defaults.
                Channels = new ObservableCollection<CommunicationChannel>(_selectedProtocol.Channels);
                OnPropertyChanged(() => SelectedProtocol);
            }
        }

        public ObservableCollection<CommunicationChannel> Channels
        {
            get { return _channels; }
            private set
            {
                _channels = value;
                OnPropertyChanged(() => Channels);
                // First throws if the protocol has no channels.
                SelectedChannel = _channels.First();
                AreChannelsVisible = _channels.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public CommunicationChannel SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                _selectedChannel = value;
                UpdateConfig();
                OnPropertyChanged(() => SelectedChannel);
                
            }
        }

        public Visibility AreChannelsVisible
        {
            get { return _areChannelsVisible; }
            set
            {
                if (value == _areChannelsVisible)
                    return;

                _areChannelsVisible = value;
                OnPropertyChanged(() => AreChannelsVisible);
            }   
        }

        private void UpdateConfig()
        {
            // The device address derives from the protocol default: the last octet plus one (10
            // becomes 11) goes to ChangeLastOctet, and the byte cast wraps 255 to 0.
            var defaultDeviceIp = SelectedProtocol.GetDefaultIp(SelectedChannel);
            var lastOctet = (byte)(defaultDeviceIp.GetAddressBytes().Last() + 1);
            _deviceIp = defaultDeviceIp.ChangeLastOctet(lastOctet);
            _mask = SelectedProtocol.GetDefaultMask(SelectedChannel);
            _router = SelectedProtocol.GetDefaultRouter(SelectedChannel);
            _dns1 = SelectedProtocol.GetDefaultDns(SelectedChannel);
            // Fields are written directly, bypassing the setters' validation, so SetConfig runs
            // once at the end with all the new values.
            OnPropertyChanged(() => DeviceIp);
            OnPropertyChanged(() => Mask);
            OnPropertyChanged(() => Router);
            OnPropertyChanged(() => Dns1);
            _dhcpController.SetConfig(InitConfig());
        }

        public Visibility IsProtocolVisible { get; private set; }

        public IPAddress DeviceIp
        {
            get { return _deviceIp; }
            set
            {
                _deviceIp = value;
                // An address is rejected when a project device already uses it as its
                // communication address string, or when it equals the protocol's default IP for
                // the channel, which InitConfig also passes to the controller.
                if (_host.Project.Devices.Any(dev => dev.DeviceCommunication.Address == value.ToString())
                    || Equals(value, SelectedProtocol.GetDefaultIp(SelectedChannel)))
                {
                    // A rejected value stays stored in _deviceIp, but no config is pushed and no
                    // change is raised; _error then blocks config pushes from the other setters
                    // until an accepted address clears it.
                    _error = MainResources.IpAddressInUse;
                    return;
                }
                _error = string.Empty;
                _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => DeviceIp);
            }
        }

        public IPAddress Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
                // The value is kept even when it is not pushed, so the next accepted DeviceIp
                // sends it through InitConfig.
                if (string.IsNullOrWhiteSpace(_error))
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Mask);
            }
        }

        public IPAddress Router
        {
            get { return _router; }
            set
            {
                _router = value;
                if (string.IsNullOrWhiteSpace(_error))
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Router);
            }
        }

        public IPAddress Dns1
        {
            get
            {
                return _dns1;
            }
            set
            {
                _dns1 = value;
                if (string.IsNullOrWhiteSpace(_error))
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Dns1);
            }
        }

        public IPAddress Dns2
        {
            get
            {
                return _dns2;
            }
            set
            {
                _dns2 = value;
                if (string.IsNullOrWhiteSpace(_error))
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Dns2);
            }
        }

        public IPAddress Dns3
        {
            get
            {
                return _dns3;
            }
            set
            {
                _dns3 = value;
                if (string.IsNullOrWhiteSpace(_error))
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Dns3);
            }
        }

        public IPAddress Dns4
        {
            get
            {
                return _dns4;
            }
            set
            {
                _dns4 = value;
                if (string.IsNullOrWhiteSpace(_error))
                    _dhcpController.SetConfig(InitConfig());
                OnPropertyChanged(() => Dns4);
            }
        }

        private async void OnDhcpControllerIpAcknowledged(object sender, IPAddress ipAddress)
        {
            try
            {
                // Looks for the device at the leased address through Retry.Do with a one-second
                // span and a count of 3; a null result and an exception both end in the same error
                // text.
                var foundedDevice = await Retry.Do(async () => await SelectedProtocol.FindDeviceAsync(ipAddress, string.Empty, CancellationToken.None), TimeSpan.FromSeconds(1), 3);
                if (foundedDevice != null)
                    Dispatcher.Invoke(() => _host.AddDevice(foundedDevice));
                else Dispatcher.Invoke(() => _host.ErrorText = MainResources.DhcpCantFindDevice);
            }
            catch (Exception)
            {
                Dispatcher.Invoke(() => _host.ErrorText = MainResources.DhcpCantFindDevice);
            }
            // Whatever the search result, the address then advances by one for the next device.
            _host.IsProgressRingActive = false;
            var ip = DeviceIp.ToUint() + 1;
            // The uint addition wraps to 0 at its maximum, and 0 is skipped.
            if (ip == 0)
                ip++;
            // Assigning through the DeviceIp setter re-runs the in-use check, so an address
            // already taken sets the error instead of reaching the controller.
            DeviceIp = new IPAddress(IpHelper.ReverseBytesArray(ip));
        }

        private void OnDhcpControllerIpDeclined(object sender, IPAddress ipAddress)
        {
            Dispatcher.Invoke(() =>
            {
                _host.ErrorText = string.Format(MainResources.DhcpDeclineError, ipAddress);
                _host.IsProgressRingActive = false;
            });
        }

        private DhcpConfig InitConfig()
        {
            // The DNS list always carries four entries in order Dns1 to Dns4, and the protocol's
            // default IP for the channel goes in as the last argument.
            return new DhcpConfig(DeviceIp, Mask, Router, new List<IPAddress> { Dns1, Dns2, Dns3, Dns4 },
                SelectedProtocol.GetDefaultIp(SelectedChannel));
        }

        /// <summary>
        /// Every column gets the same message, so any bound field shows the current address error.
        /// </summary>
        public string this[string columnName] => _error;

        public string Error => _error;

        public void CancelSearch()
        {
            // Handlers come off before Stop, so events raised while stopping no longer reach the
            // host.
            _dhcpController.IpAcknowledged -= OnDhcpControllerIpAcknowledged;
            _dhcpController.IpDeclined -= OnDhcpControllerIpDeclined;
            _dhcpController.DhcpPacketReceived -= OnDhcpControllerDhcpPacketReceived;
            _dhcpController.ConnectionLost -= OnDhcpControllerConnectionLost;
            _dhcpController.ServerStoped -= OnDhcpControllerServerStoped;
            _dhcpController.Stop();
            _host.IsProgressRingActive = false;
        }
    }
}
