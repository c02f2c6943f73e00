/*
 * Hosts the add-device view. Device additions pass straight through to DevicesViewModel. Any
 * non-blank text set on ErrorText is also shown as a notification through the parent view model's
 * notification service. Closing the view cancels the running search.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Configurer.CommonObjects;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
	[POCOViewModel]
	public class AddDeviceMainViewModel : ISupportParentViewModel, ICanAddDevices
	{
		#region properties
		public virtual ICancellableSearch SearchViewModel { get; set; }
		public virtual ICanAddDevices DevicesViewModel { get; set; }
		public virtual bool IsProgressRingActive { get; set; }
		public object ParentViewModel { get; set; }

		public virtual string ErrorText
		{
			get { return _errorText; }
			set
			{
				_errorText = value;
				// Null, empty or whitespace text clears the error without a notification, so
				// assigning such a value resets it silently.
				if (!string.IsNullOrWhiteSpace(value))
				{
					NotificationService.CreateCustomNotification(new NotificationViewModel(Properties.MainResources.DeviceSearch, value)).ShowAsync();
				}
				this.RaisePropertyChanged(vm => vm.ErrorText);
			}
		}

		/// <summary>
		/// This is looked up from the parent on every read, so ParentViewModel must be set before
		/// ErrorText receives non-blank text.
		/// </summary>
		public INotificationService NotificationService => ParentViewModel.GetService<INotificationService>();

		#endregion

		#region ICanAddDevices implementation

		public Project Project { get; }
		public ICommand ClosingCommand { get; }

		public void AddDevice(Device device)
		{
			DevicesViewModel.AddDevice(device);
		}

		public void AddDevices(IEnumerable<Device> devices)
		{
			DevicesViewModel.AddDevices(devices);
		}
		#endregion

		public AddDeviceMainViewModel(Project project, object parentVm)
		{
			Project = project;
			ParentViewModel = parentVm;
			// The constructor never assigns SearchViewModel, so it has to be set before this
			// command runs.
			ClosingCommand = new DelegateCommand(() =>
			{
				SearchViewModel.CancelSearch();
			});
		}

		private string _errorText;
	}
}
