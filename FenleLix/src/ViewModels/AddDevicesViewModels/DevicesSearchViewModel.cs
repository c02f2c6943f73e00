/*
 * Drives the search panel: the user picks a channel, then one of the protocols that support it,
 * and the search command either scans the network or looks for a single device with that protocol.
 * The channel and protocol choices are restored from application settings and saved back on each
 * change. While a search runs, SearchCommand is swapped for a command that cancels the shared
 * CancellationTokenSource and the button text becomes the abort text; both are restored when the
 * search ends. Devices reported by scan progress and devices found singly go to the parent's
 * AddDevice, and the parent's progress ring is shown throughout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.UI;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Properties;
using FenleLix.Tools;
using FenleLix.Localization.Properties;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    [POCOViewModel(ImplementIDataErrorInfo = false)]
    public class DevicesSearchViewModel : ISupportParentViewModel, ICancellableSearch
    {
        private List<ICommunication> _protocols;
        private ICommunication _selectedProtocol;
        private CommunicationChannel _selectedChannel;
        private ContentControl _currentProtocolView;
        private readonly AddDeviceMainViewModel _parentVm;
        /// <summary>
        /// A new source is created for each search. The abort command and CancelSearch cancel it;
        /// before the first search it is null, which is why both use ?.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public object ParentViewModel { get; set; }

        private bool _isScanGroupSelected = false;
        /// <summary>
        /// This flag and IsFindGroupSelected are kept opposite: setting one writes the other's
        /// backing field and raises both notifications. Setting IsScanGroupSelected to false when
        /// it is true gives scan=false and find=true. Setting the current value returns early and
        /// raises nothing.
        /// </summary>
        public virtual bool IsScanGroupSelected
        {
            get { return _isScanGroupSelected; }
            set
            {
                if (_isScanGroupSelected == value)
                {
                    return;
                }
                _isScanGroupSelected = value;
                _isFindGroupSelected = !value;
                this.RaisePropertyChanged(vm => vm.IsScanGroupSelected);
                this.RaisePropertyChanged(vm => vm.IsFindGroupSelected);
            }
        }

        private bool _isFindGroupSelected = false;
        public virtual bool IsFindGroupSelected
        {
            get { return _isFindGroupSelected; }
            set
            {
                if (_isFindGroupSelected == value)
                {
                    return;
                }
                _isFindGroupSelected = value;
                _isScanGroupSelected = !value;
                this.RaisePropertyChanged(vm => vm.IsFindGroupSelected);
                this.RaisePropertyChanged(vm => vm.IsScanGroupSelected);
            }
        }


        /// <summary>
        /// Progress&lt;T&gt; posts each report to the synchronization context that was current when
        /// this field was initialized. When the view model is built on the UI thread,
        /// OnProgressSearchProgressChanged therefore runs there.
        /// </summary>
        private readonly Progress<ScanNetworkAsyncProgress> _progressSearch = new Progress<ScanNetworkAsyncProgress>();

        public DevicesSearchViewModel(IEnumerable<ICommunication> communications, AddDeviceMainViewModel parent)
        {
            ParentViewModel = parent;
            _parentVm = parent;
            List<CommunicationChannel> channels = new List<CommunicationChannel>();
            // The sequence is materialized once because it is enumerated here and again through
            // Communications.
            IList<ICommunication> protocols = communications as IList<ICommunication> ?? communications.ToList();
            foreach (ICommunication communication in protocols)
            {
                channels.AddRange(communication.Channels);
            }
            // A channel shared by several protocols appears once, ordered by ascending Priority.
            Channels = channels.Distinct().OrderBy(ch => ch.Priority).ToList();

            Communications = protocols;
            IList<CommunicationChannel> vmChannels = Channels as IList<CommunicationChannel> ?? Channels.ToList();
            if (vmChannels.Any())
            {
                // The last channel is restored by title. The backing fields are set directly
                // instead of going through SelectedChannel and Protocols: that keeps the title
                // ordering and allows the last protocol to be restored, since the Protocols setter
                // would select the first protocol.
                CommunicationChannel foundChannel = vmChannels.FirstOrDefault(ch => ch.Title == Settings.Default.LastSelectedChannel);
                if (foundChannel != null)
                {
                    _selectedChannel = foundChannel;
                    _protocols = Communications
                                    .Where(com => com.Channels.Contains(_selectedChannel))
                                    .OrderBy(prot => prot.Title)
                                    .ToList();
                    ICommunication newProt = _protocols.FirstOrDefault(pr => pr.Title == Settings.Default.LastSelectedProtocol);
                    IsProtocolVisible = _protocols.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                    SelectedProtocol = newProt ?? Protocols.FirstOrDefault();
                }
                else
                {
                    // With no saved match, the lowest-priority channel is selected through its
                    // setter, which loads its protocols, selects the first one and saves both
                    // choices.
                    SelectedChannel = vmChannels.FirstOrDefault();
                }
            }

            // The offline channel shows Add and any other channel shows Find. _selectedChannel
            // stays null when no channels exist.
            ButtonText = _selectedChannel?.Title == FenleLix.Localization.Properties.Resources.OfflineChannel ? FenleLix.Localization.Properties.Resources.Add : FenleLix.Localization.Properties.Resources.Find;
            SearchCommand = new DelegateCommand(FindNetwork, () => SelectedProtocol.CanSearchDevice, true);

            _progressSearch.ProgressChanged += OnProgressSearchProgressChanged;
        }

        public IEnumerable<ICommunication> Communications { get; private set; }

        public virtual IEnumerable<CommunicationChannel> Channels { get; set; }

        /// <summary>
        /// The assigned list must not be empty, because First() selects its first protocol. The
        /// protocol row is shown only when there is more than one choice: two protocols give
        /// Visible, one gives Collapsed.
        /// </summary>
        public List<ICommunication> Protocols
        {
            get { return _protocols; }
            private set
            {
                _protocols = value;
                SelectedProtocol = value.First();
                IsProtocolVisible = _protocols.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                this.RaisePropertyChanged(vm => vm.Protocols);
            }
        }

        public ICommunication SelectedProtocol
        {
            get { return _selectedProtocol; }
            // The value must not be null. The setter chooses scan mode if the protocol can scan
            // the network and find mode otherwise, swaps in the protocol's view, raises the
            // visibility properties that depend on it and saves the title.
            set
            {
                _selectedProtocol = value;
                if (SelectedProtocol.IsNetworkScanAvailable)
                {
                    IsScanGroupSelected = true;
                }
                else
                {
                    IsFindGroupSelected = true;
                }

                CurrentProtocolView = SelectedProtocol.CommonProtocolView;
                this.RaisePropertyChanged(vm => vm.SelectedProtocol);
                this.RaisePropertyChanged(vm => vm.IsScanNetworkVisible);
                this.RaisePropertyChanged(vm => vm.IsFindNetworkVisible);
                Settings.Default.LastSelectedProtocol = _selectedProtocol.Title;
                Settings.Default.Save();
            }
        }

        public virtual Visibility IsProtocolVisible { get; set; }

        public Visibility IsScanNetworkVisible
        {
            get { return SelectedProtocol.IsNetworkScanAvailable ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility IsFindNetworkVisible
        {
            get { return SelectedProtocol.FindDeviceContentControl != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        public CommunicationChannel SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                _selectedChannel = value;
                // Unlike the constructor's list, this one is not sorted by title, so protocols
                // keep their order in Communications.
                Protocols = Communications.Where(com => com.Channels.Contains(value)).ToList();
                ButtonText = _selectedChannel.Title == FenleLix.Localization.Properties.Resources.OfflineChannel ? FenleLix.Localization.Properties.Resources.Add : FenleLix.Localization.Properties.Resources.Find;
                this.RaisePropertyChanged(vm => vm.SelectedChannel);
                this.RaisePropertyChanged(viewModel => viewModel.ButtonText);
                Settings.Default.LastSelectedChannel = _selectedChannel.Title;
                Settings.Default.Save();
            }
        }

        public ContentControl CurrentProtocolView
        {
            get { return _currentProtocolView; }
            set
            {
                _currentProtocolView = value;
                this.RaisePropertyChanged(vm => vm.CurrentProtocolView);
            }
        }

        public virtual ICommand SearchCommand { get; protected set; }

        public NetworkSearchMode ScanNetworkMode
        {
            // Derived from the group flags, which are always opposite, so it is Scan exactly when
            // the scan group is selected.
            get { return IsScanGroupSelected ? NetworkSearchMode.Scan : NetworkSearchMode.Find; }
        }

        public virtual string ButtonText { get; set; }

        public string TabHeaderTxt { get; set; }

        public string ChannelTxt => MainResources.ChannelTxt;

        public string ProtocolSettingsTxt => MainResources.ProtocolSettingsTxt;

        public string NetworkSettingsTxt => MainResources.NetworkSettingsTxt;

        /// <summary>
        /// Bound to SearchCommand. The method sets up the abort state, runs the search for the
        /// current mode, and restores the normal command and button text in finally.
        /// </summary>
        private async void FindNetwork()
        {
            string method = ExtensionsClass.GetCurrentMethodName();
            Type type = GetType();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            JalmenexLogging.LogMethodStartingFinished(type, method, string.Empty, true, string.Empty);
            try
            {
                _cancellationTokenSource = new CancellationTokenSource();

                _parentVm.IsProgressRingActive = true;
                ButtonText = MainResources.AbortTxt;
                // While the search runs, the search button becomes an abort button that cancels
                // this search's token source.
                SearchCommand = new DelegateCommand(() => _cancellationTokenSource?.Cancel());

                switch (ScanNetworkMode)
                {
                    case NetworkSearchMode.Scan:
                        // False means nothing was found or the call failed; only then is the error
                        // text set.
                        if (!await ScanDevices())
                        {
                            _parentVm.ErrorText = MainResources.SearchErrorTxt;
                        }

                        break;
                    case NetworkSearchMode.Find:
                        if (!await FindDevice())
                        {
                            _parentVm.ErrorText = MainResources.SearchSingleDeviceErrorTxt;
                        }

                        break;
                    default:
                        // ScanNetworkMode yields only Scan or Find, so this branch isn't reached.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (TaskCanceledException ex)
            {
                JalmenexLogging.LogErrorException(type,
                                              method,
                                              ex.CancellationToken.ToString(),
                                              ex,
                                              string.Empty);
            }
            catch (OperationCanceledException ex)
            {
                JalmenexLogging.LogErrorException(type,
                                              method,
                                              ex.CancellationToken.ToString(),
                                              ex,
                                              string.Empty);
            }
            finally
            {
                // The button text, the search command and the progress ring are restored on every
                // outcome. The command rebuilt here is the same as the one made in the
                // constructor.
                ButtonText = SelectedChannel.Title == FenleLix.Localization.Properties.Resources.OfflineChannel ? FenleLix.Localization.Properties.Resources.Add : FenleLix.Localization.Properties.Resources.Find;
                SearchCommand = new DelegateCommand(FindNetwork, () => SelectedProtocol.CanSearchDevice, true);
                _parentVm.IsProgressRingActive = false;
                JalmenexLogging.LogMethodStartingFinished(type, method, string.Empty, false, string.Empty);
                sw.Stop();
                JalmenexLogging.LogElapsedTime(type, method, sw.Elapsed);
            }
        }

        /// <summary>
        /// Devices are not added here; they reach the parent one by one through _progressSearch
        /// reports. The returned sequence only decides the result: empty gives false, anything else
        /// gives true.
        /// </summary>
        private async Task<bool> ScanDevices(string password = "")
        {
            try
            {
                // A failure is logged and counts as "nothing found"; a cancellation goes on to
                // the caller, so an aborted scan shows no search error text.
                IEnumerable<Device> devices = await SelectedProtocol.ScanNetworkAsync(SelectedChannel, password, _progressSearch, _cancellationTokenSource.Token);
                if (devices.Any())
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                JalmenexLogging.LogErrorException(GetType(), nameof(ScanDevices), string.Empty, ex);
                return false;
            }
        }

        /// <summary>
        /// The single found device is added directly. A null result means not found and gives
        /// false, and any failure other than cancellation is logged and also gives false.
        /// </summary>
        private async Task<bool> FindDevice(string password = "")
        {
            try
            {
                Device device = await SelectedProtocol.FindDeviceAsync(SelectedChannel, password, _cancellationTokenSource.Token);
                if (device != null)
                {
                    _parentVm.AddDevice(device);
                    return true;
                }

                return false;
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                JalmenexLogging.LogErrorException(GetType(), nameof(FindDevice), string.Empty, ex);
                return false;
            }
        }


        private void OnProgressSearchProgressChanged(object sender, ScanNetworkAsyncProgress e)
        {
            _parentVm.AddDevice(e.Device);
        }


        /// <summary>
        /// Implements ICancellableSearch with the same effect as the abort command. Before any
        /// search it does nothing. After a search ends, it cancels an already finished source; the
        /// next search creates a new one.
        /// </summary>
        public void CancelSearch()
        {
            _cancellationTokenSource?.Cancel();
        }
    }
}
