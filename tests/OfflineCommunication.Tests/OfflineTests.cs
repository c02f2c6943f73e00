/*
 * Tests the offline communication part by composing MainOfflineCommunication through MEF with a
 * file-backed ICommunication value, so both parts work from the same stored configurations. The
 * constructor points the program-data environment variable at a ProgramData folder beside the test
 * binaries before anything lists configurations, then builds the container. One test selects a
 * configuration through the view model, as the view's list would, and checks that the single
 * offline channel yields a device whose communication reports Offline. The other moves a
 * serial-port device onto the offline channel and checks that protocol name, version and service
 * keys carry over.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Factories;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using OfflineCommunication;
using OfflineCommunication.ViewModels;
using Xunit;

namespace OfflineCommunication.Tests
{
	public class OfflineTests
	{
		/// <summary>
		/// Lists and reads the configuration folder as FileConfigurationCommunication's MainCommunication does; that part builds
		/// WPF views when it is created, so it cannot be made here.
		/// </summary>
		private class FileCommunication : ICommunication
		{
			public string Title => "Modbus RTU";
			/// <summary>
			/// Listed once when the instance is built, so it reflects the ProgramData folder set in
			/// the test constructor; the offline part is expected to offer the same number of
			/// entries.
			/// </summary>
			public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; } = StoredConfigurations.List();
			/// <summary>
			/// Casts to FileDeviceConfiguration, so any other IDeviceConfiguration throws
			/// InvalidCastException; the parsed configuration goes to DeviceFactory with Title as
			/// its second argument.
			/// </summary>
			public Task<Device> ReadConfiguration(IDeviceConfiguration configuration) =>
				Task.FromResult(DeviceFactory.CreateDevice(ConfigurationReader.ReadConfiguration(((FileDeviceConfiguration)configuration).FilePath), Title));

			public IEnumerable<CommunicationChannel> Channels => throw new NotSupportedException();
			public bool CanSearchDevice => throw new NotSupportedException();
			public bool IsNetworkScanAvailable => false;
			public ContentControl ScanContentControl => null;
			public ContentControl FindDeviceContentControl => null;
			public ContentControl CommonProtocolView => null;
			public ContentControl ReplaceCommunicationView => null;
			public List<Type> KnownTypes => new List<Type>();
			public Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken) => throw new NotSupportedException();
			public Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken) => throw new NotSupportedException();
			public IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel) => throw new NotSupportedException();
			public CommunicationChannel GetChannel(IDeviceCommunication communication) => throw new NotSupportedException();
		}

		private readonly FileCommunication _files;
		private readonly IOfflineCommunication _offline;

		public OfflineTests()
		{
			// Must run before FileCommunication is created, because its DeviceConfigurations
			// initializer lists the stored configurations at construction time.
			Environment.SetEnvironmentVariable(Jalmenex.Configuration.Default.ProgramDataVariable, Path.Combine(AppContext.BaseDirectory, "ProgramData"));
			_files = new FileCommunication();
			// The catalog holds only MainOfflineCommunication, and the ICommunication value added
			// next is the only other export, so any ICommunication import it has is met by _files.
			var container = new CompositionContainer(new TypeCatalog(typeof(MainOfflineCommunication)));
			container.ComposeExportedValue<ICommunication>(_files);
			_offline = container.GetExportedValue<IOfflineCommunication>();
		}

		[Fact]
		public async Task ChosenConfigurationGivesADeviceWithNoConnection()
		{
			// Before any selection the offline part reports that it cannot search.
			Assert.False(_offline.CanSearchDevice);
			Assert.Equal(_files.DeviceConfigurations.Count, _offline.DeviceConfigurations.Count);
			// The view binds its list's selection to this view model; the test sets it as the view would.
			var viewModel = ((Lazy<OfflineViewModel>)typeof(MainOfflineCommunication).GetField("_viewModel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_offline)).Value;
			// Single throws unless exactly one stored configuration has model TR-1, so the
			// ProgramData test folder must hold exactly one such file.
			var chosen = viewModel.DeviceConfigs.Single(c => ((FileDeviceConfiguration)c.Configuration).Model == "TR-1");
			viewModel.SelectedConfiguration = chosen;

			// Setting the selection is what turns CanSearchDevice on.
			Assert.True(_offline.CanSearchDevice);
			// FenleLix looks channels up with Contains and Distinct, and every read makes a new one.
			Assert.Contains(_offline.Channels.Single(), _offline.Channels);
			// An empty password is passed; the returned device carries the chosen configuration's
			// name and an offline communication whose status check reports Offline.
			var device = await _offline.FindDeviceAsync(_offline.Channels.Single(), string.Empty, CancellationToken.None);
			Assert.Equal("TR-1", device.DeviceName);
			Assert.IsType<DeviceOfflineCommunication>(device.DeviceCommunication);
			Assert.Equal(DeviceOnlineStatus.Offline, await device.DeviceCommunication.CheckIsOnline());
		}

		[Fact]
		public void UpdateCommunicationMovesADeviceToNoConnection()
		{
			var configuration = ConfigurationReader.ReadConfiguration(((FileDeviceConfiguration)_files.DeviceConfigurations.First()).FilePath);
			// Builds the device on serial-port settings (9600 baud, no parity, 8 data bits, one
			// stop bit, COM1) so the update starts from a serial communication rather than an
			// offline one.
			var device = DeviceFactory.CreateDevice(configuration, new SerialPortDeviceCommunicationSettings("1", 9600, Parity.None, 8, StopBits.One, "COM1"), null);

			var offline = _offline.UpdateCommunication(device.DeviceCommunication, _offline.Channels.Single());

			Assert.IsType<DeviceOfflineCommunication>(offline);
			Assert.Equal(device.DeviceCommunication.ProtocolName, offline.ProtocolName);
			Assert.Equal(device.DeviceCommunication.Version, offline.Version);
			// Keys are sorted on both sides so the comparison ignores dictionary order.
			Assert.Equal(device.DeviceCommunication.GetServices().Keys.OrderBy(k => k), offline.GetServices().Keys.OrderBy(k => k));
		}
	}
}
