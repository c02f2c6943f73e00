/*
 * Turns one AdditionalUpdateServiceCommand into a bindable asynchronous command that carries the
 * command's name. Running it awaits the wrapped delegate and turns each failure into a
 * notification that uses the command's error title. Offline and conflict exceptions also broadcast
 * device status messages, timeouts get a timeout text, and any other exception shows the command's
 * own error message. Services come from a container created on first use, which prefers local
 * services.
 */
using System.Windows.Input;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using FenleLix.Messages;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class AdditionalUpdateServiceCommandViewModel: ISupportParentViewModel
    {
        private readonly AdditionalUpdateServiceCommand _command;

        public ICommand Command { get; }
        public string CommandName => _command.CommandName;

        public object ParentViewModel { get; set; }

        private IServiceContainer _serviceContainer = null;
        public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

        public virtual INotificationService NotificationService => ServiceContainer.GetService<INotificationService>(ServiceSearchMode.PreferLocal);
    
        public AdditionalUpdateServiceCommandViewModel(object parentVm,AdditionalUpdateServiceCommand command)
        {
            ParentViewModel = parentVm;
            _command = command;
            // CommandInvoke catches every exception itself, so the task the AsyncCommand awaits
            // completes without error.
            Command = new AsyncCommand(CommandInvoke);
        }

        private async System.Threading.Tasks.Task CommandInvoke()
        {
            try
            {
                await _command.Command.Invoke();
            }
            catch (DeviceOfflineException e)
            {
                await NotificationService.CreateCustomNotification(new NotificationViewModel(_command.ErrorTitle, Properties.MainResources.NotificationDeviceOfflineMessage, false)).ShowAsync();
                // Sent only after the notification task finishes; it carries the device address
                // from the exception, with online set to false.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, false));
            }
            catch (DeviceConflictException e){
                await NotificationService.CreateCustomNotification(new NotificationViewModel(_command.ErrorTitle, Properties.MainResources.NotificationConflictMessage, false)).ShowAsync();
                // Lets other listeners mark the device at this address as conflicted once the user
                // has seen the notification.
                Messenger.Default.Send(new DeviceConflictStatusChangeMessage(e.DeviceAddress));
            }
            catch (System.TimeoutException)
            {
                await NotificationService.CreateCustomNotification(new NotificationViewModel(_command.ErrorTitle, Properties.MainResources.NotificationDeviceTimeoutMessage, false)).ShowAsync();
            }
            catch (System.Exception)
            {
                // Catch-all for any exception not matched above; it must stay last, or the
                // specific handlers would never run.
                await NotificationService.CreateCustomNotification(new NotificationViewModel(_command.ErrorTitle, _command.ErrorMessage, false)).ShowAsync();
            }
        }
    }
}
