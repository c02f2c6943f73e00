/*
 * Checks that the plug-in assemblies export the contracts MainApplicationModel imports, by reading
 * their export attributes from metadata, and that a model composed from a reduced catalogue
 * creates, saves and reopens a project holding one device of each kind of communication.
 * ComposeModel is the shared way to a model; the save test first registers every communication
 * type with Project so the data of each device can be written and read back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using CommonMxCommunication;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using FenleLix.Models;
using Jalmenex.Common.ModbusConfigurations.Communications;
using Jalmenex.Common.Tools.Crypto;
using Jalmenex.Configuration;
using PluginsCommonAccessLibrary;
using WatchCommonAccessLibrary;
using Xunit;
using ConfigurationAttribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.Tests
{
	/// <summary>
	/// The start of FenleLix as App joins it, and the project kept by its MainApplicationModel. The
	/// communication plug-ins build WPF views when made, so here (no WPF) their exports are read from
	/// the assemblies' metadata, and the model is composed with the parts that can be made.
	/// </summary>
	public class ApplicationModelTests
	{
		private static MainApplicationModel ComposeModel()
		{
			// The catalogue holds only the model, Watch and TreeViewModule, so the model gets no
			// communication plug-ins and TreeViewModule is its only plug-in factory.
			var container = new CompositionContainer(new TypeCatalog(typeof(MainApplicationModel), typeof(Watch), typeof(TreeViewModule)));
			return container.GetExportedValue<MainApplicationModel>();
		}

		[Fact]
		public void AppCatalogExportsWhatTheModelImports()
		{
			var folder = AppContext.BaseDirectory;
			var files = PluginsCatalog.PluginFiles.Select(file => Path.Combine(folder, file))
				.Append(typeof(MainApplicationModel).Assembly.Location);
			// The resolver is given the application folder and the runtime's folder so types
			// referring to other assemblies can be resolved when listed.
			var resolver = new PathAssemblyResolver(Directory.GetFiles(folder, "*.dll")
				.Concat(Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll")));
			List<string> exports;
			// A MetadataLoadContext reads types without running their code; it is disposed before
			// the assertions, which only use the strings taken from it.
			using (var context = new MetadataLoadContext(resolver))
			{
				exports = files.Select(context.LoadFromAssemblyPath)
					.SelectMany(assembly => assembly.GetTypes())
					.SelectMany(type => type.GetCustomAttributesData()
						.Where(attribute => attribute.AttributeType.FullName == typeof(ExportAttribute).FullName)
						.Select(attribute => $"{type.FullName}: {((Type)attribute.ConstructorArguments[0].Value).FullName}"))
					.ToList();
			}

			Assert.Contains($"CommonMxCommunication.Communications.MainMxCommunication: {typeof(ICommunication).FullName}", exports);
			Assert.Contains($"FileConfigurationCommunication.Communications.MainCommunication: {typeof(ICommunication).FullName}", exports);
			Assert.Contains($"OfflineCommunication.MainOfflineCommunication: {typeof(IOfflineCommunication).FullName}", exports);
			Assert.Contains($"{typeof(TreeViewModule).FullName}: {typeof(ITreeViewModule).FullName}", exports);
			Assert.Contains($"{typeof(Watch).FullName}: {typeof(IWatch).FullName}", exports);
			// MainWindowViewModel is exported under its own type.
			Assert.Contains($"FenleLix.ViewModels.MainWindowViewModel: FenleLix.ViewModels.MainWindowViewModel", exports);

			// The model takes every communication: those exported as ICommunication and the offline one.
			var imports = new TypeCatalog(typeof(MainApplicationModel)).Parts.Single().ImportDefinitions.Select(import => import.ContractName).ToList();
			Assert.Contains(AttributedModelServices.GetContractName(typeof(ICommunication)), imports);
			Assert.Contains(AttributedModelServices.GetContractName(typeof(IOfflineCommunication)), imports);

			var model = ComposeModel();
			// Assert.Single makes sure TreeViewModule is the only factory.
			Assert.IsType<TreeViewModule>(Assert.Single(model.PluginsFactories));
			Assert.IsType<Watch>(model.Watch);
			Assert.NotNull(model.Project);
		}

		[Fact]
		public void NewSaveAndOpenProjectWithDeviceOfEachCommunication()
		{
			// Points the program data folder into the test output, so the default Modbus
			// configuration path finds AI-4.xml there.
			Environment.SetEnvironmentVariable(Default.ProgramDataVariable, Path.Combine(AppContext.BaseDirectory, "ProgramData"));
			var configurationPath = Path.Combine(Default.ModbusDevicesConfigurationPath, "ModulesAI", "AI-4.xml");
			// The types the plug-ins give as KnownTypes (MX, file-configured).
			Project.AddKnownTypes(CommonFileKnownTypes.KnownTypes);
			Project.AddKnownTypes(DeviceModbusConnection.KnownTypes.Append(typeof(MxDeviceCommunication)));
			// The Modbus register communications of the file-configured device must be known to
			// the serializer as well.
			Project.AddKnownTypes(new[]
			{
				typeof(ModbusCoilsCommunication), typeof(ModbusDiscreteInputsCommunication), typeof(ModbusHoldingRegistryCommunication),
				typeof(ModbusInputRegistersCommunication), typeof(ModbusParameterCommunication)
			});

			var model = ComposeModel();
			var changes = 0;
			// Counts ProjectChanged raises over the whole test.
			model.ProjectChanged += (sender, args) => changes++;
			model.NewProject();

			var settings = new SerialPortDeviceCommunicationSettings("1", 9600, Parity.None, 8, StopBits.One, "COM1");
			// Built from the configuration with serial settings, so the device has a serial Modbus
			// communication.
			var fileDevice = DeviceFactory.CreateDevice(ConfigurationReader.ReadConfiguration(configurationPath), settings, null);
			// As the offline plug-in adds a device: from the stored configuration, with no connection.
			var offlineDevice = DeviceFactory.CreateDevice(ConfigurationReader.ReadConfiguration(configurationPath), "Modbus RTU");
			// An MX device's IP parameters hold IPAddress values and limits.
			var mxRoot = new ParameterCatalogue("MX", new List<ParameterCatalogue>(), new List<Parameter>(), null, new IOption[0], AccessRights.ReadWrite, 0);
			mxRoot.Parameters.Add(new Parameter("IP", AccessRights.ReadWrite, ElementType.Ip,
				new[] { new ConfigurationAttribute("Min", IPAddress.Any, AccessRights.ReadOnly, ElementType.Ip) }, new IOption[0], null, IPAddress.Loopback, mxRoot));
			// Made with a password hash, so the MX device is saved locked.
			var mxDevice = new Device(mxRoot, new MxDeviceCommunication("127.0.0.1", MxDeviceCommunication.DefaultPort, 1), "MX",
				null, new CryptoService().GenerateHash("secret"));
			model.Project.AddDevices(new[] { fileDevice, offlineDevice, mxDevice });

			// A unique file in the temporary folder, deleted in finally even when an assertion
			// fails.
			var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.prj");
			try
			{
				model.SaveProject(path);
				// Saving records the file path; a new project clears it along with the devices.
				Assert.Equal(path, model.ProjectFilePath);

				model.NewProject();
				Assert.Null(model.ProjectFilePath);
				Assert.Empty(model.Project.Devices);

				model.OpenProject(path);
				// Three raises over the two NewProject calls, SaveProject and OpenProject.
				Assert.Equal(3, changes);
				Assert.Equal(path, model.ProjectFilePath);
				// The opened project takes its name from the file name without extension.
				Assert.Equal(Path.GetFileNameWithoutExtension(path), model.Project.ProjectName);
				var devices = model.Project.Devices.ToList();
				// Each device comes back with its own communication type, in the saved order.
				Assert.Equal(new[] { typeof(DeviceModbusSerialCommunication), typeof(DeviceOfflineCommunication), typeof(MxDeviceCommunication) },
					devices.Select(device => device.DeviceCommunication.GetType()));
				Assert.Equal(fileDevice.AllDeviceParameters.Select(parameter => parameter.Name), devices[0].AllDeviceParameters.Select(parameter => parameter.Name));
				Assert.Equal(fileDevice.DeviceCommunication.Address, devices[0].DeviceCommunication.Address);
				Assert.Equal(offlineDevice.DeviceCommunication.GetServices().Keys, devices[1].DeviceCommunication.GetServices().Keys);
				// The IP value and the attribute's IPAddress limit survive saving.
				Assert.Equal(IPAddress.Loopback, devices[2].AllDeviceParameters.Single().Value);
				Assert.Equal(IPAddress.Any, devices[2].AllDeviceParameters.Single().Attributes.Single().Value);
				Assert.True(devices[2].IsLocked);
				Assert.True(devices[2].VerifyPassword("secret"));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
