/*
 * Shows a device's information as a main section and an optional additional section, and refreshes
 * it on request. Every display property reads straight from the current DeviceInfo, so replacing
 * that field and raising change notifications is what updates the view. UpdateCommand runs the
 * injected refresh function asynchronously. On success it swaps in the new info, raises all five
 * derived properties and broadcasts an online status for the address given at construction. On
 * failure it shows an error notification, and in the conflict and offline cases it broadcasts
 * status messages keyed by the address carried by the exception.
 */
#region Usings

using Configurer.CommonObjects.Exceptions;
using System;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Configurer.CommonObjects.Services;
using FenleLix.Messages;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Jalmenex.Common.Tools.Logging;

#endregion

namespace FenleLix.ViewModels
{
    /// <summary>
    /// View-model, отвечающая за отображение информации об устройства индикаторами в окне мониторинга.
    /// </summary>
    [POCOViewModel]
    public class DeviceInfoViewModel
    {
        #region Fields

        /// <summary>
        /// Информация об устройстве.
        /// </summary>
        private DeviceInfo _deviceInfo;

        /// <summary>
        /// Функция, осуществляющая обновление информации об устройства.
        /// </summary>
        private readonly Func<Task<DeviceInfo>> _updateCommand;
        /// <summary>
        /// Address sent in the online-status message after a successful refresh; the conflict and
        /// offline paths use the exception's DeviceAddress instead.
        /// </summary>
        private readonly string _address;

        #endregion

        #region Public properties


        /// <summary>
        /// Основная информации об устройстве.
        /// </summary>
        public virtual IEnumerable<Tuple<string, string, string>> MainInfo => _deviceInfo.MainInfo;

        /// <summary>
        /// Дополнительная информация об устройстве.
        /// </summary>
        public virtual IEnumerable<Tuple<string, string, string>> AdditionalInfo => _deviceInfo.AdditionalInfo;

        /// <summary>
        /// Заголовок дополнительной информации об устройстве.
        /// </summary>
        public string AdditionalInfoTitle => _deviceInfo.AdditionalInfoTitle;

        /// <summary>
        /// Видимость дополнительной информации об устройстве.
        /// </summary>
        public Visibility AdditionalInfoVisibility => _deviceInfo.AdditionalInfo != null && _deviceInfo.AdditionalInfo.Any() ? Visibility.Visible : Visibility.Collapsed;

        /// <summary> 
        /// Видимость основной информации об устройстве
        /// </summary>
        public Visibility MainInfoVisibility => _deviceInfo.MainInfo != null && _deviceInfo.MainInfo.Any() ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Команда обновления информации об устройстве.
        /// </summary>
        public virtual ICommand UpdateCommand { get; }

        #endregion

        #region SuppoertServices

        /// <summary>
        /// Created lazily on first access with this view-model as owner; NotificationService
        /// resolves through this container.
        /// </summary>
        public IServiceContainer ServiceContainer { get { return _serviceContainer ?? (_serviceContainer = new ServiceContainer(this)); } }
        IServiceContainer _serviceContainer = null;

        #endregion

        #region Services

        /// <summary>
        /// Сервис уведомлений.
        /// </summary>
        public virtual INotificationService NotificationService { get { return ServiceContainer.GetService<INotificationService>(); } }

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор объекта класса DeviceInfoViewModel.
        /// </summary>
        /// <param name="deviceInfo">Информация об устройстве.</param>
        /// <param name="updateCommand">Функция, осуществляющая обновление информации об устройства.</param>
        public DeviceInfoViewModel(DeviceInfo deviceInfo, Func<Task<DeviceInfo>> updateCommand, string address)
        {
            // deviceInfo must not be null: every display property dereferences _deviceInfo without
            // a check.
            _deviceInfo = deviceInfo;
            _updateCommand = updateCommand;
            _address = address;
            // Wraps the private refresh so the view can bind to it as an asynchronous command.
            UpdateCommand = new AsyncCommand(UpdateCommandAsync);
        }

        #endregion

        #region Private methods

        private async Task UpdateCommandAsync()
        {
            try
            {
                // If the refresh function throws, _deviceInfo keeps its previous value and no
                // change is raised, so the view keeps the old data.
                _deviceInfo = await _updateCommand();

                // The visibility and title properties are computed and have no setters, so each
                // must be raised by hand. If AdditionalInfoVisibility were skipped, for example,
                // the section would stay collapsed after gaining rows.
                this.RaisePropertyChanged(vm => vm.MainInfo);
                this.RaisePropertyChanged(vm => vm.MainInfoVisibility);
                this.RaisePropertyChanged(vm => vm.AdditionalInfoTitle);
                this.RaisePropertyChanged(vm => vm.AdditionalInfo);
                this.RaisePropertyChanged(vm => vm.AdditionalInfoVisibility);
                // Sent only after the fetch has returned, marking this device online.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_address,true));
            }
            catch(DeviceConflictException e)
            {
                // ShowAsync is not awaited, so the handler returns while the notification is still
                // showing. A conflict is broadcast first, then the same address is reported
                // online.
                NotificationService.CreateCustomNotification(new NotificationViewModel(FenleLix.Properties.MainResources.NotificationDeviceInfoErrorTitle,FenleLix.Properties.MainResources.NotificationConflictMessage,false) ).ShowAsync();
                Messenger.Default.Send(new DeviceConflictStatusChangeMessage(e.DeviceAddress));
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, true));
                return;
            }
            catch (DeviceOfflineException e)
            {
                // An offline failure reports the device as not online.
                NotificationService.CreateCustomNotification(new NotificationViewModel(FenleLix.Properties.MainResources.NotificationDeviceInfoErrorTitle, FenleLix.Properties.MainResources.NotificationDeviceOfflineMessage, false)).ShowAsync();
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress,false));
                return;
            }
            catch (TimeoutException)
            {
                // A timeout only shows a notification; no status message is sent, so the device's
                // status is left as it was.
                NotificationService.CreateCustomNotification(new NotificationViewModel(FenleLix.Properties.MainResources.NotificationDeviceInfoErrorTitle, FenleLix.Properties.MainResources.NotificationDeviceTimeoutMessage, false)).ShowAsync();
                return;
            }
            catch (Exception e)
            {
                // Any other failure is logged with the class and method name before the generic
                // error notification is shown.
                JalmenexLogging.LogErrorException(typeof(DeviceInfoViewModel), "UpdateCommandAsync", "",e);
                NotificationService.CreateCustomNotification(new NotificationViewModel(FenleLix.Properties.MainResources.NotificationDeviceInfoErrorTitle, FenleLix.Properties.MainResources.NotificationDeviceExceptionMessage, false)).ShowAsync();
                return;
            }
        }

        #endregion
    }
}
