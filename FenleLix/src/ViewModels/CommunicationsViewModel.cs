/*
 * Gathers the channels of all given communications, drops duplicates, orders them by priority and
 * selects the first one. Selecting a channel rebuilds the protocol list from the communications
 * that support it, which selects the first protocol, which checks the scan or find radio button
 * and swaps in that protocol's view. The radio buttons are created before the first channel is
 * selected because the protocol setter writes to them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalmenex.UI.Framework.ViewModels;
using FenleLix.Tools;
using FenleLix.Localization;
using FenleLix.Properties;
using Configurer.CommonObjects.CommunicationClasses;
namespace FenleLix.ViewModels {
    public class CommunicationsViewModel : ViewModelBase {
        //=========Все доступные каналы для подключения===============
        private IEnumerable<CommunicationChannel> _channels;
        private List<ICommunication> _protocols;
        private ICommunication _selectedProtocol;
        private Visibility _isProtocolVisible;
        private CommunicationChannel _selectedChannel;
        private ContentControl _currentProtocolView;

        public CommunicationsViewModel(IEnumerable<ICommunication> communications) {
            var channels = new List<CommunicationChannel>();
            foreach (var communication in communications) {
                channels.AddRange(communication.Channels);
            }
            // Distinct and the later Contains both rely on the equality CommunicationChannel
            // defines, so a channel shared by two communications is listed once.
            Channels = channels.Distinct().OrderBy(ch=>ch.Priority).ToList();
            Communications = communications;
            ScanRadioButton = new RadioButtonViewModel {
                IsEnabled = true,
                Text = MainResources.FindMultipleDevicesTxt
            };
            FindRadioButton = new RadioButtonViewModel {
                IsEnabled = true,
                Text = MainResources.FindSingleDeviceTxt
            };
            // Channels already holds a List here, so the cast succeeds. With no channels nothing
            // is selected, and Protocols, SelectedProtocol and CurrentProtocolView stay unset.
            var channelsList = Channels as IList<CommunicationChannel> ?? Channels.ToList();
            if (channelsList.Any()) {
                SelectedChannel = channelsList.FirstOrDefault();
            }
        }

        public IEnumerable<ICommunication> Communications { get; private set; }

        public IEnumerable<CommunicationChannel> Channels {
            get { return _channels; }
            private set {
                _channels = value;
                OnPropertyChanged(()=>Channels);
            }
        }
        public List<ICommunication> Protocols {
            get { return _protocols; }
            private set {
                _protocols = value;
                // First needs at least one protocol, so SelectedChannel must be given a channel
                // that some communication in Communications contains.
                SelectedProtocol = value.First();
                // The protocol chooser is shown only when two or more protocols share the channel;
                // one protocol gives Collapsed.
                IsProtocolVisible = _protocols.Count() > 1 ? Visibility.Visible : Visibility.Collapsed;
                OnPropertyChanged(()=>Protocols);
            }
        }
        public ICommunication SelectedProtocol {
            get { return _selectedProtocol; }
            set {
                _selectedProtocol = value;
                // A protocol with network scan available starts in Scan mode; any other starts in
                // Find mode.
                if (SelectedProtocol.IsNetworkScanAvailable) {
                    ScanRadioButton.IsChecked = true;
                } else {
                    FindRadioButton.IsChecked = true;
                }
                CurrentProtocolView = SelectedProtocol.CommonProtocolView;
                OnPropertyChanged(()=> SelectedProtocol);
                // IsScanNetworkVisible is computed from SelectedProtocol, so it is announced here
                // on each protocol change.
                OnPropertyChanged(()=> IsScanNetworkVisible);
            }
        }

        public Visibility IsProtocolVisible {
            get { return _isProtocolVisible;}
            private set {
                // Setting the same value again raises no notification.
                if (_isProtocolVisible == value)
                {
                    return;
                }
                _isProtocolVisible = value;
                OnPropertyChanged(()=>IsProtocolVisible);
            }
        }
        public Visibility IsScanNetworkVisible  {
            get {
                 // Reads SelectedProtocol directly, so it requires a protocol to have been
                 // selected first.
                 return !SelectedProtocol.IsNetworkScanAvailable ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public CommunicationChannel SelectedChannel {
            get { return _selectedChannel; }
            set {
                _selectedChannel = value;
                // Each channel change replaces the whole protocol list and, through the Protocols
                // setter, resets the selected protocol and its view.
                Protocols = Communications.Where(com => com.Channels.Contains(value)).ToList();
                OnPropertyChanged(()=>SelectedChannel);
            }
        }
        public ContentControl CurrentProtocolView {
            get { return _currentProtocolView; }
            set {
                _currentProtocolView = value;
                OnPropertyChanged(()=>CurrentProtocolView);
            }
        }
        /// <summary>
        /// Derived on each read from ScanRadioButton alone: Scan when it is checked, otherwise
        /// Find. No change notification is raised for it, so callers read it when needed.
        /// </summary>
        public NetworkSearchMode ScanNetworkMode {
            get {
                if (!ScanRadioButton.IsChecked)
                {
                    return NetworkSearchMode.Find;
                }
                return NetworkSearchMode.Scan;
            }
        }

        public string TabHeaderTxt { get; set; }

        /// <summary>
        /// These texts come from the localized resources on each read.
        /// </summary>
        public string ChannelTxt
        {
            get { return MainResources.ChannelTxt; }
        }
        public string ProtocolSettingsTxt
        {
            get { return MainResources.ProtocolSettingsTxt; }
        }
        public string ProtocolTxt
        {
            get { return MainResources.ProtocolTxt; }
        }
        public string NetworkSettingsTxt
        {
            get { return MainResources.NetworkSettingsTxt; }
        }
        /// <summary>
        /// Both buttons are created enabled in the constructor and are checked by the
        /// SelectedProtocol setter.
        /// </summary>
        public RadioButtonViewModel ScanRadioButton { get; private set; }
        public RadioButtonViewModel FindRadioButton { get; private set; }
    }
}
