extern alias device;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Services;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.Factories;
using FenleLix.Tools;
using FenleLix.ViewModels.AddDevicesViewModels;
using FenleLix.ViewModels.TreeViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using Xunit;
using MxSample = device::ModbusDevice.MxSample;
using ConfigurationAttribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.Tests
{
	/// <summary>
	/// The view models of FenleLix's jobs that run without WPF, joined as the program joins them.
	/// </summary>
	public class ViewModelTests : IDisposable
	{
		private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
		private Process _device;

		public void Dispose()
		{
			if (_device != null)
			{
				_device.Kill();
				_device.WaitForExit();
			}
			Directory.Delete(_folder, true);
		}

		/// <summary>
		/// The sample MX device (encrypted with the password, if one is given) on the Modbus stand-in;
		/// returns its communication.
		/// </summary>
		private MxDeviceCommunication StartMxDevice(string password)
		{
			MxSample.Write(_folder, password);
			_device = Process.Start(new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
			{
				RedirectStandardOutput = true,
				ArgumentList = { Path.Combine(AppContext.BaseDirectory, "ModbusDevice.dll"), "tcp", "0", _folder }
			});
			var listening = _device.StandardOutput.ReadLine();
			return new MxDeviceCommunication("127.0.0.1", int.Parse(listening.Substring(listening.LastIndexOf(':') + 1)), 1);
		}

		private static async Task Finished(System.Windows.Input.ICommand command)
		{
			while (((AsyncCommand)command).IsExecuting)
			{
				await Task.Delay(20);
			}
		}

		[Fact]
		public void TreeEditorsOpenForTheRightsThatTheDeviceWrites()
		{
			// The rights the plug-ins give writable parameters (and attributes), and a read-only one.
			foreach (var rights in new[] { AccessRights.ReadWrite, AccessRights.WriteOnly, AccessRights.ReadWriteByPassword, AccessRights.ReadOnly })
			{
				var parameter = new Parameter("Setpoint", rights, ElementType.Unsigned,
					new[] { new ConfigurationAttribute("Max", 100ul, rights, ElementType.Unsigned) }, new IOption[0], null, 5ul, null);

				var node = new ParameterViewModel(parameter, new TypableValueFactory());

				Assert.Equal(rights != AccessRights.ReadOnly, node.IsEnabled);
				Assert.Equal(rights != AccessRights.ReadOnly, ((AttributeViewModel)Assert.Single(node.Children)).IsEnabled);
			}
		}

		[Fact]
		public async Task PasswordProtectedMxDeviceIsReadAgainWithThePasswordAndAdded()
		{
			var locked = await StartMxDevice("secret").RereadDevice(string.Empty, CancellationToken.None);
			var main = ViewModelSource.Create(() => new AddDeviceMainViewModel(new Project(), null));
			var selection = ViewModelSource.Create(() => new DevicesSelectionViewModel(main));
			main.DevicesViewModel = selection;
			selection.AddDevice(locked);
			var grid = selection.GridViewModel;
			Assert.False(grid.FoundedDevices.Single().IsSelectable);

			// The row chosen in the grid asks for the password.
			grid.SelectedDevice = grid.FoundedDevices.Single();
			grid.DataGridSelectionChangedCommand.Execute(null);
			Assert.True(grid.IsPasswordPopupOpen);
			grid.DevicePassword = "secret";
			grid.PopupOkCommand.Execute(null);
			await Finished(grid.PopupOkCommand);

			var found = Assert.Single(grid.FoundedDevices);
			Assert.True(found.IsSelected);
			Assert.NotEmpty(found.Device.AllDeviceParameters);
			Assert.True(found.Device.VerifyPassword("secret"));
		}

		[Fact]
		public void ConflictResolutionByFlashingAnMxDeviceLetsTheFirmwareFileBePicked()
		{
			var communication = new MxDeviceCommunication("127.0.0.1", MxDeviceCommunication.DefaultPort, 1);
			var device = new Device(null, communication, "MX210");

			var wizard = ViewModelSource.Create(() => new UpdateFirmwareViewModel(new FirmwareUpdateService(communication), null, device, UpdateFirmwareMode.ConflictResolution));
			wizard.Initialize();

			Assert.IsAssignableFrom<FirmwareSelectionViewModel>(wizard.CurrentPage);
		}
	}
}
