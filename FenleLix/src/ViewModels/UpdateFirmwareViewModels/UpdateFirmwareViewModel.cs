/*
 * Runs a firmware-update wizard for one device, with its pages held on a stack. The constructor
 * builds the selection, confirmation, progress and final pages and pushes them so that the first
 * page is on top. Initialize shows that first page, and each page's OperationCompleted event pops
 * the next one. Confirming starts the upload through the update service. Success moves on to the
 * final page, while a false result or an exception shows a fresh error page; from there, retry
 * returns to the progress page and cancel closes the window. Closing is refused while the progress
 * page is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Messages;
using Device = Configurer.CommonObjects.ProjectClasses.Device;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
	[POCOViewModel]
	public class UpdateFirmwareViewModel : ISupportParentViewModel, Tools.IAllowCloseViewModel
	{
		#region fields
		private readonly FirmwareSelectionViewModel _selection;
		private readonly FirmwareConfirmationViewModel _confirmation;
		private readonly FirmwareProgressViewModel _progress;
		private readonly FirmwaveFinalPageViewModel _final;
		/// <summary>
		/// Pages are popped in display order and never pushed back. Retries reuse _progress
		/// directly instead of taking it from the stack.
		/// </summary>
		private readonly Stack<BaseFirmwaveContentViewModel> _wizardSequence;
		private readonly IFirmwareUpdateService _service;
		private IServiceContainer _serviceContainer;
		private readonly Device _device;
		#endregion

		#region page properties
		public virtual object CurrentPage { get;  set; }

		/// <summary>
		/// Used in the success notification text.
		/// </summary>
		public string DeviceName => $"{_device.DeviceName} {_device.DeviceCommunication.AdditionalInfo}";
		#endregion

		#region IAllowCloseViewModel implementation

		/// <summary>
		/// Only the progress page blocks closing. The error and final pages allow it.
		/// </summary>
		public bool AllowClose => !(CurrentPage is FirmwareProgressViewModel);
		#endregion

		#region parent viewmodel
		public object ParentViewModel { get; set; }
		#endregion

		#region services
		/// <summary>
		/// Created lazily on first read, with this view model as owner. The two service properties
		/// below resolve through it.
		/// </summary>
		public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

		public virtual INotificationService NotificationService => ServiceContainer.GetService<INotificationService>();

		public virtual ICurrentWindowService CurrentWindowService => ServiceContainer.GetService<ICurrentWindowService>();
		#endregion

		#region methods
		/// <summary>
		/// Initialization of wizard
		/// </summary>
		public void Initialize()
		{
			// Call this once after construction; until then CurrentPage is null. It shows
			// selection in the normal mode and confirmation in conflict resolution.
			CurrentPage = _wizardSequence.Pop();
		}

		public UpdateFirmwareViewModel(IFirmwareUpdateService service, object parentVm, Device device,
			Tools.UpdateFirmwareMode mode)
		{
			_service = service;
			ParentViewModel = parentVm;
			_device = device;

			_selection = ViewModelSource.Create<FirmwareSelectionViewModel>(() =>
				new FirmwareSelectionViewModel(this, _service.FileFirmwareUpdate, _service.ContentFirmwareUpdate));

			_selection.OperationCompleted += OnOperationCompleted;

			_confirmation = ViewModelSource.Create<FirmwareConfirmationViewModel>(() =>
				new FirmwareConfirmationViewModel(_service, new AsyncCommand(UploadFirmwareStart),
					new DelegateCommand(CancelUpdate)));

			_confirmation.OperationCompleted += OnOperationCompleted;

			_progress = ViewModelSource.Create(() =>
				new FirmwareProgressViewModel(_service.IsUpdateProgressReportable ? new Progress<int>() : null));

			_progress.OperationCompleted += OnOperationCompleted;

			if (mode == Tools.UpdateFirmwareMode.ConflictResolution)
			{
				// This has to be set before _final is created below, because the final page takes
				// the message when it is constructed.
				_service.UpdateFinalMessage = Properties.MainResources.UpdateFirmwareSuccessTitle;
			}

			_final = ViewModelSource.Create(() =>
				new FirmwaveFinalPageViewModel(this, _service.UpdateFinalMessage, _service.AdditionalCommands));

			if (mode == Tools.UpdateFirmwareMode.ConflictResolution && _service.ContentFirmwareUpdate != null)
			{
				// Conflict resolution skips the selection page where there is a firmware catalogue
				// (a firmware file still has to be picked there), so the firmware already checked in
				// the list becomes the selected one. This is null when none is checked.
				_service.ContentFirmwareUpdate.SelectedFirmware =
					_service.ContentFirmwareUpdate.Firmwares.FirstOrDefault(e => e.IsChecked);
				// The Stack constructor pushes the array in order, so its last element ends up on
				// top: confirmation is popped first, then progress, then final.
				_wizardSequence = new Stack<BaseFirmwaveContentViewModel>(new BaseFirmwaveContentViewModel[]
				{
					_final, _progress, _confirmation
				});
			}
			else
			{
				_wizardSequence = new Stack<BaseFirmwaveContentViewModel>(new BaseFirmwaveContentViewModel[]
				{
					_final, _progress, _confirmation, _selection
				});
			}
		}

		private async Task UploadFirmwareStart()
		{
			// Confirmation has already been popped when it was shown, so this pop yields
			// _progress. CurrentPage therefore equals _progress for the whole upload, which the
			// catch blocks rely on.
			CurrentPage = _wizardSequence.Pop();
							await UploadFirmware();
		}

		private async Task UploadFirmwareRetry()
		{
			// _progress has already left the stack, so it is set directly. The stack still holds
			// only the final page, which a successful retry pops.
			CurrentPage = _progress;
			await UploadFirmware();
		}

	

		/// <summary>
		/// Shared by the selection, confirmation and progress pages. Pop throws
		/// InvalidOperationException if the stack is already empty.
		/// </summary>
		private void OnOperationCompleted(object sender, EventArgs eventArgs)
		{
			CurrentPage = _wizardSequence.Pop();
		}

	

		private async Task UploadFirmware()
		{
			try
			{
				// A false result means a failure reported by the service; exceptions are handled
				// in the catch blocks below.
				if (await _service.UpdateFirmware(_progress.ProgressReporter))
				{
					// A completed upload shows that the device answered, so it is broadcast as
					// online before the status check below.
					Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_device.DeviceCommunication.Address, true));
					CurrentPage = _wizardSequence.Pop();

					var notification =
						DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService,
							Properties.MainResources.UpdateFirmwareSuccessTitle,
							$"{Properties.MainResources.UpdateFirmwareSuccess} \n -{DeviceName}", true);

					notification.ShowAsync();
				}
				else
				{
					// The error page is created anew rather than taken from the stack, so the
					// final page stays available for a later successful retry.
					CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry),
						new DelegateCommand(CancelUpdate));

					var notification =
						DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService,
							Properties.MainResources.UpdateFirmwareErrorTitle,
							Properties.MainResources.UpdateFirmwareErrorCommon, false);

					notification.ShowAsync();
				}

				// Online state is refreshed after both success and reported failure. A throw from
				// this check falls through to the catch blocks below, which then keep the final or
				// error page already shown: only the progress page gives way to the error page.
				var status = await _device.DeviceCommunication.CheckIsOnline();

				// A conflicting device still answers, so Conflict counts as online as well as
				// setting the conflict flag.
				_device.IsDeviceOnline = status == DeviceOnlineStatus.Online ||
				                         status == DeviceOnlineStatus.Conflict;

				_device.IsDeviceConflict = status == DeviceOnlineStatus.Conflict;
			}
			catch (TimeoutException)
			{
				if (CurrentPage == _progress)
				{
					CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry),
						new DelegateCommand(CancelUpdate));
				}

				var notification =
					DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService,
						Properties.MainResources.UpdateFirmwareErrorTitle,
						Properties.MainResources.NotificationDeviceTimeoutMessage, false);

				notification.ShowAsync();
			}
			catch (Configurer.CommonObjects.Exceptions.DeviceOfflineException ex)
			{
				// The offline message is sent only when the device was believed online.
				// IsDeviceOnline itself is not changed here.
				if (_device.IsDeviceOnline)
				{
					Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(ex.DeviceAddress, false));
				}

				_device.IsDeviceConflict = false;

				if (CurrentPage == _progress)
				{
					CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry),
						new DelegateCommand(CancelUpdate));
				}

				var notification =
					DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService,
						Properties.MainResources.UpdateFirmwareErrorTitle,
						Properties.MainResources.NotificationDeviceOfflineMessage, false);

				notification.ShowAsync();
			}
			catch (Configurer.CommonObjects.Exceptions.DeviceConflictException ex)
			{
				// A conflict implies the device answered, so an offline device is first reported
				// as online. Otherwise only the conflict is reported. A failed upload shows the
				// error page, from which the user can retry or cancel.
				if (!_device.IsDeviceOnline)
				{
					Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_device.DeviceCommunication.Address, true));
				}
				else
				{
					Messenger.Default.Send(new DeviceConflictStatusChangeMessage(ex.DeviceAddress));
				}

				if (CurrentPage == _progress)
				{
					CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry),
						new DelegateCommand(CancelUpdate));
				}

				var notification =
					DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService,
						Properties.MainResources.UpdateFirmwareErrorTitle,
						Properties.MainResources.NotificationConflictMessage, false);

				notification.ShowAsync();
			}
			catch (Exception ex)
			{
				// Only this catch-all branch logs the exception, tagged with the device name. The
				// typed exceptions above only notify the user.
				Jalmenex.Common.Tools.Logging.JalmenexLogging.LogErrorException(typeof (UpdateFirmwareViewModel), "UploadFirmware", _device.DeviceName, ex, "");

				if (CurrentPage == _progress)
				{
					CurrentPage = new FirmwareErrorViewModel(new AsyncCommand(UploadFirmwareRetry),
						new DelegateCommand(CancelUpdate));
				}

				var notification =
					DevexpressNotificationHelpers.CreateCustomJalmenexNotification(NotificationService,
						Properties.MainResources.UpdateFirmwareErrorTitle, Properties.MainResources.UpdateFirmwareErrorCommon,
						false);

				notification.ShowAsync();
			}
			finally
			{
				// Runs after every outcome, so the next attempt starts its progress display at
				// zero.
				_progress.Progress = 0;
			}
		}

		private void CancelUpdate()
		{
			// Reached from the confirmation and error pages, so it closes the wizard window while
			// no upload is running.
			CurrentWindowService.Close();
		}
		#endregion
	}
}
