/*
 * Builds an offline device with nested catalogues, validators, an enum, an attribute and a status,
 * and checks that a project of such devices survives a DataContract round trip, that password
 * hashes are verified, that the device list raises DevicesChanged, and that an offline device
 * refuses reading and invalid writing. All tests share OfflineDevice, and the order it adds
 * parameters in is the order AllDeviceParameters lists them, which the indexed assertions rely on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Crypto;
using Xunit;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace Configurer.CommonObjects.Tests
{
	public class ProjectTests
	{
		/// <summary>
		/// Stands for a parameter's communication data; it has no members, and being private it has
		/// to be added to the serializer's known types.
		/// </summary>
		[DataContract]
		private class Register : IParametersCommunication
		{
		}

		/// <summary>
		/// Parameters come out as Setpoint, Mode, Address, Name; key, when given, is a password
		/// hash that makes the device locked.
		/// </summary>
		private static Device OfflineDevice(string name, object key = null)
		{
			var root = new ParameterCatalogue(name, new List<ParameterCatalogue>(), new List<Parameter>(), null, new IOption[0], AccessRights.ReadWrite, 0);
			var network = new ParameterCatalogue("Network", new List<ParameterCatalogue>(), new List<Parameter>(), root, new IOption[] { new CommunicationOption() }, AccessRights.ReadWrite, 1);
			root.SubCatalogues.Add(network);
			root.Parameters.Add(new Parameter("Setpoint", AccessRights.ReadWrite, ElementType.Fixpoint, new[] { new Attribute("Unit", "°C", AccessRights.ReadOnly, ElementType.String) },
				new IOption[0], null, new FixPoint(-1234, -2), root, new NumericValidator<FixPoint>(new FixPoint(-5000, -2), new FixPoint(5000, -2))));
			var modes = new List<Enum> { new Enum("Off", 0), new Enum("On", 1) };
			root.Parameters.Add(new Parameter("Mode", AccessRights.ReadWrite, ElementType.Enum, new Attribute[0], new IOption[0], null, new EnumValue(modes, modes[1]), root));
			network.Parameters.Add(new Parameter("Address", AccessRights.ReadWrite, ElementType.Unsigned, new Attribute[0], new IOption[] { new CommunicationOption() }, null, 16ul, network,
				new NumericValidator<ulong>(1, 247)));
			network.Parameters.Add(new Parameter("Name", AccessRights.ReadWrite, ElementType.String, new Attribute[0], new IOption[0], new Register(), "Boiler", network, new BaseStringValidator(16)));
			// An offline communication with an empty service dictionary.
			var communication = new DeviceOfflineCommunication(new Dictionary<string, IDeviceService>(), "Modbus RTU", "1.2");
			return new Device(root, communication, name, new List<AdditionalStatus> { new AdditionalStatus(ErrorLevel.Warning, "partial read") }, key);
		}

		[Fact]
		public void SavedProjectOpensWithItsDevicesAndValues()
		{
			var project = new Project { ProjectName = "Plant" };
			project.AddDevice(OfflineDevice("First"));
			project.AddDevice(OfflineDevice("Second", new CryptoService().GenerateHash("secret")));
			project.Devices.First().AllDeviceParameters.Single(p => p.Name == "Address").Value = 32ul;

			// The project names the types it needs to serialize; Register is added because only
			// this test knows it.
			var serializer = new DataContractSerializer(typeof(Project), project.GetKnownTypes().Append(typeof(Register)));
			Project opened;
			using(var stream = new MemoryStream())
			{
				serializer.WriteObject(stream, project);
				// Rewinding makes the reader start at the first written byte.
				stream.Position = 0;
				opened = (Project)serializer.ReadObject(stream);
			}

			Assert.Equal("Plant", opened.ProjectName);
			Assert.True(opened.IsUpToDateVersion);
			// Devices keep their ids, so the opened project refers to the same devices.
			Assert.Equal(project.Devices.Select(d => d.Id), opened.Devices.Select(d => d.Id));
			var first = opened.Devices.First();
			// Values come back in catalogue order with the edit to Address (32) kept; Mode is
			// compared with the original's value.
			Assert.Equal(new object[] { new FixPoint(-1234, -2), project.Devices.First().AllDeviceParameters[1].Value, 32ul, "Boiler" },
				first.AllDeviceParameters.Select(p => p.Value));
			// FullName joins device name, catalogues and parameter name with dots.
			Assert.Equal("First.Network.Address", first.AllDeviceParameters[2].FullName);
			// Neither a new attribute nor a loaded one counts as changed.
			Assert.False(project.Devices.First().AllDeviceParameters[0].Attributes.Single().IsChanged);
			Assert.Equal("°C", first.AllDeviceParameters[0].Attributes.Single().Value);
			Assert.False(first.AllDeviceParameters[0].Attributes.Single().IsChanged);
			Assert.Equal("partial read", first.Statuses.Single().Message);
			// After loading, the communication points back to the device that owns it.
			Assert.Same(first, first.DeviceCommunication.CurrentDevice);
			Assert.Equal("Modbus RTU", first.DeviceCommunication.ProtocolName);
			Assert.False(first.IsLocked);
			// Only the device saved with a key opens locked.
			Assert.True(opened.Devices.Last().IsLocked);

			// The loaded validator still guards the value.
			first.AllDeviceParameters[2].Value = 300ul;
			Assert.True(first.AllDeviceParameters[2].IsValueError);
		}

		[Fact]
		public void PasswordIsVerifiedAgainstTheStoredHash()
		{
			var device = OfflineDevice("Locked", new CryptoService().GenerateHash("secret"));

			Assert.True(device.IsPasswordProtected);
			Assert.True(device.VerifyPassword("secret"));
			// Verification is case-sensitive, and the device made without a key does not accept
			// the password tried.
			Assert.False(device.VerifyPassword("Secret"));
			Assert.False(OfflineDevice("Open").VerifyPassword(""));
		}

		[Fact]
		public void AddingInsertingAndRemovingDevicesRaiseDevicesChanged()
		{
			var project = new Project();
			var raised = 0;
			project.DevicesChanged += (sender, args) => raised++;
			var first = OfflineDevice("First");
			var second = OfflineDevice("Second");
			var third = OfflineDevice("Third");

			project.AddDevice(first);
			project.AddDevice(second);
			// InsertDevice puts third directly after first, ahead of second.
			project.InsertDevice(first, third);
			Assert.Equal(new[] { first, third, second }, project.Devices);

			project.RemoveDevice(third);
			// Removing a device no longer present changes nothing and raises no event, so the
			// count is 4: two adds, one insert, one remove.
			project.RemoveDevice(third);
			Assert.Equal(new[] { first, second }, project.Devices);
			Assert.Equal(4, raised);
		}

		[Fact]
		public async Task DeviceWithoutConnectionIsOffline()
		{
			var device = OfflineDevice("Stored");

			Assert.Equal(DeviceOnlineStatus.Offline, await device.DeviceCommunication.CheckIsOnline());
			// With no services registered, GetService returns null instead of throwing.
			Assert.Null(device.DeviceCommunication.GetService<IDeviceService>());
			await Assert.ThrowsAsync<DeviceOfflineException>(() => device.ReadAllParameters());
		}

		[Fact]
		public async Task InvalidValueBlocksWritingAllParameters()
		{
			var device = OfflineDevice("Stored");
			// The 26 characters exceed the validator's limit of 16, so the value is in error and
			// writing all parameters is refused with an exception.
			device.AllDeviceParameters.Single(p => p.Name == "Name").Value = "a name longer than sixteen";

			await Assert.ThrowsAsync<ParameterErrorValueException>(() => device.WriteAllParameters());
		}
	}
}
