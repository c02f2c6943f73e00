/*
 * Exercises FenleLix view models without WPF, building them with ViewModelSource and running their
 * commands the way the program does. Async commands only start when executed, so the tests poll
 * Finished before they check the outcome. Interfaces the view models depend on are answered by
 * Fake proxies, which are keyed on member name. The MX tests run ModbusDevice.dll in a separate
 * process that serves a sample written to the test's own temp folder. xUnit makes a new instance
 * for each test, and Dispose ends that process and deletes the folder.
 */
extern alias device;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Services;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Properties;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using Configurer.CommonObjects.ValueTypes;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.Factories;
using FenleLix.Models;
using FenleLix.Tools;
using FenleLix.ViewModels;
using FenleLix.ViewModels.AddDevicesViewModels;
using FenleLix.ViewModels.TreeViewModelDataTypes;
using FenleLix.ViewModels.TreeViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using Jalmenex.Common.Tools.Crypto;
using PluginsCommonAccessLibrary.Enums;
using Xunit;
using MxSample = device::ModbusDevice.MxSample;
using ConfigurationAttribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;
using ConfigurationEnum = Configurer.CommonObjects.ValueTypes.Enum;

namespace FenleLix.Tests
{
	/// <summary>
	/// The view models of FenleLix's jobs that run without WPF, joined as the program joins them.
	/// </summary>
	public class ViewModelTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own folder. StartMxDevice writes the device sample here, and
		/// the project test saves here. Dispose deletes it recursively.
		/// </summary>
		private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
		/// <summary>
		/// Set only by StartMxDevice, so it stays null in tests that start no device process.
		/// </summary>
		private Process _device;

		public void Dispose()
		{
			if (_device != null)
			{
				// The process is killed and awaited before the folder is deleted because the
				// process was started with that folder as its argument.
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
			// The sample must exist in the folder before the process starts, since the folder is
			// passed to it as its last argument.
			MxSample.Write(_folder, password);
			// DOTNET_HOST_PATH is used when the test host sets it; otherwise "dotnet" is resolved
			// from PATH. Output is redirected so the first line can be read back below.
			_device = Process.Start(new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
			{
				RedirectStandardOutput = true,
				ArgumentList = { Path.Combine(AppContext.BaseDirectory, "ModbusDevice.dll"), "tcp", "0", _folder }
			});
			// ReadLine blocks until the process prints its first line. The port is taken from the
			// text after the last colon, so a line ending in ":5020" gives 5020.
			var listening = _device.StandardOutput.ReadLine();
			return new MxDeviceCommunication("127.0.0.1", int.Parse(listening.Substring(listening.LastIndexOf(':') + 1)), 1);
		}

		/// <summary>
		/// Executing a DevExpress AsyncCommand only starts its task. This polls every 20 ms until
		/// IsExecuting turns false, so the caller sees the finished state. The cast means only
		/// AsyncCommand instances can be passed.
		/// </summary>
		private static async Task Finished(System.Windows.Input.ICommand command)
		{
			while (((AsyncCommand)command).IsExecuting)
			{
				await Task.Delay(20);
			}
		}

		/// <summary>
		/// An interface whose members answer by name; null gives the default of the member's type.
		/// </summary>
		public class Fake<T> : DispatchProxy
		{
			/// <summary>
			/// Set by With right after the proxy is made. DispatchProxy.Create builds the instance
			/// through a parameterless constructor, so the delegate cannot be passed in earlier.
			/// </summary>
			private Func<string, object> _answer;

			/// <summary>
			/// Create&lt;T, Fake&lt;T&gt;&gt; returns the proxy typed as T. The double cast through
			/// object reaches the proxy class itself so its field can be set.
			/// </summary>
			public static T With(Func<string, object> answer)
			{
				var fake = Create<T, Fake<T>>();
				((Fake<T>)(object)fake)._answer = answer;
				return fake;
			}

			/// <summary>
			/// Every interface call arrives here with its method name. Property getters arrive as
			/// "get_Name", which is why the tests match "get_Title" or "get_File". When the answer
			/// is null, value types get their default (false for bool, zero for an enum) and void
			/// and reference types get null.
			/// </summary>
			protected override object Invoke(MethodInfo method, object[] args)
			{
				var type = method.ReturnType;
				return _answer(method.Name) ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
			}
		}

		/// <summary>
		/// Looping over four rights shows that only ReadOnly disables a parameter node and its
		/// attribute child. WriteOnly and ReadWriteByPassword count as writable.
		/// </summary>
		[Fact]
		public void TreeEditorsOpenForTheRightsThatTheDeviceWrites()
		{
			// The rights the plug-ins give writable parameters (and attributes), and a read-only one.
			foreach (var rights in new[] { AccessRights.ReadWrite, AccessRights.WriteOnly, AccessRights.ReadWriteByPassword, AccessRights.ReadOnly })
			{
				// The attribute carries the same rights as its parameter, so the single child node
				// must follow the same enabled rule.
				var parameter = new Parameter("Setpoint", rights, ElementType.Unsigned,
					new[] { new ConfigurationAttribute("Max", 100ul, rights, ElementType.Unsigned) }, new IOption[0], null, 5ul, null);

				var node = new ParameterViewModel(parameter, new TypableValueFactory());

				Assert.Equal(rights != AccessRights.ReadOnly, node.IsEnabled);
				Assert.Equal(rights != AccessRights.ReadOnly, ((AttributeViewModel)Assert.Single(node.Children)).IsEnabled);
			}
		}

		/// <summary>
		/// An MX device encrypted with "secret" is first read with an empty password, which leaves
		/// its row unselectable. Entering the password in the grid's popup rereads the device and
		/// adds it with its parameters.
		/// </summary>
		[Fact]
		public async Task PasswordProtectedMxDeviceIsReadAgainWithThePasswordAndAdded()
		{
			var locked = await StartMxDevice("secret").RereadDevice(string.Empty, CancellationToken.None);
			// ViewModelSource.Create builds the DevExpress POCO subclass that generates the
			// commands used below, such as DataGridSelectionChangedCommand and PopupOkCommand.
			var main = ViewModelSource.Create(() => new AddDeviceMainViewModel(new Project(), null));
			var selection = ViewModelSource.Create(() => new DevicesSelectionViewModel(main));
			// The two view models point at each other: the selection got main in its constructor,
			// and main gets the selection here.
			main.DevicesViewModel = selection;
			selection.AddDevice(locked);
			var grid = selection.GridViewModel;
			Assert.False(grid.FoundedDevices.Single().IsSelectable);

			// The row chosen in the grid asks for the password.
			grid.SelectedDevice = grid.FoundedDevices.Single();
			// Choosing a row that is not selectable opens the password popup rather than selecting
			// the row.
			grid.DataGridSelectionChangedCommand.Execute(null);
			Assert.True(grid.IsPasswordPopupOpen);
			grid.DevicePassword = "secret";
			grid.PopupOkCommand.Execute(null);
			// PopupOkCommand rereads the device asynchronously, so the grid is checked only after
			// the command finishes.
			await Finished(grid.PopupOkCommand);

			// Single shows that the reread device takes the place of the locked row rather than
			// adding a second row.
			var found = Assert.Single(grid.FoundedDevices);
			Assert.True(found.IsSelected);
			Assert.NotEmpty(found.Device.AllDeviceParameters);
			Assert.True(found.Device.VerifyPassword("secret"));
		}

		/// <summary>
		/// No device process is started. The test checks only which page a ConflictResolution
		/// wizard for an MX210 shows first.
		/// </summary>
		[Fact]
		public void ConflictResolutionByFlashingAnMxDeviceLetsTheFirmwareFileBePicked()
		{
			var communication = new MxDeviceCommunication("127.0.0.1", MxDeviceCommunication.DefaultPort, 1);
			var device = new Device(null, communication, "MX210");

			var wizard = ViewModelSource.Create(() => new UpdateFirmwareViewModel(new FirmwareUpdateService(communication), null, device, UpdateFirmwareMode.ConflictResolution));
			wizard.Initialize();

			Assert.IsAssignableFrom<FirmwareSelectionViewModel>(wizard.CurrentPage);
		}

		[Fact]
		public void FixPointTextKeepsTheIntegerDigitsAndTheSeparatorOfTheBindingCulture()
		{
			// The converters and value types are reached through reflection by their full names,
			// then run through Convert with an explicit culture.
			var fenleLix = new ConverterContext().FenleLix;
			// Creates the converter and a value of the given type that wraps the FixPoint. It then
			// calls Convert in IValueConverter order (value, target type, parameter, culture),
			// with the invariant culture as the binding culture.
			object Show(string converter, string value, FixPoint fixPoint)
			{
				var instance = Activator.CreateInstance(fenleLix.GetType(converter));
				return instance.GetType().GetMethod("Convert").Invoke(instance,
					new[] { Activator.CreateInstance(fenleLix.GetType(value), fixPoint), typeof(string), null, CultureInfo.InvariantCulture });
			}
			var thread = CultureInfo.CurrentCulture;
			// InvariantCulture is read-only, so a clone is made before its separator is changed to
			// a comma. Any output that took the thread's culture would therefore show a comma.
			CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
			try
			{
				// FixPoint(1500, 0) must keep all four integer digits and end with the binding
				// culture's "." separator.
				Assert.Equal("1500.", Show("FenleLix.Converters.FixPointFloatConverter", "FenleLix.ViewModels.TreeViewModelDataTypes.FixpointViewModel", new FixPoint(1500, 0)));
				Assert.Equal("1500.", Show("FenleLix.Converters.WatchFixPointFloatConverter", "FenleLix.Classes.WatchValueFixPoint", new FixPoint(1500, 0)));
				// The binding culture (here the invariant one) gives the separator, not the thread's.
				Assert.Equal("1.5", Show("FenleLix.Converters.WatchFixPointFloatConverter", "FenleLix.Classes.WatchValueFixPoint", new FixPoint(1500, -3)));
			}
			finally
			{
				// Restored in finally so a failed assertion does not leave later tests on this
				// thread with the comma culture.
				CultureInfo.CurrentCulture = thread;
			}
		}

		/// <summary>
		/// Bit masks must compare, round-trip and size using their full 64-bit value and their
		/// MaxValue attribute. Enumeration clones must be equal and hash alike.
		/// </summary>
		[Fact]
		public void TreeValuesCompareByTheirWholeValue()
		{
			// The MaxValue attribute gives the mask its width. The tests pass ulong.MaxValue,
			// uint.MaxValue, a string and a negative long.
			BitMaskViewModel Mask(ulong bits, object maxValue) => new BitMaskViewModel(bits,
				new[] { new ConfigurationAttribute(Descriptor.MaxValue, maxValue, AccessRights.ReadWrite, ElementType.Unsigned) }, "Flags");

			// 0x1_0000_0001 and 0x1 differ only in bit 32. Their inequality shows that comparison
			// does not stop at 32 bits.
			Assert.NotEqual(Mask(0x1_0000_0001, ulong.MaxValue), Mask(0x1, ulong.MaxValue));
			var topBit = Mask(0x8000_0000, uint.MaxValue);
			// Writing the displayed value back must keep bit 31 of a 32-bit mask, leaving
			// ModelValue at 0x8000_0000 rather than some other 64-bit value.
			topBit.Value = topBit.Value;
			Assert.Equal(0x8000_0000ul, topBit.ModelValue);
			// A maximum that is no unsigned number gives a mask of no width.
			Assert.Equal(0, Mask(5, "wide").MaxLength);
			Assert.Equal(0, Mask(5, -1L).MaxLength);

			var options = new List<ConfigurationEnum> { new ConfigurationEnum("Off", 0), new ConfigurationEnum("On", 1) };
			var enumeration = new EnumerationViewModel(new EnumValue(options, options[1]));
			// HashSet.Contains needs the clone both to equal the original and to give the same
			// hash code.
			Assert.Contains(enumeration.Clone(), new HashSet<object> { enumeration });
		}

		/// <summary>
		/// Editing an attribute view model that was passed to a catalogue view model must move the
		/// catalogue's status from Ok to Edited.
		/// </summary>
		[Fact]
		public void AttributeEditMarksTheCatalogueHoldingItEdited()
		{
			var factory = new TypableValueFactory();
			var attribute = new AttributeViewModel(new ConfigurationAttribute("Max", 100ul, AccessRights.ReadWrite, ElementType.Unsigned), factory);
			var catalogue = new ParameterCatalogueViewModel(new ParameterCatalogue("Settings", new List<ParameterCatalogue>(), new List<Parameter>(),
				null, new IOption[0], AccessRights.ReadWrite, 0), factory, new[] { attribute });

			Assert.Equal(Statuses.Ok, catalogue.Status);
			// Assigning the value to itself is enough to count as an edit.
			attribute.Value = attribute.Value;

			Assert.Equal(Statuses.Edited, catalogue.Status);
		}

		/// <summary>
		/// The replaced channel reports that a password is needed, and its password service answers
		/// every call with its type's default. A wrong password must leave the popup open and keep
		/// the device's stored key.
		/// </summary>
		[Fact]
		public void WrongPasswordForTheReplacedChannelIsNotStoredAsTheDeviceKey()
		{
			// The communication reports protocol "MX" and DevicePasswordNeeded, and hands out a
			// password service whose members all return defaults.
			var communication = Fake<IDeviceCommunication>.With(name => name switch
			{
				"get_ProtocolName" => "MX",
				"CheckIsOnline" => Task.FromResult(DeviceOnlineStatus.DevicePasswordNeeded),
				"GetService" => Fake<IPasswordService>.With(_ => null),
				_ => null
			});
			// The plug-in offers one Ethernet channel, and UpdateCommunication returns the
			// communication above.
			var plugin = Fake<ICommunication>.With(name => name switch
			{
				"get_Title" => "MX",
				"get_Channels" => new[] { new CommunicationChannel("Ethernet", Guid.NewGuid(), 0) },
				"UpdateCommunication" => communication,
				_ => null
			});
			// The device starts with the hash of "secret" as its key. The assertion at the end
			// compares against this same value.
			var key = new CryptoService().GenerateHash("secret");
			var device = new Device(null, communication, "MX210", null, key);
			var replace = ViewModelSource.Create(() => new ReplaceCommunicationViewModel(device, new[] { plugin }, new object()));

			replace.DevicePassword = "wrong";
			replace.PopupOkCommand.Execute(null);

			Assert.True(replace.IsPasswordPopupOpen);
			Assert.Equal(key, device.Key);
		}

		/// <summary>
		/// Runs the wizard twice. In the first run UpdateFirmware throws DeviceConflictException;
		/// in the second it succeeds while the device then reports offline. The wizard must end on
		/// the error page or the final page respectively, and allow closing in both cases.
		/// </summary>
		[Fact]
		public async Task FirmwareWizardOffersRetryAfterAFailedUploadAndKeepsTheFinalPageAfterAnUpdate()
		{
			foreach (var conflict in new[] { true, false })
			{
				// The content service offers an empty firmware list. Every other member gives its
				// default.
				var content = Fake<IFirmwareContentUpdate>.With(name => name == "get_Firmwares" ? new ObservableCollection<IFirmwareContent>() : null);
				var service = Fake<IFirmwareUpdateService>.With(name => name switch
				{
					"get_ContentFirmwareUpdate" => content,
					"get_AdditionalCommands" => new AdditionalUpdateServiceCommand[0],
					"UpdateFirmware" => conflict ? Task.FromException<bool>(new DeviceConflictException("1")) : Task.FromResult(true),
					_ => null
				});
				// The device restarts with its new firmware, so the check after the update finds it offline.
				var communication = Fake<IDeviceCommunication>.With(name =>
					name == "CheckIsOnline" ? Task.FromException<DeviceOnlineStatus>(new DeviceOfflineException("1")) : null);
				var wizard = ViewModelSource.Create(() => new UpdateFirmwareViewModel(service, null, new Device(null, communication, "MX210"), UpdateFirmwareMode.ConflictResolution));
				((ISupportServices)wizard).ServiceContainer.RegisterService(Fake<INotificationService>.With(_ =>
					Fake<INotification>.With(__ => Task.FromResult(NotificationResult.Dropped))));
				// The notification service is registered before Initialize, and each notification
				// it shows completes at once as Dropped.
				wizard.Initialize();

				// The cast requires the first page of this wizard to be the confirmation page. Its
				// UploadFirmware is an AsyncCommand, so it is awaited with Finished.
				var upload = ((FirmwareConfirmationViewModel)wizard.CurrentPage).UploadFirmware;
				upload.Execute(null);
				await Finished(upload);

				// A conflict must lead to FirmwareErrorViewModel. A successful update must stay on
				// FirmwaveFinalPageViewModel even though the online check afterwards throws.
				Assert.IsAssignableFrom(conflict ? typeof(FirmwareErrorViewModel) : typeof(FirmwaveFinalPageViewModel), wizard.CurrentPage);
				Assert.True(wizard.AllowClose);
			}
		}

		/// <summary>
		/// Saving must clear IsChanged only when the file is actually written. A cancelled, failed
		/// or blocked save must leave it set, and the close check must then refuse to close.
		/// </summary>
		[Fact]
		public void ProjectCountsAsSavedOnlyOnceWritten()
		{
			// The main window's view model over the model, without the ribbon and windows that its
			// constructor builds from WPF; its private commands are called by name.
			var model = new MainApplicationModel();
			// GetUninitializedObject skips the constructor, so _model and _project must be set by
			// reflection before any command runs.
			var main = (MainWindowViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MainWindowViewModel));
			typeof(MainWindowViewModel).GetField("_model", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, model);
			typeof(MainWindowViewModel).GetField("_project", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, model.Project);
			// Invokes a private parameterless method by name and returns its result, which is null
			// for a void method. Exceptions arrive wrapped in TargetInvocationException.
			object Run(string command) => typeof(MainWindowViewModel).GetMethod(command, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, null);
			FileInfo chosen = null;
			// ShowDialog reports true only once chosen is set, and File returns chosen. With
			// chosen still null, the first Save As acts as a cancelled dialog.
			main.ServiceContainer.RegisterService(Fake<ISaveFileDialogService>.With(name => name == "ShowDialog" ? chosen != null : name == "get_File" ? chosen : null));
			// Every question is answered Yes, including the one CheckForChanges asks before
			// closing.
			main.ServiceContainer.RegisterService(Fake<IMessageBoxService>.With(_ => MessageResult.Yes));
			// Marks the project as changed, so IsChanged is true before any save.
			model.Project.RefreshLastChangesTime();

			// Save As cancelled, then failed (no such folder), then done.
			Run("SaveProjecAs");
			Assert.True(main.IsChanged);
			// The "missing" subfolder does not exist, so this save fails and IsChanged must stay
			// true.
			chosen = new FileInfo(Path.Combine(_folder, "missing", "project.prj"));
			Run("SaveProjecAs");
			Assert.True(main.IsChanged);
			chosen = new FileInfo(Path.Combine(_folder, "project.prj"));
			Run("SaveProjecAs");
			Assert.False(main.IsChanged);

			// Saved again to its file, which can no longer be written; the question before closing then
			// keeps the window open.
			model.Project.RefreshLastChangesTime();
			// Replacing the saved file with a directory of the same path makes the next write to
			// it fail.
			File.Delete(chosen.FullName);
			Directory.CreateDirectory(chosen.FullName);
			Run("SaveProject");
			Assert.True(main.IsChanged);
			// The user answered Yes to saving but the save failed, so CheckForChanges returns
			// false and the window stays open.
			Assert.False((bool)Run("CheckForChanges"));
		}
	}
}
