/*
 * Part of the main window's view model that reacts to the user's selection of devices. It resolves
 * an identity conflict on the first selected device by replacing it with, or adding beside it, a
 * device read from whichever communication holds a configuration with the same identity hash. It
 * also works out whether the global commands can run, asks to save unsaved changes before the
 * window closes, and drives the password and conflict popups. These parts share SelectedDevices,
 * DevicesWithoutGroup and _model, and each conflict resolution ends by selecting the next device
 * left without a group.
 */
using Configurer.CommonObjects;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Properties;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Factories;
using FenleLix.Messages;
using FenleLix.Models;
using FenleLix.ViewModels.ArchiveViewModels;
using FenleLix.ViewModels.TreeViewModels;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Common.Tools.Logging;
using PluginsCommonAccessLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenleLix.Properties;
using System.Collections.ObjectModel;

namespace FenleLix.ViewModels
{
    /// <summary>
    /// MainWindow View Model
    /// </summary>
    public partial class MainWindowViewModel : ISupportServices
    {
        #region Conflict Resolution

        /// <summary>
        /// Asks for confirmation, then reads a fresh device from the first configuration whose
        /// identity hash matches the first selected device and puts it into the project in that
        /// device's place. Being async void, it hands control back to its caller at the first
        /// await. Every exception after the prompt is caught here and shown as a notification,
        /// because none can reach a caller.
        /// </summary>
        private async void ConflictResolutionByReplace()
        {
            // The default answer is No, so anything other than an explicit Yes, including closing
            // the box, leaves the project unchanged.
            if (MessageBoxService.Show(MainResources.ConflictReplacementDeviceConfirmationText, MainResources.ConflictReplacementDeviceConfirmationTitle, MessageButton.YesNo, MessageIcon.Question, MessageResult.No) != MessageResult.Yes) return;

            try
            {
                // The finally block sets the cursor back to the arrow on every path out of the
                // method, including the early returns and the catch.
                Mouse.SetCursor(Cursors.Wait);

                // First throws on an empty selection; that exception lands in the catch below and
                // shows the generic error notification.
                var deviceVm = SelectedDevices.First();

                string hash = deviceVm.Device.DeviceCommunication.IdentityHash;
                Device dev = null;
                ICommunication communicationByHash = null;
                // Communications are searched in order and the search stops at the first match, so
                // when several communications know the same hash, the earliest one in
                // _model.Communications supplies the configuration.
                foreach (ICommunication communication in _model.Communications)
                {
                    IDeviceConfiguration deviceConfiguration = communication.DeviceConfigurations.FirstOrDefault(e => e.IdentityHash == hash);
                    if (deviceConfiguration != null)
                    {
                        dev = await communication.ReadConfiguration(deviceConfiguration);
                        communicationByHash = communication;
                        break;
                    }
                }

                // dev stays null when no communication has a matching configuration; that case
                // falls through to the warning and notification after this block.
                if (dev != null && communicationByHash != null)
                {
                    // The read device gets a communication built by the found communication from
                    // the read device's own communication and the channel that communication
                    // reports for the conflicted device.
                    var communicationWithDevice = communicationByHash.UpdateCommunication(dev.DeviceCommunication, communicationByHash.GetChannel(deviceVm.Device.DeviceCommunication));
                    dev.DeviceCommunication = communicationWithDevice;

                    // The old device is passed to InsertDevice and removed only afterwards, so it
                    // is still in the project when the insert runs.
                    _model.Project.InsertDevice(deviceVm.Device, dev);
                    _model.Project.RemoveDevice(deviceVm.Device);

                    // The old view model is dropped from the ungrouped list and its parameters
                    // from the watch view.
                    DevicesWithoutGroup.Remove(deviceVm);
                    _watchViewModel.RemoveDeviceParameters(deviceVm.Device);

                    // A device that answers but still conflicts gets IsDeviceOnline true and
                    // IsDeviceConflict true. Online gives true and false, and any other status
                    // gives false for both.
                    var onlineStatus = await dev.DeviceCommunication.CheckIsOnline();
                    dev.IsDeviceOnline = onlineStatus == DeviceOnlineStatus.Online || onlineStatus == DeviceOnlineStatus.Conflict;
                    dev.IsDeviceConflict = onlineStatus == DeviceOnlineStatus.Conflict;

                    // Selection moves to the first remaining device without a group, so several
                    // conflicts can be worked through one after another; with none left the
                    // selection becomes empty.
                    SelectedDevices = DevicesWithoutGroup.Any() ? new ObservableCollection<DeviceViewModel>() { DevicesWithoutGroup.First() } : new ObservableCollection<DeviceViewModel>();
                    // Raised by hand so the newly selected device's address and additional info
                    // refresh in the view; the null-conditional skips this when the selection is
                    // empty.
                    SelectedDevices.FirstOrDefault()?.RaisePropertyChanged(vm => vm.Address);
                    SelectedDevices.FirstOrDefault()?.RaisePropertyChanged(vm => vm.AdditionalInfo);
                    return;
                }

                // Reached only when no communication held a configuration with the hash; the hash
                // goes into the log entry so the missing configuration can be traced.
                JalmenexLogging.LogWarnMessage(typeof(MainWindowViewModel), nameof(ConflictResolutionByReplace), $"IdentityHash: {hash}", MainResources.ConflictConfigurationNotFoundText);
                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ConflictResolutionErrorTitle, MainResources.ConflictConfigurationNotFoundText, false)).ShowAsync();
            }
            catch (Exception e)
            {
                // Any failure ends here, including one from the read or the online check, and the
                // notification carries no message text. A failure after the insert leaves the
                // project changes already made in place.
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), nameof(ConflictResolutionByReplace), "", e);

                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ConflictResolutionErrorTitle, string.Empty, false)).ShowAsync();
            }
            finally
            {
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// Uses the same search and read as ConflictResolutionByReplace but asks for no
        /// confirmation. The read device is added to the project as a new device, while the
        /// conflicted one stays in the project and, when an offline communication exists, is moved
        /// onto it.
        /// </summary>
        private async void ConflictResolutionByAdd()
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);

                var deviceVm = SelectedDevices.First();

                string hash = deviceVm.Device.DeviceCommunication.IdentityHash;

                Device dev = null;
                ICommunication communicationByHash = null;
                // As in the replace path, the first communication holding a configuration with the
                // hash wins and the search stops there.
                foreach (ICommunication communication in _model.Communications)
                {
                    var deviceConfiguration = communication.DeviceConfigurations.FirstOrDefault(e => e.IdentityHash == hash);
                    if (deviceConfiguration != null)
                    {
                        dev = await communication.ReadConfiguration(deviceConfiguration);
                        communicationByHash = communication;
                        break;
                    }
                }

                if (dev != null && communicationByHash != null)
                {
                    IDeviceCommunication communicationWithDevice = communicationByHash.UpdateCommunication(dev.DeviceCommunication, communicationByHash.GetChannel(deviceVm.Device.DeviceCommunication));
                    dev.DeviceCommunication = communicationWithDevice;

                    // AddDevice takes only the new device, so the conflicted device is kept in the
                    // project rather than replaced.
                    _model.Project.AddDevice(dev);

                    // переносим проблемное устройство в коммутацию "Без подключения".
                    var offLineCommunication = _model.Communications.OfType<IOfflineCommunication>().FirstOrDefault();
                    // Without an offline communication, the conflicted device keeps its own
                    // communication and flags; it is still taken out of DevicesWithoutGroup below.
                    if (offLineCommunication != null)
                    {
                        // подготавливаем коммуникацию для устройства.
                        var offlineCommWithDevice = offLineCommunication.UpdateCommunication(deviceVm.Device.DeviceCommunication, offLineCommunication.Channels.FirstOrDefault());
                        // назначаем коммуикацию оффлайн устройству в проекте.
                        deviceVm.Device.DeviceCommunication = offlineCommWithDevice;
                        // устанавливаем статусу онлайн= false и ошибки = false, т.к. минуем CheckOnline
                        deviceVm.Device.IsDeviceOnline = false;
                        deviceVm.Device.IsDeviceConflict = false;
                    }

                    // The conflicted device leaves the ungrouped list and the watch view whether
                    // or not it was moved to the offline communication.
                    DevicesWithoutGroup.Remove(deviceVm);
                    _watchViewModel.RemoveDeviceParameters(deviceVm.Device);

                    // The same status mapping as in the replace path: Conflict sets both flags,
                    // Online sets only the online flag, and any other status clears both.
                    var onlineStatus = await dev.DeviceCommunication.CheckIsOnline();
                    dev.IsDeviceOnline = onlineStatus == DeviceOnlineStatus.Online || onlineStatus == DeviceOnlineStatus.Conflict;
                    dev.IsDeviceConflict = onlineStatus == DeviceOnlineStatus.Conflict;

                    // определяем следующее конфликтующее устройство.
                    SelectedDevices = DevicesWithoutGroup.Any() ? new ObservableCollection<DeviceViewModel>() { DevicesWithoutGroup.First() } : new ObservableCollection<DeviceViewModel>();

                    // These notifications refresh the next selected device's address and info in
                    // the view, and do nothing if the selection is empty.
                    SelectedDevices.FirstOrDefault()?.RaisePropertyChanged(vm => vm.Address);
                    SelectedDevices.FirstOrDefault()?.RaisePropertyChanged(vm => vm.AdditionalInfo);

                    return;
                }
                // Logged with the hash when no communication knew it; the user sees the
                // configuration-not-found text.
                JalmenexLogging.LogWarnMessage(typeof(MainWindowViewModel), nameof(ConflictResolutionByAdd), $"IdentityHash: {hash}", MainResources.ConflictConfigurationNotFoundText);
                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ConflictResolutionErrorTitle, MainResources.ConflictConfigurationNotFoundText, false)).ShowAsync();
                
            }
            catch (Exception e)
            {
                // A read, add or online-check failure ends here with an empty-text error
                // notification; earlier project changes are not rolled back.
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), nameof(ConflictResolutionByAdd), "", e);

                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ConflictResolutionErrorTitle, string.Empty, false)).ShowAsync();
            }
            finally
            {
                Mouse.SetCursor(Cursors.Arrow);
            }            
        }
        #endregion

        #region Global commands

        /// <summary>
        /// Opens a modal dialog for the first selected device's communication with an empty button
        /// list; an empty selection does nothing.
        /// </summary>
        private void ShowDeviceCommunicationWindow()
        {
            DeviceViewModel device = SelectedDevices.FirstOrDefault();
            if (device == null) return;

            try
            {
                var deviceCommunicationViewModel = ViewModelSource.Create(() => new DeviceCommunicationViewModel(device.Device, NotificationService));
                DialogService.ShowDialog(new List<UICommand>(), MainResources.DeviceCommunicationWindowTitle, deviceCommunicationViewModel);
            }
            catch (Exception e)
            {
                // The null-conditionals keep the log call from throwing when the device or its
                // communication is missing, so the notification still shows.
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), nameof(ShowDeviceCommunicationWindow), device.Device?.DeviceCommunication?.AdditionalInfo, e);
                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ApplicationUnknownError, "", false)).ShowAsync();
            }
        }


        /// <summary>
        /// Passes to the archive view model only the selected devices whose communication offers an
        /// archive service, and skips the rest without reporting them. If none qualify, no archive
        /// view model is created.
        /// </summary>
        private async Task DownloadArchives()
        {
            var devices = SelectedDevices.Where(dev => dev.Device.DeviceCommunication.GetService<IArchiveService>() != null).ToList();

            if (!devices.Any()) return;

            var archiveVm = ViewModelSource.Create(() => new ArchiveViewModel(devices, this));
            await archiveVm.ReadArchive();
        }

        /// <summary>
        /// Returns true when the caller may go on and drop the current project state: nothing
        /// changed, the user chose No, or the save cleared IsChanged. Cancel, closing the box or
        /// any other answer returns false.
        /// </summary>
        private bool CheckForChanges()
        {
            string method = ExtensionsClass.GetCurrentMethodName();
            Type classType = this.GetType();

            Stopwatch sw = new Stopwatch();
            sw.Start();
            JalmenexLogging.LogMethodStartingFinished(classType, method);

            try
            {
                // An unchanged project skips the prompt entirely.
                if (IsChanged == false) return true;

                // Checked only when there are changes; with no catch here, the exception reaches
                // the caller after the finally block has logged.
                if (_project == null) throw new NullReferenceException("Project == null");


                // Cancel is the default, so dismissing the box keeps the caller from going on.
                MessageResult result = MessageBoxService.Show(
                            MainResources.SaveProjectDescriptionChanged,
                            MainResources.SaveProject,
                            MessageButton.YesNoCancel, MessageIcon.Question, MessageResult.Cancel);
                
                switch (result)
                {
                    case MessageResult.Yes:
                        // A save that failed or was cancelled keeps the changes, and the step
                        // asking for this check does not go on.
                        SaveProject();
                        return !IsChanged;
                    case MessageResult.Cancel:
                        return false;
                    default:
                        return false;
                    case MessageResult.No:
                        return true;
                }

                

            }
            finally
            {
                // Runs on every exit, including the early return and an exception, so each start
                // log has a matching finish log and elapsed time.
                JalmenexLogging.LogMethodStartingFinished(classType, method, "", false);
                sw.Stop();
                JalmenexLogging.LogElapsedTime(classType, method, sw.Elapsed);
            }
        }
        #endregion

        #region Main window Events

        /// <summary>
        /// Every selected device must be unlocked, free of conflict and offer a read/write service.
        /// The Any check is needed because All is true on an empty selection.
        /// </summary>
        private bool CanReadWriteDevices()
        {
            return SelectedDevices.Any() && SelectedDevices.All(dev => !dev.IsLocked) && SelectedDevices.All(dev => !dev.IsConflicted) && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IReadWriteService>() != null);
        }

        /// <summary>
        /// Needs exactly one unlocked device; a conflict on that device does not disable the
        /// command.
        /// </summary>
        private bool CanUseSingleUnlockedDevice()
        {
            return SelectedDevices.Count == 1 && !SelectedDevices.First().IsLocked;
        }

        private bool CanCopyToSimilarDevices()
        {
            // Needs one unlocked, non-conflicting device and at least one other project device
            // that CompareTrees matches against the selected device's root catalogue. The selected
            // device is excluded by reference comparison.
            return SelectedDevices.Count == 1 && !SelectedDevices.First().IsLocked && !SelectedDevices.First().IsConflicted && _model.Project.Devices.Where(dev => dev != SelectedDevices.First().Device).Any(dev => dev.CompareTrees(SelectedDevices.First().Device.RootParameterCatalogue));
        }

        private bool CanSetDeviceTime()
        {
            // Same shape as CanReadWriteDevices, but the service each selected device must offer
            // is the time service.
            return SelectedDevices.Any() && SelectedDevices.All(dev => !dev.IsLocked) && SelectedDevices.All(dev => !dev.IsConflicted) && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<ITimeService>() != null);
        }

        private bool CanShowDeviceInfo()
        {
            // Count == 1 limits this to a single device, so the All checks apply to that one
            // device.
            return SelectedDevices.Count == 1 && SelectedDevices.All(dev => !dev.IsLocked) && SelectedDevices.All(dev => !dev.IsConflicted) && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IInfoService>() != null);
        }

        private bool CanDownloadArchives()
        {
            // !Any over IsLocked and IsConflicted means the same as the All checks used by the
            // other guards.
            return SelectedDevices.Any() && !SelectedDevices.Any(dev => dev.IsLocked) && !SelectedDevices.Any(dev => dev.IsConflicted) && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IArchiveService>() != null);
        }

        private bool CanUpdateFirmware()
        {
            // With Count == 1, the All over the firmware service checks only the one selected
            // device.
            return SelectedDevices.Count == 1 && !SelectedDevices.First().IsLocked && !SelectedDevices.First().IsConflicted && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IFirmwareUpdateService>() != null);
        }

        private bool CanShowProtocolInfo()
        {
            // Same single-device rule as CanUpdateFirmware, checked against the protocol info
            // service.
            return SelectedDevices.Count == 1 && !SelectedDevices.First().IsLocked && !SelectedDevices.First().IsConflicted && SelectedDevices.All(dev => dev.Device.DeviceCommunication.GetService<IProtocolInfoService>() != null);
        }

        private void ClearSelectedDevices()
        {
            // A new collection replaces the old one instead of clearing it, and the explicit
            // notification makes bindings pick up the new instance.
            SelectedDevices = new ObservableCollection<DeviceViewModel>();
            this.RaisePropertyChanged(vm => vm.SelectedDevices);
        }



        /// <summary>
        /// Raised only after CheckForChanges allows the close, with the same CancelEventArgs, so a
        /// handler can still set Cancel.
        /// </summary>
        private event CancelEventHandler ApplicationClosing;

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // A false result (Cancel, a failed save or an unanswered prompt) cancels the close,
            // and ApplicationClosing is not raised.
            if (CheckForChanges() == false)
            {
                e.Cancel = true;
                return;
            }

            // raise event for closing windows
            ApplicationClosing?.Invoke(sender, e);
        }

        #endregion

        #region Title Methods

        /// <summary>
        /// MainWindow title
        /// </summary>
        public virtual string WindowTitle => $@"{CommonResources.AppName} - {_project?.ProjectName}";

        #endregion

        #region Popup Window

        /// <summary>
        /// Контролирует, открыт ли PopUp для ввода пароля
        /// </summary>
        public virtual bool IsPasswordPopupOpen
        {
            get { return _isPasswordPopupOpen; }
            set
            {
                // An equal value returns early, so no change notification is raised for it.
                if (_isPasswordPopupOpen == value) return;
                _isPasswordPopupOpen = value;
                this.RaisePropertyChanged(vm => vm.IsPasswordPopupOpen);
            }
        }

        /// <summary>
        /// Checks DevicePassword against each locked selected device and unlocks the ones that
        /// accept it. The loop walks a copy of the filtered list because unlocking changes
        /// IsLocked, the value the Where filter reads.
        /// </summary>
        private void UnlockDevices()
        {
            foreach (var device in new List<DeviceViewModel>(SelectedDevices.Where(dev => dev.IsLocked)))
            {
                if (device.VerifyPassword(DevicePassword))
                {
                    device.IsLocked = false;
                    // As on replacing a communication: the device's services work with the session
                    // password from now on (a device with no password service has none to take it).
                    device.Device.DeviceCommunication.GetService<IPasswordService>()?.CurrentSessionPassword = DevicePassword;
                }
            }
            // The popup closes only when every selected device is unlocked. If any device stays
            // locked, the popup stays open and the incorrect flag is set, even when some other
            // devices did unlock.
            if (SelectedDevices.All(dev => dev.IsLocked == false))
            {
                IsPasswordPopupOpen = false;
                IsLastPasswordIncorrect = false;
                // The password is cleared once every device is unlocked, so the next prompt starts
                // empty.
                DevicePassword = string.Empty;
                // Other listeners are told about the selection so they see the newly unlocked
                // devices; the main region then shows a merged tree for several devices or the
                // plugin view for one.
                Messenger.Default.Send(new DeviceSelectionChangedMessage(SelectedDevices));
                MainRegionContentControl = SelectedDevices.Count > 1 ? SetViewForMultipleDevices() : SetViewForSingleDevice();
                return;
            }
            IsLastPasswordIncorrect = true;
        }

        /// <summary>
        /// Текст пароля устройства.
        /// </summary>
        public virtual string DevicePassword
        {
            get { return _devicePassword; }
            set
            {
                // Setting the same text again raises no notification.
                if (value == _devicePassword) return;
                _devicePassword = value;
                this.RaisePropertyChanged(vm => vm.DevicePassword);
            }
        }

        /// <summary>
        /// Флаг, указывающий на неверный пароль от устройства.
        /// </summary>
        public virtual bool IsLastPasswordIncorrect
        {
            get { return _isLastPasswordIncorrect; }
            set
            {
                // Setting the same value again raises no notification.
                if (_isLastPasswordIncorrect == value) return;
                _isLastPasswordIncorrect = value;
                this.RaisePropertyChanged(vm => vm.IsLastPasswordIncorrect);
            }
        }

        /// <summary> OK button command for Ask Password Popup. </summary>
        public ICommand PopupOkCommand { get; private set; }

        /// <summary> Cancel button command for Ask Password Popup. </summary>
        public ICommand PopupCancelCommand { get; private set; }

        /// <summary> Popup closed command for Ask Password Popup. </summary>
        public ICommand PopupClosedCommand { get; private set; }

        #endregion

        #region Conflict Popup Window

        /// <summary>
        /// Название устройства, вызвавшего конфликт (передается в конфликт-попап)
        /// </summary>
        public string ConflictDeviceName { get; set; }

        /// <summary>
        /// Найдена ли конфигурация устройства для разрешения конфликта (передается в конфликт-попап)
        /// </summary>
        public bool IsConflictDeviceCfgFound { get; set; }

        /// <summary>
        /// Контролирует, открыт ли PopUp для разрешения конфликтов
        /// </summary>
        public virtual bool IsConflictPopupOpen
        {
            // Opening the popup resets the choice to flashing and refreshes the name and
            // found-configuration bindings, because those plain auto-properties raise no
            // notifications of their own.
            get { return _isConflictPopupOpen; }
            set
            {
                if (_isConflictPopupOpen == value) return;
                _isConflictPopupOpen = value;
                if (value)
                {
                    IsConflictResolutionByFlashing = true;
                    this.RaisePropertyChanged(vm => vm.IsConflictResolutionByFlashing);
                    // Only the flashing flag is announced to the view; the replace and add flags
                    // are set here without a notification.
                    IsConflictResolutionByReplace = false;
                    IsConflictResolutionByAdd = false;
                    this.RaisePropertyChanged(vm => vm.ConflictDeviceName);
                    this.RaisePropertyChanged(vm => vm.IsConflictDeviceCfgFound);
                }
                // Raised on both opening and closing, after any reset done for opening.
                this.RaisePropertyChanged(vm => vm.IsConflictPopupOpen);
            }
        }

        /// <summary>
        /// Флаг, указывющий, что мастер разрешения конфликта выбрал "Мигать прибором" (выделил опцию на UI)
        /// </summary>
        public bool IsConflictResolutionByFlashing { get; set; }
        /// <summary>
        /// Флаг, указывющий, что мастер разрешения конфликта выбрал "Заменить устройство" (выделил опцию на UI)
        /// </summary>
        public bool IsConflictResolutionByReplace { get; set; }
        /// <summary>
        /// Флаг, указывющий, что мастер разрешения конфликта выбрал "Добавить устройство" (выделил опцию на UI)
        /// </summary>
        public bool IsConflictResolutionByAdd { get; set; }

        /// <summary> OK button command for Conflict Resolution Popup. </summary>
        public ICommand ConflictPopupOkCommand { get; private set; }

        /// <summary> Cancel button command for Conflict Resolution Popup. </summary>
        public ICommand ConflictPopupCancelCommand { get; private set; }

        /// <summary> Popup closed command for Conflict Resolution Popup. </summary>
        public ICommand ConflictPopupClosedCommand { get; private set; }

        #endregion

        #region Private Methods



        /// <summary>
        /// Класс установки контента в правую панель при выборе одного устройства
        /// </summary>
        /// <returns>контент</returns>
        private ContentControl SetViewForSingleDevice()
        {
            // Returns null when nothing is selected.
            return SelectedDevices.FirstOrDefault()?.PluginContentControl;
        }

        /// <summary>
        /// Класс установки контента в правую панель при выборе одного и более устройств
        /// </summary>
        /// <returns>контент</returns>
        private ContentControl SetViewForMultipleDevices()
        {
            // Builds one tree per selected device. Select is lazy, so the trees are only
            // constructed when ShowRootTreeNodes enumerates them.
            var devicesTrees = SelectedDevices.Select(deviceVm => _treeFactory
                .ConstructTree(deviceVm.Device.RootParameterCatalogue, deviceVm.Device, null));
            var mergedView = _treeViewModule.CreateView();

            mergedView.ViewModel.ShowRootTreeNodes(devicesTrees, false);

            // The merged view is wrapped in a new ContentControl for the main region.
            return new System.Windows.Controls.ContentControl {Content = mergedView};
        }

        #endregion
    }
}
