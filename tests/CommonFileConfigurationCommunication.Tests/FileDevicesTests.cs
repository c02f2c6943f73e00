/*
 * Integration tests that drive the file-configured device classes over real serial lines. Each
 * test pairs virtual ports with socat, then starts a device. A Modbus device runs as a child
 * process, and a Jalmenex device is served on a background thread of this process. The test then
 * loads an XML device configuration and goes through the same steps the plug-in takes: online
 * check, parameter reads and writes, and the time, info, firmware and protocol-table services.
 * Every process, pair and port a test starts is recorded, so Dispose can close and kill them and
 * delete the temporary folder. Modbus jobs go through Tried, and processes are raised through
 * Fast, because the Modbus checks have a tight timeout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using CommonFileConfigurationCommunication.Services;
using CommonFileConfigurationCommunication.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ValueTypes;
using FileConfigurationCommunication.Communications;
using Jalmenex.Common.Tools.Extensions;
using JallaDex.Types;
using JalmenexDevice;
using Modbus.Device;
using Xunit;
using Device = Configurer.CommonObjects.ProjectClasses.Device;
using Resources = CommonFileConfigurationCommunication.Properties.Resources;

namespace CommonFileConfigurationCommunication.Tests
{
	/// <summary>
	/// The jobs of the file-configured devices, done as FileConfigurationCommunication's MainCommunication
	/// does them, against the device stand-ins on socat serial pairs (COM&lt;n&gt; links in the working folder).
	/// </summary>
	public class FileDevicesTests : IDisposable
	{
		private const string ModbusRegisters = "input 0 4001 100\ninput 16 0x4148 0\nholding 256 3 5\ncoil 0 0\ndiscrete 0 1\n";

		private static readonly string[] JalmenexParameters =
		{
			"dev 54522D31", "ver 312E30", "SP 41C80000", "in.t 01", "Ain:1 FFFE", "CLK 301510050324",
			"FirM:0 0000000000000000", "FirM:1 0000000000000000", "FirM:2 0000000000000000", "FirM:3 0000000000000000"
		};

		/// <summary>
		/// Static and bumped with Interlocked, so tests running in parallel get distinct COM
		/// numbers. The increment comes before use, so the first pair is number 11.
		/// </summary>
		private static int _nextPort = 10;
		/// <summary>
		/// xUnit makes one instance per test, so these lists hold only what the current test
		/// started, for Dispose to end.
		/// </summary>
		private readonly List<Process> _processes = new List<Process>();
		private readonly List<IDisposable> _ports = new List<IDisposable>();
		/// <summary>
		/// A new temporary folder per test holds the COM links, the register folders and the edited
		/// configurations; Dispose deletes it recursively.
		/// </summary>
		private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

		public FileDevicesTests()
		{
			Fast(Process.GetCurrentProcess());
			// Points the program-data variable at the ProgramData folder beside the test binaries
			// before any test reads a configuration, catalogue or firmware path.
			Environment.SetEnvironmentVariable(Jalmenex.Configuration.Default.ProgramDataVariable, Path.Combine(AppContext.BaseDirectory, "ProgramData"));
		}

		public void Dispose()
		{
			// Ports and pairs are disposed before the device processes are killed, and the folder
			// with the links goes last.
			_ports.ForEach(port => port.Dispose());
			_processes.ForEach(process => { process.Kill(); process.Dispose(); });
			Directory.Delete(_folder, true);
		}

		private static string ConfigurationPath(string group, string model)
		{
			// Both the Modbus (AI-4) and the Jalmenex (TR-1) configurations are read from
			// group/model.xml under this path.
			return Path.Combine(Jalmenex.Configuration.Default.ModbusDevicesConfigurationPath, group, model + ".xml");
		}

		/// <summary>
		/// A socat pair: the master side is COM&lt;n&gt; here, the device side is returned.
		/// </summary>
		private string Pair(out string portName)
		{
			// The pair is kept in _ports so Dispose ends it, and its socat process is raised like
			// the device processes.
			var pair = new SerialPair(Interlocked.Increment(ref _nextPort), _folder);
			Fast(pair.Socat);
			_ports.Add(pair);
			portName = pair.PortName;
			return pair.DeviceEnd;
		}

		private Process StartModbusDevice(string registers, out string portName)
		{
			var deviceEnd = Pair(out portName);
			// Each device gets its own register folder, named after the master port, so two
			// devices in one test never share registers.
			var folder = Directory.CreateDirectory(Path.Combine(_folder, portName + "-registers")).FullName;
			File.WriteAllText(Path.Combine(folder, "registers.txt"), registers);
			// Standard output is redirected only to read the ready line below.
			var device = Fast(Process.Start(new ProcessStartInfo("dotnet", $"ModbusDevice.dll serial {deviceEnd} {folder}") { RedirectStandardOutput = true }));
			_processes.Add(device);
			Assert.StartsWith("listening", device.StandardOutput.ReadLine());
			// The stand-in's first answers are slow while it compiles them, and the checks wait 150 ms.
			using (var port = new SerialPort(portName))
			{
				port.Open();
				var master = ModbusSerialMaster.CreateRtu(port);
				// Ten seconds lets the slow first answers through. The port is closed again at the
				// end of the using block, before the code under test opens it.
				master.Transport.ReadTimeout = 10000;
				// One read per function code (4, 3, 1 and 2 in the master), so every kind of
				// answer the checks need is already prepared.
				master.ReadInputRegistersAsync(1, 0, 1).Wait();
				master.ReadHoldingRegistersAsync(1, 256, 1).Wait();
				master.ReadCoilsAsync(1, 0, 1).Wait();
				master.ReadInputsAsync(1, 0, 1).Wait();
			}

			return device;
		}

		private ParameterTable StartJalmenexDevice(string[] parameters, out string portName, AddressLengthType addressLength = AddressLengthType.Bits8)
		{
			var deviceEnd = Pair(out portName);
			// The table returned is the object the device serves, so writes from the configurator
			// show up in it.
			File.WriteAllLines(deviceEnd + ".txt", parameters);
			var table = ParameterTable.Load(deviceEnd + ".txt");
			var port = new SerialPort(deviceEnd);
			port.Open();
			_ports.Add(port);
			// Address 16 matches the "16" that the tests pass to FindDevice and Plugin.
			var device = new JalmenexDevice.Device(16, addressLength, table);
			// A background thread does not keep the test process alive. Any exception, including
			// one from the port closing in Dispose, ends the thread quietly.
			new Thread(() => { try { device.Serve(port.BaseStream); } catch (Exception) { } }) { IsBackground = true }.Start();
			return table;
		}

		/// <summary>
		/// As MainCommunication.FindDeviceAsync: the device from the configuration and the line settings,
		/// its online check, then its readable parameters.
		/// </summary>
		private static async Task<Device> FindDevice(string configurationPath, string address, string portName, List<AdditionalStatus> statuses)
		{
			var configuration = ConfigurationReader.ReadConfiguration(configurationPath);
			// The line is 9600 baud, no parity, 8 data bits and one stop bit on the master port.
			// The address stays a string, as the settings take it.
			var settings = new SerialPortDeviceCommunicationSettings(address, 9600, Parity.None, 8, StopBits.One, portName);
			var device = DeviceFactory.CreateDevice(configuration, settings, statuses);
			var status = await device.DeviceCommunication.CheckIsOnline();
			// Anything but Offline counts as online, so a conflicting device is both online and in
			// conflict. Only a plain Online status leads to the parameter read.
			device.IsDeviceOnline = status != DeviceOnlineStatus.Offline;
			device.IsDeviceConflict = status == DeviceOnlineStatus.Conflict;
			if (status == DeviceOnlineStatus.Online)
			{
				// Only readable parameters that have communication parameters are read, and any
				// failed one fails the test here.
				var result = await device.DeviceCommunication.UpdateParameters(device.AllDeviceParameters.Where(parameter =>
					(parameter.AccessRights == AccessRights.ReadOnly || parameter.AccessRights == AccessRights.ReadWrite) && parameter.CommunicationParameters != null));
				Assert.Empty(result.FailedParameters);
			}

			return device;
		}

		/// <summary>
		/// The Modbus checks wait 150 ms for an answer, which a busy machine misses now and then: a job
		/// on the Modbus stand-in is tried up to three times, each on a fresh one.
		/// </summary>
		private static Task Tried(Func<Task> job)
		{
			return Retry.Do(async () =>
			{
				await job();
				return true;
			}, TimeSpan.Zero, 3);
		}

		/// <summary>
		/// The Modbus checks wait 150 ms for an answer: the line's processes run ahead of whatever else
		/// keeps the machine busy, where this user may raise them.
		/// </summary>
		private static Process Fast(Process process)
		{
			try
			{
				// Raising priority can need rights this user lacks. Then the setter throws, and
				// the empty catch leaves the priority as it was.
				process.PriorityClass = ProcessPriorityClass.High;
			}
			catch (Exception)
			{
			}

			return process;
		}

		/// <summary>
		/// The plug-in (FileConfigurationCommunication) as the program has it, without the WPF views that its constructor builds:
		/// the line settings come from its view model (9600 8N1 and the address given).
		/// </summary>
		private static MainCommunication Plugin(int address)
		{
			// GetUninitializedObject runs no constructor, so every field stays default except the
			// one set next. Only members that need nothing but _commonViewModel, such as Title and
			// UpdateCommunication here, can be used.
			var plugin = (MainCommunication)RuntimeHelpers.GetUninitializedObject(typeof(MainCommunication));
			typeof(MainCommunication).GetField("_commonViewModel", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(plugin, new CommonProtocolViewModel { DeviceAddress = address });
			return plugin;
		}

		private static Parameter Named(Device device, string name)
		{
			// Single throws if the name is missing or repeated, so a renamed parameter fails the
			// test at this point.
			return device.AllDeviceParameters.Single(parameter => parameter.Name == name);
		}

		[Fact]
		public void ListsConfigurationsOfTheConfigurationFolder()
		{
			// Sorting by model makes AI-4 come before TR-1, whatever order the folder gives.
			var configurations = StoredConfigurations.List().OrderBy(configuration => configuration.Model).ToList();

			Assert.Equal(new[] { "AI-4 1.0 " + Resources.GroupNameModulesAI, "TR-1 1.0 " + Resources.GroupNameRegulators },
				configurations.Select(configuration => $"{configuration.Model} {configuration.Version} {configuration.Group}"));
			Assert.NotEqual(configurations[0].IdentityHash, configurations[1].IdentityHash);
		}

		[Fact]
		public void DevicesNameThePluginThatOffersThemAsTheirProtocol()
		{
			// Replacing a communication offers the plug-ins whose Title is the device's protocol name.
			var settings = new SerialPortDeviceCommunicationSettings("1", 9600, Parity.None, 8, StopBits.One, "COM1");
			foreach (var path in new[] { ConfigurationPath("ModulesAI", "AI-4"), ConfigurationPath("Regulators", "TR-1") })
			{
				// The address given to Plugin does not matter here, since only Title is compared.
				Assert.Equal(Plugin(1).Title, DeviceFactory.CreateDevice(ConfigurationReader.ReadConfiguration(path), settings, null).DeviceCommunication.ProtocolName);
			}
		}

		[Fact]
		public void ModbusDeviceKeepsItsLineWhereConflictResolutionLooksForIt()
		{
			// The plug-in's GetChannel takes the conflicting device's port from its first service that needs the line.
			var settings = new SerialPortDeviceCommunicationSettings("1", 9600, Parity.None, 8, StopBits.One, "COM3");
			var device = DeviceFactory.CreateDevice(ConfigurationReader.ReadConfiguration(ConfigurationPath("ModulesAI", "AI-4")), settings, null);

			var service = device.DeviceCommunication.GetServices().Values.OfType<ICommunicationRequiredService>().First();

			Assert.Equal("COM3", service.Loader.CommunicationSettings.SerialPort);
		}

		[Fact]
		public async Task FindsModbusRtuDevice()
		{
			await Tried(async () =>
			{
				StartModbusDevice(ModbusRegisters, out var portName);
				var statuses = new List<AdditionalStatus>();

				// Address "1" is the slave that the warm-up reads in StartModbusDevice used.
				var device = await FindDevice(ConfigurationPath("ModulesAI", "AI-4"), "1", portName, statuses);

				Assert.True(device.IsDeviceOnline);
				Assert.False(device.IsDeviceConflict);
				Assert.Equal(12.5m, Named(device, "Значение").Value);
				Assert.Equal(3UL, Named(device, "Тип датчика").Value);
				Assert.Equal(1UL, Named(device, "Состояние входа").Value);
				ConfigurationReader.ReadMetaData(ConfigurationPath("ModulesAI", "AI-4"), out var profileId, out _, out _);
				// A device that answers as configured reports the profile id from the
				// configuration's metadata as its identity hash; the conflict test checks the
				// opposite.
				Assert.Equal(profileId, device.DeviceCommunication.IdentityHash);
				// The status list passed to FindDevice is the one the device holds, not a copy.
				Assert.Same(statuses, device.Statuses);
			});
		}

		[Fact]
		public async Task FindsJalmenexDevice()
		{
			StartJalmenexDevice(JalmenexParameters, out var portName);

			var device = await FindDevice(ConfigurationPath("Regulators", "TR-1"), "16", portName, new List<AdditionalStatus>());

			Assert.True(device.IsDeviceOnline);
			// Only the TR-1 configuration chooses this communication class; FindDevice makes the
			// same calls as for Modbus.
			Assert.IsType<DeviceOwenCommunication>(device.DeviceCommunication);
			Assert.Equal(25m, Named(device, "Уставка").Value);
			Assert.Equal(-2L, Named(device, "Вход 2").Value);
			Assert.Equal("TR-1", Named(device, "Имя прибора").Value);
			ConfigurationReader.ReadMetaData(ConfigurationPath("Regulators", "TR-1"), out var profileId, out _, out _);
			Assert.Equal(profileId, device.DeviceCommunication.IdentityHash);
		}

		[Fact]
		public async Task TellsConflictAndOfflineDevices()
		{
			await Tried(async () =>
			{
				// Same kind of device, another firmware version: a conflict, and the identity of what answers.
				var other = StartModbusDevice(ModbusRegisters.Replace("4001 100", "4001 101"), out var portName);
				var device = await FindDevice(ConfigurationPath("ModulesAI", "AI-4"), "1", portName, new List<AdditionalStatus>());

				Assert.True(device.IsDeviceConflict);
				ConfigurationReader.ReadMetaData(ConfigurationPath("ModulesAI", "AI-4"), out var profileId, out _, out _);
				Assert.NotEqual(profileId, device.DeviceCommunication.IdentityHash);
				await Assert.ThrowsAsync<DeviceConflictException>(() => device.WriteAllParameters());

				other.Kill();
				Assert.Equal(DeviceOnlineStatus.Offline, await device.DeviceCommunication.CheckIsOnline());
				await Assert.ThrowsAsync<DeviceOfflineException>(() => device.ReadAllParameters());
			});
		}

		[Fact]
		public async Task WritesAndReadsParameters()
		{
			await Tried(async () =>
			{
				StartModbusDevice(ModbusRegisters, out var modbusPort);
				// Both devices run at once, each on its own pair.
				var table = StartJalmenexDevice(JalmenexParameters, out var jalmenexPort);
				var modbus = await FindDevice(ConfigurationPath("ModulesAI", "AI-4"), "1", modbusPort, new List<AdditionalStatus>());
				var jalmenex = await FindDevice(ConfigurationPath("Regulators", "TR-1"), "16", jalmenexPort, new List<AdditionalStatus>());

				Named(modbus, "Фильтр").Value = 42UL;
				Named(modbus, "Авария").Value = 1UL;
				Named(jalmenex, "Уставка").Value = 100m;
				Assert.Equal(ReadWriteStatus.Success, (await modbus.WriteAllParameters()).Status);
				Assert.Equal(ReadWriteStatus.Success, (await jalmenex.WriteAllParameters()).Status);

				var values = await modbus.DeviceCommunication.ReadParametersValues(modbus.AllDeviceParameters);
				Assert.Equal(42UL, values[Named(modbus, "Фильтр")]);
				Assert.Equal(1UL, values[Named(modbus, "Авария")]);
				// The Jalmenex write is checked in the device's own table as raw bytes, not by
				// reading it back through the configurator.
				Assert.Equal(Convert.FromHexString("42C80000"), table.Values.Single(value => value.Name == "SP").Data);
				// A successful write clears the changed flag of the written parameter.
				Assert.False(Named(jalmenex, "Уставка").IsChanged);
			});
		}

		[Fact]
		public async Task JalmenexDeviceGivenALineGetsItsJalmenexCommunication()
		{
			// The device uses 11-bit addressing, so the configuration copy below is edited to
			// match, because the stored TR-1 file says 8.
			StartJalmenexDevice(JalmenexParameters, out var portName, AddressLengthType.Bits11);
			var path = Path.Combine(_folder, "TR-1.xml");
			File.WriteAllText(path, File.ReadAllText(ConfigurationPath("Regulators", "TR-1")).Replace("addressLength=\"8\"", "addressLength=\"11\""));
			// With no connection, as the plug-in reads it for conflict resolution and the offline plug-in adds it.
			var device = DeviceFactory.CreateDevice(ConfigurationReader.ReadConfiguration(path), Plugin(16).Title);
			var channel = new SerialPortChannel(portName, 255);

			// The communication built without a connection is replaced by one on the channel,
			// which lets the online check and the time read reach the device.
			device.DeviceCommunication = Plugin(16).UpdateCommunication(device.DeviceCommunication, channel);

			Assert.Equal(DeviceOnlineStatus.Online, await device.DeviceCommunication.CheckIsOnline());
			Assert.Equal(new DateTime(2024, 3, 5, 10, 15, 30), (await device.DeviceCommunication.GetService<ITimeService>().GetTimeInfo()).DateTime);
			// Replaced again, now from its Jalmenex communication.
			device.DeviceCommunication = Plugin(16).UpdateCommunication(device.DeviceCommunication, channel);
			Assert.Equal(DeviceOnlineStatus.Online, await device.DeviceCommunication.CheckIsOnline());
		}

		[Fact]
		public async Task DeviceInfoReadsTheInfoParameters()
		{
			StartJalmenexDevice(JalmenexParameters, out var portName);
			var device = await FindDevice(ConfigurationPath("Regulators", "TR-1"), "16", portName, new List<AdditionalStatus>());

			var info = await device.DeviceCommunication.GetService<IInfoService>().GetDeviceInfo();

			// Info gives the name and the software version, in that order, as tuples whose third
			// item is null.
			Assert.Equal(new[] { Tuple.Create("Имя прибора", "TR-1", (string)null), Tuple.Create("Версия ПО", "1.0", (string)null) }, info.MainInfo);
		}

		[Fact]
		public async Task ReadsAndSetsJalmenexTime()
		{
			var table = StartJalmenexDevice(JalmenexParameters, out var portName);
			var device = await FindDevice(ConfigurationPath("Regulators", "TR-1"), "16", portName, new List<AdditionalStatus>());
			var time = device.DeviceCommunication.GetService<ITimeService>();

			Assert.Equal(new DateTime(2024, 3, 5, 10, 15, 30), (await time.GetTimeInfo()).DateTime);
			await time.SetTime(new DeviceTimeInfo(new DateTime(2031, 12, 24, 23, 59, 8), TimeZoneInfo.Local));
			// The device table is checked as raw bytes, and the read that follows must give the
			// same time back.
			Assert.Equal(Convert.FromHexString("085923241231"), table.Values.Single(value => value.Name == "CLK").Data);
			Assert.Equal(new DateTime(2031, 12, 24, 23, 59, 8), (await time.GetTimeInfo()).DateTime);
		}

		[Fact]
		public async Task UploadsFirmwareFromLocalCatalogue()
		{
			var table = StartJalmenexDevice(JalmenexParameters, out var portName);
			var device = await FindDevice(ConfigurationPath("Regulators", "TR-1"), "16", portName, new List<AdditionalStatus>());
			var firmwareService = device.DeviceCommunication.GetService<IFirmwareUpdateService>();
			var content = firmwareService.ContentFirmwareUpdate;
			var progress = new List<int>();

			// A read-only catalogue is still listed; root passes over the read-only mode, not over the immutable flag.
			var catalogue = Path.Combine(Jalmenex.Configuration.Default.JalmenexFirmwareLocalConfigsPath, "TR-1.json");
			// Both the read-only attribute and the immutable flag are set, and the finally block
			// clears both. A failing listing therefore does not leave the catalogue locked for
			// later tests.
			File.SetAttributes(catalogue, FileAttributes.ReadOnly);
			Process.Start("chattr", new[] { "+i", catalogue }).WaitForExit();
			try
			{
				// Assert.Single also requires that the catalogue lists exactly one firmware.
				content.SelectedFirmware = Assert.Single(content.Firmwares);
			}
			finally
			{
				Process.Start("chattr", new[] { "-i", catalogue }).WaitForExit();
				File.SetAttributes(catalogue, FileAttributes.Normal);
			}
			Assert.True(await firmwareService.UpdateFirmware(new SyncProgress(progress)));

			var image = File.ReadAllBytes(Path.Combine(Jalmenex.Configuration.Default.JalmenexFirmwareFilesPath, "TR-1_1.1.bin"));
			// The FirM entries, taken in index order, hold 32 bytes (four of eight). The image
			// must fill all but the last two, which stay zero.
			Assert.Equal(image.Concat(new byte[2]), table.Values.Where(value => value.Name == "FirM").OrderBy(value => value.Index).SelectMany(value => value.Data));
			// SyncProgress records every report in order, so the list must be exactly these four
			// steps.
			Assert.Equal(new[] { 25, 50, 75, 100 }, progress);
		}

		[Fact]
		public void BuildsProtocolTableOfEachKind()
		{
			var settings = new SerialPortDeviceCommunicationSettings("1", 9600, Parity.None, 8, StopBits.One, "COM1");
			var modbus = DeviceFactory.CreateDevice(ConfigurationReader.ReadConfiguration(ConfigurationPath("ModulesAI", "AI-4")), settings, null);
			var jalmenex = DeviceFactory.CreateDevice(ConfigurationReader.ReadConfiguration(ConfigurationPath("Regulators", "TR-1")), settings, null);

			var modbusTable = modbus.DeviceCommunication.GetService<IProtocolInfoService>().CreateCommunicationTable(modbus.AllDeviceParameters);
			var jalmenexTable = jalmenex.DeviceCommunication.GetService<IProtocolInfoService>().CreateCommunicationTable(jalmenex.AllDeviceParameters);

			// Seven rows for AI-4. Row 4 is Значение, read from input register 16 with function
			// 0x04 (4, as in ReadInputRegistersAsync).
			Assert.Equal(7, modbusTable.Rows.Count);
			var value = modbusTable.Rows[4];
			Assert.Equal(new object[] { "Значение", "Вход 1", (ushort)16, "0x10", (ushort)2, "0x04", "", Resources.BigEndianByte, Resources.BigEndianWord },
				value.ItemArray.Take(9));
			// The parameter in row 2 is written with function 0x10, the write-multiple-registers
			// code (16) of WriteMultipleRegistersAsync.
			Assert.Equal("0x10", modbusTable.Rows[2][Resources.WriteFunction]);
			Assert.Equal(6, jalmenexTable.Rows.Count);
			Assert.Equal(new object[] { "Вход 2", "Регулирование", "Ain", 0, 1, "int16", 2 }, jalmenexTable.Rows[4].ItemArray);
		}

		/// <summary>
		/// Progress&lt;T&gt; posts each report to a captured context or to the thread pool, so its
		/// list may be incomplete when the assertion runs. This class adds each value on the
		/// reporting thread before Report returns.
		/// </summary>
		private sealed class SyncProgress : IProgress<int>
		{
			private readonly List<int> _values;

			public SyncProgress(List<int> values)
			{
				_values = values;
			}

			public void Report(int value)
			{
				_values.Add(value);
			}
		}
	}
}
