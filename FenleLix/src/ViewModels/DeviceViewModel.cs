/*
 * Presents one configuration Device in the UI. It wraps the device, shows the device's parameter
 * tree in the plugin view, and derives display values: name, address, image and one top status.
 * The top status is drawn from two lists. One holds device-level Locked and Conflict markers; the
 * other holds the non-null statuses of every parameter. Both lists are refreshed from device and
 * parameter events and from messenger broadcasts filtered by the device address. The async
 * operations set IsBusy while they run, which disables the context menu, and turn their results
 * and exceptions into notifications and online or conflict flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Configurer.CommonObjects;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.Factories;
using FenleLix.Messages;
using FenleLix.Properties;
using FenleLix.Views;
using Jalmenex.Common.Tools.Logging;
using PluginsCommonAccessLibrary;

namespace FenleLix.ViewModels
{
	/// <summary>
	/// With this attribute, DevExpress ViewModelSource generates a subclass that supplies property
	/// change notification. The RaisePropertyChanged calls below depend on the instance having been
	/// created that way.
	/// </summary>
	[POCOViewModel]
    public class DeviceViewModel
    {
		/// <summary>
		/// Set only by the full constructor. With the one-argument constructor it stays null, so
		/// PluginContentControl yields null.
		/// </summary>
		private readonly ITreeView _pluginView;
		private bool _isBusy;
		private readonly Device _device;
	    /// <summary>
	    /// Created only by the full constructor and added as the last group of DeviceContextMenu.
	    /// Its buttons are re-enabled when the device is unlocked.
	    /// </summary>
	    private readonly List<MenuButtonViewModel> _devicePrivateCommands;
	    /// <summary>
	    /// Holds device-level markers (LockedStatus, ConflictStatus). TopStatus merges them with
	    /// ParametersStatuses.
	    /// </summary>
	    private List<IStatus> DeviceStatuses { get; } = new List<IStatus>();

		public System.Windows.Input.ICommand MousePressCommand { get; }

		public Device Device => _device;

	    public virtual string Name => _device.DeviceName;

	    /// <summary>
	    /// Empty when there is no communication or its address is blank. Otherwise the address is
	    /// prefixed with the localized label, e.g. "COM3" becomes "&lt;AddressTxt&gt;: COM3".
	    /// </summary>
	    public virtual string Address => string.IsNullOrWhiteSpace(_device.DeviceCommunication?.Address)
				? string.Empty
				: $"{MainResources.AddressTxt}: {_device.DeviceCommunication.Address}";

	    public string AdditionalInfo => _device.DeviceCommunication == null ? string.Empty : _device.DeviceCommunication.AdditionalInfo;

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				// The early return skips the menu walk and the notification when the value does
				// not change.
				if (value == _isBusy)
					return;
				_isBusy = value;
                // Busy disables every item in every menu group, and clearing busy enables all of
                // them again.
                foreach (var menu in DeviceContextMenu)
                foreach (var item in menu)
                    item.IsEnabled = !value;
                this.RaisePropertyChanged(vm => vm.IsBusy);
			}
		}

	    public bool IsLocked
	    {
		    get { return Device.IsLocked; }
		    set
		    {
			    // Writes through to Device. Unlocking removes every LockedStatus and re-enables
			    // the private commands. Locking adds no marker here; LockedStatus is added at
			    // construction or on the next parameter status change.
			    if (IsLocked == value)
				    return;
			    Device.IsLocked = value;
				if (!value)
				{
					DeviceStatuses.RemoveAll(stat => stat?.GetType() == typeof(LockedStatus));
					foreach (var button in _devicePrivateCommands)
						button.IsEnabled = true;
				}
			    // TopStatus and PluginContentControl both depend on the lock state, so both are
			    // re-raised.
			    this.RaisePropertyChanged(vm => vm.IsLocked);
			    this.RaisePropertyChanged(vm => vm.TopStatus);
			    this.RaisePropertyChanged(vm => vm.PluginContentControl);
		    }
	    }

	    public bool IsConflicted => Device.IsDeviceConflict;

		/// <summary>
		/// The device has no connection: it works through the offline communication.
		/// </summary>
		public bool OfflineMode => Device.DeviceCommunication is DeviceOfflineCommunication;

		/// <summary>
		/// Uses the communication's own image for each state, falling back to the default icon when
		/// online and its gray variant when offline.
		/// </summary>
		public Bitmap DeviceImage => Device.IsDeviceOnline 
				? Device.DeviceCommunication.OnlineImage ?? UIThemes.Icons32Pixel.DeviceMX110
				: Device.DeviceCommunication.OfflineImage ?? UIThemes.Icons32Pixel.DeviceMX110Gray;

		/// <summary>
		/// Returning null hides the parameter tree while the device is locked or conflicted.
		/// </summary>
		public ContentControl PluginContentControl => Device.IsLocked || Device.IsDeviceConflict
																? null
																: _pluginView as ContentControl;

		public List<List<MenuButtonViewModel>> DeviceContextMenu { get; set; }

		/// <summary>
		/// Assigned a freshly built list by the full constructor and by OnParameterStatusChanged
		/// instead of being edited in place.
		/// </summary>
		private IList<IStatus> ParametersStatuses { get; set; }

		/// <summary>
		/// The lowest Priority value wins. OrderBy is stable, so on a tie the device markers come
		/// before parameter statuses. For example, a marker with Priority 2 and a parameter status
		/// with Priority 1 yields the parameter status. Null when both lists are empty.
		/// </summary>
		public IStatus TopStatus => 
			DeviceStatuses.Concat(ParametersStatuses)
				.Where(status => status != null)
				.OrderBy(status => status.Priority)
				.FirstOrDefault();

		private IServiceContainer _serviceContainer;

		public IServiceContainer ServiceContainer
		{
			// Created lazily on first access and bound to this view model; NotificationService
			// resolves its service from it on every read.
			get { return _serviceContainer ?? (_serviceContainer = new ServiceContainer(this)); }
		}

		public virtual INotificationService NotificationService
		{
			get { return ServiceContainer.GetService<INotificationService>(); }
		}

		/// <summary>
		/// Sets only the device. It builds no tree, no menus and no subscriptions.
		/// </summary>
		public DeviceViewModel(Device device)
		{
			_device = device;
		}

		/// <summary>
		/// The order of steps: show the tree, seed the statuses, build the context menu, then
		/// subscribe to parameter, device and messenger events. The menu takes the additional
		/// groups first and the private command group last.
		/// </summary>
		public DeviceViewModel(Device device, ITreeView pluginView, TreeViewModelsFactory treeFactory, IEnumerable<List<MenuButtonViewModel>> additionalContextButtons = null)
		{
			_device = device;
			_pluginView = pluginView;
			_pluginView.ViewModel.ShowRootTreeNodes(new ObservableCollection<ITreeNode>
			{
				treeFactory.ConstructTree(_device.RootParameterCatalogue, Device, null)
			}, false);
			List<IStatus> statuses = new List<IStatus>();
			if (IsLocked)
				DeviceStatuses.Add(new LockedStatus());
			if (IsConflicted)
				DeviceStatuses.Add(new ConflictStatus());

			statuses.AddRange(Device.AllDeviceParameters.Select(parameter => parameter.Status)
				.Where(status => status != null));
			ParametersStatuses = statuses;
			DeviceContextMenu = new List<List<MenuButtonViewModel>>();
			// A null additionalContextButtons means no extra groups.
			DeviceContextMenu.AddRange(additionalContextButtons ?? new List<List<MenuButtonViewModel>>());
			_devicePrivateCommands = new List<MenuButtonViewModel>();
			DeviceContextMenu.Add(_devicePrivateCommands);
			
			foreach (var param in Device.AllDeviceParameters)
				param.StatusChanged += OnParameterStatusChanged;

            Device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
			Device.DeviceConflictStatusChanged += OnDeviceConflictStatusChanged;

			// Ignores messages for other addresses and assigns only when the online state actually
			// differs. Dispatcher.Invoke runs the assignment on the UI thread and blocks until it
			// is done.
			Messenger.Default.Register<DeviceOnlineStatusChangeMessage>(this, message =>
			{
				if (message.Address != _device.DeviceCommunication.Address)
					return;
				if (message.IsOnline != _device.IsDeviceOnline)
					Application.Current.Dispatcher.Invoke(() => Device.IsDeviceOnline = message.IsOnline);
			});

			// This message can only set the conflict flag; it never clears it.
			Messenger.Default.Register<DeviceConflictStatusChangeMessage>(this, message =>
			{
				if (message.Address != _device.DeviceCommunication.Address)
					return;
				if (!_device.IsDeviceConflict)
					Application.Current.Dispatcher.Invoke(() => Device.IsDeviceConflict = true);
			});

			// Broadcasts this view model itself, so any receiver can tell which device was
			// clicked.
			MousePressCommand = new DelegateCommand(() => Messenger.Default.Send(new DeviceMouseClickMessage(this)));
		}

        protected void OnDeviceOnlineStatusChanged(object sender, bool isOnline)
        {
            this.RaisePropertyChanged(vm => vm.DeviceImage);
        }

        protected void OnDeviceConflictStatusChanged(object sender, bool isConflicted)
        {
			// The add does not check for an existing ConflictStatus, while RemoveAll drops every
			// copy on clear.
			if (isConflicted)
				DeviceStatuses.Add(new ConflictStatus());
	        else 
				DeviceStatuses.RemoveAll(stat => stat?.GetType() == typeof(ConflictStatus));

			this.RaisePropertyChanged(vm => vm.TopStatus);
			this.RaisePropertyChanged(vm => vm.PluginContentControl);
		}


		/// <summary>
		/// Parameter status changes may be raised off the UI thread, so the device statuses, which
		/// the UI thread reads, are completed there along with the TopStatus notification.
		/// </summary>
		private void OnParameterStatusChanged(object sender, EventArgs eventArgs)
		{
			// Rebuilds the whole list from all parameters, not just the sender, so every change
			// costs one pass over AllDeviceParameters.
			List<IStatus> statuses = new List<IStatus>();

			statuses.AddRange(Device.AllDeviceParameters.Select(parameter => parameter.Status)
				.Where(status => status != null));
			ParametersStatuses = statuses;
			Application.Current.Dispatcher.Invoke(() =>
			{
				// A locked or conflicted device gets its status once, however many parameters change.
				if (IsLocked && DeviceStatuses.All(stat => stat?.GetType() != typeof(LockedStatus)))
					DeviceStatuses.Add(new LockedStatus());
				if (IsConflicted && DeviceStatuses.All(stat => stat?.GetType() != typeof(ConflictStatus)))
					DeviceStatuses.Add(new ConflictStatus());
				this.RaisePropertyChanged(vm => vm.TopStatus);
			});
		}

		public async Task ReadParameters()
		{
			try
			{
				// Every exit path below resets IsBusy, so the context menu is enabled again
				// whatever the outcome.
				IsBusy = true;
				ReadWriteResult result = await Device.ReadAllParameters();

				// PartialSuccess and Failure both list the message followed by one line per failed
				// parameter name; the device is still marked online afterwards because it
				// answered.
				if (result.Status == ReadWriteStatus.PartialSuccess || result.Status == ReadWriteStatus.Failure)
				{
					StringBuilder builder = new StringBuilder();
					builder.AppendLine(result.Message);
					foreach (Parameter param in result.FailedParameters)
					{
						builder.AppendLine(param.Name);
					}
					NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationReadParametersErrorTitle, builder.ToString(), false)).ShowAsync();
				}

				Device.IsDeviceOnline = true;
				this.RaisePropertyChanged(vm => vm.DeviceImage);
				this.RaisePropertyChanged(vm => vm.TopStatus);

				// Busy is cleared before the success notification. A PartialSuccess or Failure has
				// already produced its error notification above.
				IsBusy = false;

				if (result.Status == ReadWriteStatus.Success)
					NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationParametersReadTitle, $"{MainResources.NotificationFromDeviceTxt} {Name} {AdditionalInfo}", true)).ShowAsync();

			}
			catch (DeviceOfflineException exc)
			{
				IsBusy = false;
				// Broadcasting instead of setting the flag directly reaches every view model with
				// that address, including this one, whose handler marks the device offline.
				Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(exc.DeviceAddress, false));
				this.RaisePropertyChanged(vm => vm.TopStatus);
				this.RaisePropertyChanged(vm => vm.DeviceImage);
				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationReadParametersErrorTitle, string.Format(MainResources.ReadWriteOfflineDeviceError, $"{Name} {AdditionalInfo}"), false)).ShowAsync();
			}
			catch (DeviceConflictException exc)
			{
				IsBusy = false;
				// A conflict means the device replied, so if it was marked offline, an online
				// broadcast for the same address follows.
				Messenger.Default.Send(new DeviceConflictStatusChangeMessage(exc.DeviceAddress));

				if (!Device.IsDeviceOnline)
					Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(exc.DeviceAddress, true));
				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationReadParametersErrorTitle, string.Format(MainResources.NotificationConflictMessageExt, $"{Name} {AdditionalInfo}"), false)).ShowAsync();
			}
			catch (Exception)
			{
				IsBusy = false;
				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationReadParametersErrorTitle, MainResources.ReadParametersError, false)).ShowAsync();
			}
		}

		/// <summary>
		/// Same flow as ReadParameters, plus a separate message for ParameterErrorValueException.
		/// The specific catch clauses must stay ahead of the final catch (Exception) so they can
		/// match.
		/// </summary>
		public async Task WriteParameters()
		{
			try
			{
				IsBusy = true;
				ReadWriteResult result = await Device.WriteAllParameters();
				if (result.Status == ReadWriteStatus.PartialSuccess || result.Status == ReadWriteStatus.Failure)
				{
					StringBuilder builder = new StringBuilder();
					builder.AppendLine(result.Message);
					foreach (Parameter param in result.FailedParameters)
					{
						builder.AppendLine(param.Name);
					}
					NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationWriteParametersErrorTitle, builder.ToString(),false)).ShowAsync();
				}

				Device.IsDeviceOnline = true;
				this.RaisePropertyChanged(vm => vm.DeviceImage);
				this.RaisePropertyChanged(vm => vm.TopStatus);

				IsBusy = false;
				// A Success that updated no parameters shows no notification at all.
				if (result.Status == ReadWriteStatus.Success && result.UpdatedParameters.Count > 0)
					NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationParametersWriteTitle, $"{MainResources.NotificationInDeviceTxt} {Name} {AdditionalInfo}", true)).ShowAsync();
			}
			catch (DeviceOfflineException exc)
			{
				IsBusy = false;
				Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(exc.DeviceAddress, false));
				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationWriteParametersErrorTitle, string.Format(MainResources.ReadWriteOfflineDeviceError, $"{Name} {AdditionalInfo}"), false)).ShowAsync();
			}
			catch (DeviceConflictException exc)
			{
				IsBusy = false;
				Messenger.Default.Send(new DeviceConflictStatusChangeMessage(exc.DeviceAddress));

				if (!Device.IsDeviceOnline)
					Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(Device.DeviceCommunication.Address, true));

				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationWriteParametersErrorTitle, string.Format(MainResources.NotificationConflictMessageExt, $"{Name} {AdditionalInfo}"), false)).ShowAsync();
			}
			catch (ParameterErrorValueException)
			{
				IsBusy = false;
				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationWriteParametersErrorTitle, MainResources.WriteErrorValueParameterError, false)).ShowAsync();
			}
			catch (Exception)
			{
				IsBusy = false;
				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationWriteParametersErrorTitle, MainResources.WriteParametersError, false)).ShowAsync();
			}
		}

		/// <summary>
		/// Maps the reported status onto both flags. Conflict gives conflicted and online; Offline
		/// gives not conflicted and offline; every other status gives not conflicted and online.
		/// Exceptions from the check propagate to the caller.
		/// </summary>
		public async Task CheckIsOnline()
		{
			DeviceOnlineStatus status = await Device.DeviceCommunication.CheckIsOnline();
			if (status == DeviceOnlineStatus.VersionMissmatch)
				NotificationService.CreateCustomNotification(new NotificationViewModel("Version mismatch", "Bad luck, bro.", false)).ShowAsync();
			Device.IsDeviceConflict = status == DeviceOnlineStatus.Conflict;
			Device.IsDeviceOnline = status != DeviceOnlineStatus.Offline;
		}

	    public async Task ShowDeviceInfo()
	    {
		    try
		    {
			    // Only Online opens the info dialog, and Conflict sets the flags and notifies. Any
			    // other returned status ends the method with no change and no message.
			    DeviceOnlineStatus status = await Device.DeviceCommunication.CheckIsOnline();
			    if (status == DeviceOnlineStatus.Online)
			    {
					var service = Device.DeviceCommunication.GetService<IInfoService>();
					DeviceInfo deviceInfo;

					// Throws when no info came back, or when both MainInfo and AdditionalInfo are
					// empty. The generic catch below logs it and shows the exception message.
					if ((deviceInfo = await service.GetDeviceInfo()) == null && deviceInfo?.AdditionalInfo == null 
						|| (deviceInfo.MainInfo?.Count == 0 || deviceInfo.MainInfo == null) && deviceInfo.AdditionalInfo.Count == 0)
						throw new ArgumentNullException("Info cannot be empty");

					Device.IsDeviceOnline = true;
					// Lets the dialog query the same service again to refresh its contents.
					Func<System.Threading.Tasks.Task<DeviceInfo>> updateCommand = async () => await service.GetDeviceInfo();
					DeviceInfoViewModel vm = ViewModelSource.Create(() => new DeviceInfoViewModel(deviceInfo, updateCommand, Device.DeviceCommunication.Address));
					((ISupportParentViewModel)vm).ParentViewModel = this;
					DeviceInfoView view = new DeviceInfoView {DataContext = vm};
					// ShowDialog is modal, so the method does not complete until the dialog
					// closes.
					view.ShowDialog();
				}
			    if (status == DeviceOnlineStatus.Conflict)
			    {
				    Device.IsDeviceConflict = true;
				    Device.IsDeviceOnline = true;
					NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationDeviceInfoErrorTitle, MainResources.NotificationConflictMessage, false)).ShowAsync();
				}

		    }
		    catch (DeviceOfflineException)
		    {
			    // Only the exception path marks the device offline here; a returned Offline status
			    // leaves the flags unchanged.
			    Device.IsDeviceOnline = false;
				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationDeviceInfoErrorTitle, MainResources.NotificationDeviceOfflineMessage, false)).ShowAsync();
			}
		    catch (TimeoutException)
		    {
				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationDeviceInfoErrorTitle, MainResources.NotificationDeviceTimeoutMessage, false)).ShowAsync();
			}
		    catch (Exception exc)
		    {
			    // Only unexpected exceptions are logged; the offline and timeout cases just
			    // notify.
			    JalmenexLogging.LogErrorException(typeof(DeviceViewModel), nameof(ShowDeviceInfo), string.Empty, exc, string.Empty);
				NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.NotificationDeviceInfoErrorTitle, MainResources.NotificationDeviceExceptionMessage, false)).ShowAsync();
			}
		}

		/// <summary>
		/// Delegates the check entirely to the device.
		/// </summary>
		public bool VerifyPassword(string password) => Device.VerifyPassword(password);
    }
}
