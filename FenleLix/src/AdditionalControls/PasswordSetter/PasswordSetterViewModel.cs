/*
 * Drives a dialog that writes a new password to one or more devices or changes an existing one.
 * NewPassword and PasswordChecker share one error string, and every edit to either recomputes
 * IsChangeAllowed, which is true only when both match and are not empty. SetPassword calls each
 * device's password service in turn, stores the hash on devices that accepted the password, sorts
 * the others by the exception they threw and posts status messages through the messenger. At the
 * end it shows one notification per non-empty group, worded for change or creation by IsProtected,
 * and closes the window if any device succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using FenleLix.Messages;
using Jalmenex.Common.Tools.Crypto;
using Jalmenex.UI.Framework.ViewModels;
using ViewModelBase = DevExpress.Mvvm.ViewModelBase;
using FenleLix.Properties;
using FenleLix.ViewModels;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ConfigurationClasses;

namespace FenleLix.AdditionalControls.PasswordSetter
{
    public class PasswordSetterViewModel : ViewModelBase, IDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Owner window: its dispatcher runs the notifications, and it is closed after a write that
        /// succeeds on at least one device. Only the constructor that takes devices sets it.
        /// </summary>
        private readonly Window _window;

        private string _newPassword;
        private string _passwordChecker;
        private bool _isChangeAllowed;
        /// <summary>
        /// Single validation message shared by both password fields; it is empty when they match
        /// and is returned by Error and by the indexer for every column.
        /// </summary>
        private string _error;
        #endregion

        #region Properties

        /// <summary>
        /// Значение текущего пароля. В случае если пароль устройства не был установлен - пустое поле
        /// </summary>
        public string OldPassword { get; set; } = "";

        /// <summary>
        /// Builds a fixed unprotected state with one device and the creation titles; it leaves
        /// SetPasswordCommand and the window unset.
        /// </summary>
        public PasswordSetterViewModel()
        {
            IsProtected = false;
            Devices = new List<Device>
            {
                new Device(null, null, $"MX210-8A (1322132321)")
            };
            Title = MainResources.PasswordCreateTxt;
            ChangeButtonTitle = MainResources.CreateTxt;
            NewPasswordTitle = MainResources.PasswordCreateTxt;
        }

        /// <summary>
        /// Resolved from the DevExpress service container on every access, not cached.
        /// </summary>
        private INotificationService NotificationService => GetService<INotificationService>();

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="devices">Устройства</param>
        /// <param name="window">Реквизит окна, с которого открыта страница</param>
        public PasswordSetterViewModel(IReadOnlyList<Device> devices, Window window)
        {
            // One protected device is enough to switch the whole dialog into change mode: three
            // devices with only the second protected still give IsProtected true and the change
            // titles.
            IsProtected = devices.Any(dev => dev.IsPasswordProtected);
            Devices = devices;
            _window = window;

            SetPasswordCommand = new CommandBase(SetPassword);

            if (IsProtected)
            {
                Title = MainResources.PasswordChangeTxt;
                ChangeButtonTitle = MainResources.PasswordChangeTxt;
                NewPasswordTitle = MainResources.PasswordNewTxt;
            }
            else
            {
                Title = MainResources.PasswordCreateTxt;
                ChangeButtonTitle = MainResources.PasswordCreateTxt;
                NewPasswordTitle = MainResources.PasswordDeviseTxt;
            }
        }

        /// <summary>
        /// Devices are handled one after another, each awaiting its own UpdatePassword, so a slow
        /// device delays the rest. A failure never stops the loop, because every exception is
        /// caught and recorded for that device alone. Devices whose communication offers no
        /// IPasswordService are skipped and appear in no list or notification.
        /// </summary>
        private async void SetPassword()
        {
            // Cleared for the whole run so the change cannot be allowed again until every device
            // has been tried; restored at the end.
            IsChangeAllowed = false;
            var cryptoService = new CryptoService();
            // The hash is computed once and shared by every device, but each device only receives
            // it after its own update succeeds.
            byte[] hash = cryptoService.GenerateHash(NewPassword);
            var offlineDevices = new List<string>();
            var timeOutDevices = new List<string>();
            var cryptographicErrorDevices = new List<string>();
            var passwordNotSupportedDevices = new List<string>();
            var unknownErrorDevices = new List<string>();
            var successfulDevices = new List<string>();
            foreach (var device in Devices)
            {
                try
                {
                    IPasswordService passwordService =
                        device.DeviceCommunication.GetService<IPasswordService>();
                    if (passwordService == null)
                    {
                        continue;
                    }

                    // OldPassword stays empty unless the view sets it. If this call throws, the
                    // key below is not assigned.
                    await passwordService.UpdatePassword(NewPassword, OldPassword);
                    device.Key = hash;

                    // A successful exchange shows the device answers, so a device marked offline
                    // is reported back online.
                    if (!device.IsDeviceOnline)
                    {
                        Messenger.Default.Send(
                            new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address, true));
                    }

                    // Each entry reads "DeviceName AdditionalInfo" and is later listed in the
                    // notification.
                    successfulDevices.Add($"{device.DeviceName} {device.DeviceCommunication.AdditionalInfo}");
                }
                catch (DeviceConflictException)
                {
                    // A conflicting device is reported only through the messenger. It joins no
                    // list, so no notification names it and it does not count as a success.
                    Messenger.Default.Send(new DeviceConflictStatusChangeMessage(device.DeviceCommunication.Address));

                    if (!device.IsDeviceOnline)
                    {
                        Messenger.Default.Send(
                            new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address, true));
                    }
                }
                catch (DeviceOfflineException)
                {
                    // Offline devices are listed for the notification and also reported offline to
                    // other listeners.
                    offlineDevices.Add($"{device.DeviceName} {device.DeviceCommunication.AdditionalInfo}");

                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address,
                               false));
                }
                catch (NotSupportedException)
                {
                    passwordNotSupportedDevices.Add($"{device.DeviceName} {device.DeviceCommunication.AdditionalInfo}");
                }
                catch (TimeoutException)
                {
                    timeOutDevices.Add($"{device.DeviceName} {device.DeviceCommunication.AdditionalInfo}");
                }
                catch (CryptographicException)
                {
                    cryptographicErrorDevices.Add($"{device.DeviceName} {device.DeviceCommunication.AdditionalInfo}");
                }
                catch (Exception)
                {
                    // Catch-all for every other exception; it sits after the specific catches so
                    // their groups still fill.
                    unknownErrorDevices.Add($"{device.DeviceName} {device.DeviceCommunication.AdditionalInfo}");
                }
            }

            // Each non-empty group gets its own notification in a fixed order: offline, timeout,
            // not supported, cryptographic, unknown, then success. Headers and texts depend on
            // whether the dialog is in change or creation mode.
            if (offlineDevices.Any())
            {
                if (IsProtected)
                {
                    ShowNotification(false, MainResources.PasswordChangeError, $"{MainResources.PasswordChangeNotificationOffline}\n{(AppendDevicesNames(offlineDevices))}");
                }
                else
                {
                    ShowNotification(false, MainResources.PasswordNotCreated, $"{MainResources.PasswordCreateNotificationOffline}\n{(AppendDevicesNames(offlineDevices))}");
                }
            }

            if (timeOutDevices.Any())
            {
                if (IsProtected)
                {
                    ShowNotification(false, MainResources.PasswordChangeError, $"{MainResources.PasswordChangeNotificationTimeout}\n{(AppendDevicesNames(timeOutDevices))}");
                }
                else
                {
                    ShowNotification(false, MainResources.PasswordNotCreated, $"{MainResources.PasswordCreateNotificationTimeout}\n{(AppendDevicesNames(timeOutDevices))}");
                }
            }

            if (passwordNotSupportedDevices.Any())
            {
                if (IsProtected)
                {
                    ShowNotification(false, MainResources.PasswordChangeError, $"{MainResources.PasswordChangeNotificationNotSupported}\n{(AppendDevicesNames(passwordNotSupportedDevices))}");
                }
                else
                {
                    ShowNotification(false, MainResources.PasswordNotCreated, $"{MainResources.PasswordCreateNotificationNotSupported}\n{(AppendDevicesNames(passwordNotSupportedDevices))}");
                }
            }

            if (cryptographicErrorDevices.Any())
            {
                if (IsProtected)
                {
                    ShowNotification(false, MainResources.PasswordChangeError, $"{MainResources.PasswordChangeNotificationCrypto}\n{(AppendDevicesNames(cryptographicErrorDevices))}");
                }
                else
                {
                    ShowNotification(false, MainResources.PasswordNotCreated, $"{MainResources.PasswordCreateNotificationUnknown}\n{(AppendDevicesNames(cryptographicErrorDevices))}");
                }
            }

            if (unknownErrorDevices.Any())
            {
                if (IsProtected)
                {
                    ShowNotification(false, MainResources.PasswordChangeError, $"{MainResources.PasswordChangeNotificationUnknown}\n{(AppendDevicesNames(unknownErrorDevices))}");
                }
                else
                {
                    ShowNotification(false, MainResources.PasswordNotCreated, $"{MainResources.PasswordCreateNotificationUnknown}\n{(AppendDevicesNames(unknownErrorDevices))}");
                }
            }

            // Success closes the window even when other devices failed. With three devices of
            // which two were written, the failure notification for the third appears, then the
            // success notification listing two, then the window closes.
            if (successfulDevices.Any())
            {
                if (IsProtected)
                {
                    ShowNotification(true, MainResources.PasswordChangedTxt, $"{MainResources.NotificationDevicesPasswordChangedMessage}\n{(AppendDevicesNames(successfulDevices))}");
                }
                else
                {
                    ShowNotification(true, MainResources.PasswordDevicesProtected, $"{MainResources.NotificationDevicesPasswordWrittenMessage}\n{(AppendDevicesNames(successfulDevices))}");
                }
                _window.Close();
            }

            // Set true directly rather than through CanChangeVerify, so the same entered password
            // can be submitted again after failures.
            IsChangeAllowed = true;
        }

        private void ShowNotification(bool isPositive, string header, string message)
        {
            // Dispatcher.Invoke creates the notification on the window's thread. ShowAsync is
            // started but not awaited, so SetPassword moves on to the next group without waiting.
            _window.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(new NotificationViewModel(header, message, isPositive)).ShowAsync());
        }

        private string AppendDevicesNames(IEnumerable<string> devices)
        {
            // Each name becomes a "- " line ending in Environment.NewLine: ["A 1", "B 2"] gives "-
            // A 1", newline, "- B 2", newline, which is appended after the resource text and its
            // "\n".
            var result = new StringBuilder();
            foreach (var device in devices)
            {
                result.AppendLine($"- {device}");
            }

            return result.ToString();
        }

        /// <summary>
        /// Защищены ли устройства паролем
        /// </summary>
        public bool IsProtected { get; }

        /// <summary>
        /// Устройства, которым будет присвоен пароль
        /// </summary>
        public IReadOnlyList<Device> Devices { get; }

        /// <summary>
        /// Новый пароль устройства
        /// </summary>
        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                this._newPassword = value;
                // Compared against the other field. NewPassword "abc" with PasswordChecker "ab"
                // sets the mismatch message; typing "c" into the checker then clears it.
                this._error = value != PasswordChecker ? MainResources.PasswordMatchError : string.Empty;

                // Raising the other property makes its binding re-read the shared error, so both
                // fields show or drop the mismatch together. This is skipped while the other field
                // is still empty.
                if (!string.IsNullOrEmpty(PasswordChecker))
                {
                    RaisePropertyChanged(() => PasswordChecker);
                }

                CanChangeVerify();
            }
        }

        /// <summary>
        /// Поле проверки вводимого пароля
        /// </summary>
        public string PasswordChecker
        {
            get { return _passwordChecker; }
            set
            {
                this._passwordChecker = value;
                // Mirror of the NewPassword setter: the latest edit decides the shared error for
                // both fields.
                this._error = value != NewPassword ? MainResources.PasswordMatchError : String.Empty;

                if (!string.IsNullOrEmpty(NewPassword))
                {
                    RaisePropertyChanged(() => NewPassword);
                }

                CanChangeVerify();
            }
        }

        private void CanChangeVerify()
        {
            // Two null or empty fields compare equal, so the emptiness check keeps an untouched
            // form disabled.
            this.IsChangeAllowed = NewPassword == PasswordChecker && !String.IsNullOrEmpty(NewPassword);
        }

        /// <summary>
        /// Максимальная длина пароля
        /// </summary>
        public int PasswordMaxLength => this.Devices
            .FirstOrDefault()?.DeviceCommunication.GetService<IPasswordService>()?.MaxPasswordLength ??
                                        0;

        public bool IsChangeAllowed
        {
            get { return _isChangeAllowed; }
            set
            {
                // Skips the notification when the value is unchanged, since CanChangeVerify runs
                // on every edit of either field.
                if (value == _isChangeAllowed)
                {
                    return;
                }

                _isChangeAllowed = value;
                this.RaisePropertyChanged(() => IsChangeAllowed);
            }
        }

        /// <summary>
        /// Разрешен ли ввод пароля
        /// </summary>
        public bool IsPasswordSettingEnabled
        {
            get; private set;

        }

        /// <summary>
        /// Команда установки пароля
        /// </summary>
        public ICommand SetPasswordCommand { get; private set; }

        /// <summary>
        /// Ignores columnName, so every validated property reports the same message.
        /// </summary>
        public string this[string columnName]
        {
            get { return this._error; }
        }

        public string Error
        {
            get { return this._error; }
        }

        public string Title { get; private set; }

        public string ChangeButtonTitle { get; private set; }

        public string NewPasswordTitle { get; private set; }

        #endregion
    }
}
