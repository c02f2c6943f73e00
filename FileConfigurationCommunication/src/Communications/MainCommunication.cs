/*
 * Exposes device configuration files from a folder tree as a serial-line protocol. The constructor
 * scans that folder and turns each readable file into an entry on a shared view model, which also
 * backs the three views. FindDeviceAsync reads the selected file, builds a device from it using
 * serial settings taken from that view model and the chosen port, then probes the device and reads
 * its readable parameters, reporting problems as statuses. ReadConfiguration builds a device from
 * a given file without any serial settings. UpdateCommunication rebuilds a device's communication
 * for a new port, and GetChannel maps a communication back to its serial port.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using CommonFileConfigurationCommunication.Views;
using CommonFileConfigurationCommunication.ViewModels;
using CommunicationsUiControls.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using CommonFileConfigurationCommunication.Services;
using DevExpress.Mvvm.POCO;
using FileConfigurationCommunication.Views;
using FileConfigurationCommunication.Properties;
using Jalmenex.Common.ModbusConfigurations.Communications;
using CommonMxCommunication.Converters;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.CommonConfiguration;
using Jalmenex.Common.Tools.Logging;
using Device = Configurer.CommonObjects.ProjectClasses.Device;
using CommonResources = CommonFileConfigurationCommunication.Properties.Resources;

namespace FileConfigurationCommunication.Communications
{
    /// <summary>
    /// Exported through MEF as ICommunication so a composing host can pick it up; apart from the
    /// known types, all of its state comes from the single view model created in the constructor.
    /// </summary>
    [Export(typeof(ICommunication))]
    public class MainCommunication : ICommunication
    {
        /// <summary>
        /// List of know types to serialize object
        /// </summary>
        private readonly List<Type> _knownTypes =
            new List<Type>
            {
                typeof(ModbusCoilsCommunication),
                typeof(ModbusDiscreteInputsCommunication),
                typeof(ModbusHoldingRegistryCommunication),
                typeof(ModbusInputRegistersCommunication),
                typeof(ModbusParameterCommunication),
                typeof(BaseSimpleTypeConverter),
                typeof(DateConveter),
                typeof(DateTimeConveter),
                typeof(EnumConverter),
                typeof(FixPointConverter),
                typeof(FloatModbusConveter),
                typeof(IpAddressConverter),
                typeof(SignedModbusConverter),
                typeof(StreamConveter),
                typeof(StringConverter),
                typeof(TimeConverter),
                typeof(TimeZoneConverter),
                typeof(UnsignedModbusConverter)
            };

        /// <summary>
        /// View model which manage view 
        /// </summary>
        private readonly CommonProtocolViewModel _commonViewModel;

        /// <inheritdoc />
        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken)
        {
            DeviceConfiguration configuration;
            try
            {
                // The read runs on the thread pool; the token only keeps the task from starting
                // and does not stop a read already under way.
                configuration = await Task.Run(() => ConfigurationReader.ReadConfiguration(_commonViewModel.SelectedConfiguration.ConfigurationPath),
                    cancellationToken);
            }
            catch (Exception e)
            {
                // A read failure is logged and does not propagate: the caller gets a device built
                // from the configuration name and one error status instead of an exception.
                JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(FindDeviceAsync), _commonViewModel?.SelectedConfiguration?.Name,
                    e.Message, e);

                return new Device(null, null, _commonViewModel?.SelectedConfiguration?.Name,
                    new List<AdditionalStatus> {new AdditionalStatus(ErrorLevel.Error, CommonResources.UnknownError)});
            }

            // The address is formatted with the invariant culture, so 17 becomes "17" on any
            // locale; the cast fails unless the channel is a SerialPortChannel.
            var settings = new SerialPortDeviceCommunicationSettings(
                _commonViewModel.DeviceAddress.ToString(CultureInfo.InvariantCulture),
                _commonViewModel.SpeedSettings.SelectedValue.Value,
                (Parity) _commonViewModel.ParitySettings.SelectedValue.Value,
                _commonViewModel.DataBitsSettings.SelectedValue.Value,
                (StopBits) _commonViewModel.StopBitSettings.SelectedValue.Value,
                ((SerialPortChannel) channel).PortName);

            // The statuses added below go into the same list that is handed to the factory.
            var additionalStatuses = new List<AdditionalStatus>();
            var selectedDevice = DeviceFactory.CreateDevice(configuration, settings, additionalStatuses);
            var onlineStatus = await selectedDevice.DeviceCommunication.CheckIsOnline();
            // Any status other than Offline counts as online, including Conflict.
            selectedDevice.IsDeviceOnline = onlineStatus != DeviceOnlineStatus.Offline;

            if (selectedDevice.IsDeviceOnline)
            {
                selectedDevice.IsDeviceConflict = onlineStatus == DeviceOnlineStatus.Conflict;
                if (selectedDevice.IsDeviceConflict)
                {
                    additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, CommonResources.ConflictDetectOnSearch));
                }
                else
                {
                    // Only parameters that can be read and that have communication parameters are
                    // requested; write-only parameters and parameters without communication
                    // parameters are skipped.
                    var readResult =
                        await selectedDevice.DeviceCommunication.UpdateParameters(
                            selectedDevice.AllDeviceParameters
                                .Where(par =>
                                    (par.AccessRights == AccessRights.ReadOnly
                                     || par.AccessRights == AccessRights.ReadWrite)
                                    && par.CommunicationParameters != null));

                    // A partial read failure only adds a warning, and the device is still
                    // returned.
                    if (readResult.FailedParameters.Any())
                    {
                        additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning,
                            CommonResources.PartialReadFailOnSearch));
                    }
                }
            }
            else
            {
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, CommonResources.DeviceOfflineWarning));
            }

            return selectedDevice;
        }

        /// <inheritdoc />
        public bool CanSearchDevice => _commonViewModel.SelectedConfiguration != null;

        /// <inheritdoc />
        public IEnumerable<CommunicationChannel> Channels => SerialPortChannel.GetSerialPortChannels(255);

        /// <inheritdoc />
        public string Title => Resources.ProtocolName;

        /// <inheritdoc />
        public ContentControl ScanContentControl => null;

        /// <inheritdoc />
        public ContentControl FindDeviceContentControl { get; }

        /// <inheritdoc />
        public ContentControl CommonProtocolView { get; }

        /// <inheritdoc />
        public ContentControl ReplaceCommunicationView { get; }

        /// <inheritdoc />
        public bool IsNetworkScanAvailable => false;

        /// <summary>
        /// Devices are found one at a time by their configuration, so there is no network scan.
        /// </summary>
        public Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password,
            IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public List<Type> KnownTypes
        {
            // A new list is built on every get, with the common types first and then this
            // protocol's communications and converters; duplicates are not removed, and changes to
            // the returned list do not affect later calls.
            get
            {
                var types = new List<Type>();
                types.AddRange(CommonFileKnownTypes.KnownTypes);
                types.AddRange(_knownTypes);

                return types;
            }
        }

        /// <inheritdoc />
        public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; private set; }

        /// <inheritdoc />
        public async Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
        {
            // Only file-based configurations are accepted; any other type throws before any
            // reading starts.
            if (!(configuration is FileDeviceConfiguration fileConfig))
            {
                throw new ArgumentException($"{configuration.GetType()} != {typeof(FileDeviceConfiguration)}");
            }

            DeviceConfiguration deviceConfiguration;
            try
            {
                deviceConfiguration =
                    await Task.Run(() => ConfigurationReader.ReadConfiguration(fileConfig.FilePath));
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(FindDeviceAsync), _commonViewModel?.SelectedConfiguration?.Name,
                    e.Message, e);
                // Unlike FindDeviceAsync, this path rethrows the read failure after logging it.
                throw;
            }

            // The device is built only from the configuration and the protocol title, with no
            // serial settings from the view model.
            return DeviceFactory.CreateDevice(deviceConfiguration, Title);
        }

        /// <inheritdoc />
        public IDeviceCommunication UpdateCommunication(IDeviceCommunication communication,
            CommunicationChannel channel = null)
        {
            // These settings are built the same way as in FindDeviceAsync, from the shared view
            // model and the port of the given channel.
            var settings = new SerialPortDeviceCommunicationSettings(
                _commonViewModel.DeviceAddress.ToString(CultureInfo.InvariantCulture),
                _commonViewModel.SpeedSettings.SelectedValue.Value,
                (Parity) _commonViewModel.ParitySettings.SelectedValue.Value,
                _commonViewModel.DataBitsSettings.SelectedValue.Value,
                (StopBits) _commonViewModel.StopBitSettings.SelectedValue.Value,
                ((SerialPortChannel) channel).PortName);

            // A Jalmenex device's services keep its address length with their line (see DeviceFactory),
            // so that it gets a Jalmenex communication on the new line.
            var addressLength = communication.GetServices().Values.OfType<ICommunicationRequiredService>()
                .Select(service => service.Loader.CommunicationSettings).OfType<OwenSerialPortDeviceCommunicationSettings>()
                .FirstOrDefault()?.AddressLengthType;
            // If a service's loader holds OwenSerialPortDeviceCommunicationSettings, the plain
            // settings are replaced by that type, carrying the same port values plus the found
            // address length; otherwise they stay plain serial settings.
            if (addressLength != null)
            {
                settings = new OwenSerialPortDeviceCommunicationSettings(settings.Address, settings.BaudRate, settings.Parity,
                    settings.DataBits, settings.StopBits, settings.SerialPort, addressLength.Value);
            }

            // Only offline, Jalmenex and Modbus serial communications can be rebuilt; any other type throws.
            switch (communication)
            {
                case DeviceOfflineCommunication deviceOfflineCommunication:
                {
                    foreach (var service in
                        deviceOfflineCommunication.PossibleDeviceServices.Values.OfType<ICommunicationRequiredService>())
                    {
                        // Each service's loader is pointed at the new settings before the
                        // communication is built, so the services passed to it use the new line.
                        service.Loader.CommunicationSettings = settings;
                    }

                    if (settings is OwenSerialPortDeviceCommunicationSettings jalmenexSettings)
                    {
                        return new DeviceOwenCommunication(jalmenexSettings, deviceOfflineCommunication.Version,
                            deviceOfflineCommunication.AdditionalInfo, deviceOfflineCommunication.PossibleDeviceServices);
                    }

                    // The address text is parsed back into a byte, so only addresses 0 to 255
                    // work: "17" gives 17, while "300" throws.
                    return new DeviceModbusSerialCommunication(byte.Parse(settings.Address),
                        deviceOfflineCommunication.Version,
                        deviceOfflineCommunication.AdditionalInfo, settings.BaudRate,
                        settings.Parity, settings.DataBits,
                        settings.StopBits, settings.SerialPort,
                        deviceOfflineCommunication.PossibleDeviceServices);
                }
                case DeviceOwenCommunication deviceOwenCommunication:
                    // This cast needs the lookup above to have produced
                    // OwenSerialPortDeviceCommunicationSettings.
                    return new DeviceOwenCommunication((OwenSerialPortDeviceCommunicationSettings) settings, deviceOwenCommunication);
                case DeviceModbusSerialCommunication deviceModbusSerialCommunication:
                    return new DeviceModbusSerialCommunication(deviceModbusSerialCommunication,
                        settings);
                default:
                    throw new ArgumentException($"Communication type {communication.GetType()} not supported");
            }
        }

        /// <inheritdoc />
        public CommunicationChannel GetChannel(IDeviceCommunication communication)
        {
            // Only the first service that needs a communication is consulted; with no such
            // service, no channel can be derived.
            var service = communication.GetServices().Values.OfType<ICommunicationRequiredService>().FirstOrDefault();
            if (service == null)
            {
                return null;
            }

            // Settings that are not serial give an empty port name, which matches a channel only
            // if some channel has an empty name; otherwise null is returned.
            var port = (service.Loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort ??
                       string.Empty;

            // Channels enumerates the ports again on every access, and the name comparison is
            // ordinal and case-sensitive.
            return Channels.OfType<SerialPortChannel>().FirstOrDefault(c => c.PortName.Equals(port));
        }

        public MainCommunication()
        {
            // The view model is created through DevExpress POCO support and has to exist before
            // the scan fills its list.
            _commonViewModel = ViewModelSource.Create<CommonProtocolViewModel>();
            FindDevices(_commonViewModel.DeviceConfigs);
            // This is a copy taken after the scan, so configurations added to DeviceConfigs later
            // do not appear in it.
            DeviceConfigurations = _commonViewModel.DeviceConfigs.Select(config => config.Configuration).ToList();
            // All three views share this one view model, so the choices made in them are what
            // FindDeviceAsync and UpdateCommunication read.
            CommonProtocolView = new CommonProtocolControl()
            {
                DataContext = _commonViewModel,
            };
            FindDeviceContentControl = new FindView() {DataContext = _commonViewModel};
            ReplaceCommunicationView = new ReplaceView {DataContext = _commonViewModel};
        }

        private void FindDevices(IList<DeviceConfigurationViewModel> devices)
        {
            var path = Jalmenex.Configuration.Default.ModbusDevicesConfigurationPath;
            // A missing root folder leaves the list empty, without an error.
            if (!Directory.Exists(path))
            {
                return;
            }

            // Each immediate subfolder is one group; files lying directly in the root or in deeper
            // folders are not read.
            foreach (var dir in Directory.GetDirectories(path))
            {
                string groupName;
                try
                {
                    // For example, a folder named "Meters" looks up the resource "GroupNameMeters"
                    // and falls back to "Meters" when the entry is missing or the lookup throws.
                    groupName = CommonResources.ResourceManager.GetString($"GroupName{Path.GetFileName(dir)}")
                                 ?? Path.GetFileName(dir);
                }
                catch (Exception)
                {
                    groupName = Path.GetFileName(dir);
                }
                
                foreach (var file in Directory.GetFiles(dir))
                {
                    try
                    {
                        // Only the metadata is read here; the full configuration is read later
                        // from the stored file path.
                        ConfigurationReader.ReadMetaData(file, out var profileId, out var model, out var version);
                        var device = new FileDeviceConfiguration(profileId, groupName, model, version, file);
                        // Items are added through the UI dispatcher because the list belongs to
                        // the view model bound by the views; this needs Application.Current to be
                        // set.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            devices.Add(new DeviceConfigurationViewModel(device, Title, file));
                        });
                    }
                    catch (Exception e)
                    {
                        // A file that fails is logged and skipped, so one broken file does not
                        // stop the scan of the others.
                        JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(FindDevices), file, e);
                    }
                }
            }
        }
    }
}
