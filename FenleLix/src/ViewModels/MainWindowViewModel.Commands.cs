/*
 * Main window commands for the project file, devices, the watch window and device conflicts,
 * mostly routed through DevExpress dialog, message box and notification services. The project
 * reference (_project) and its DevicesChanged subscription are rebuilt whenever the model reports
 * a new project; each rebuild replaces DevicesWithoutGroup. _lastProjectChangesTime holds the
 * change time of the last save or load and is reset only after a successful write or a project
 * switch. Most device commands act on SelectedDevices; several use only its first item, and those
 * expect at least one selected device. The DHCP controller is started for the IP distribution
 * dialog and stopped in a finally block once that dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using Configurer.CommonObjects;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Properties;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.AdditionalControls.PasswordSetter;
using FenleLix.AdditionalControls.TimeSync;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Messages;
using FenleLix.Models;
using FenleLix.Tools;
using FenleLix.ViewModels.AddDevicesViewModels;
using FenleLix.ViewModels.RibbonViewModels;
using FenleLix.ViewModels.UpdateFirmwareViewModels;
using FenleLix.Views;
using FenleLix.Localization.Properties;
using Jalmenex.Updater;
using FenleLix.Properties;
using WatchCommonAccessLibrary;
using DragDropEffects = System.Windows.DragDropEffects;
using Application = System.Windows.Application;

namespace FenleLix.ViewModels
{
    public partial class MainWindowViewModel : ISupportServices
    {
        #region Watch

        private void WatchOnClosed(object sender, EventArgs eventArgs)
        {
            // Unsubscribing before dropping the reference lets the closed window be released;
            // setting the field to null makes the next ShowWatchWindow build a fresh window
            // instead of activating a closed one.
            _watch.Closed -= WatchOnClosed;
            _model.Watch.PauseWatch();
            _watch = null;
        }

        
        private void ShowWatchWindow()
        {
            // With an empty watch, AddAllOperativeToWatch may re-enter this method and open the
            // window itself; on return _watch is no longer null, so this call falls through to the
            // activate branch. If nothing was added, this call opens the window with an empty
            // watch.
            if (!Model.Watch.CurrentWatchables.Any())
            {
                AddAllOperativeToWatch();
            }

            if (_watch == null)
            {
                // A closed WPF window cannot be shown again, so a new one is built on each open,
                // with watching started only after it is on screen.
                _watch = new WatchWindow(_model.Watch.WatchView);
                _watch.Closed += WatchOnClosed;
                _watch.Show();
                _model.Watch.StartWatch();
            }
            else
            {
                _watch.Activate();
                // Restores a minimized window as well as bringing it to the front.
                _watch.WindowState = WindowState.Normal;
            }
        }

        private void AddAllOperativeToWatch()
        {
            
            foreach (var selectedDevice in SelectedDevices)
            {
                
                // Only operative parameters that have communication parameters are collected; with
                // three selected devices, each is filtered and added separately with its own
                // device.
                var list = selectedDevice.Device.AllDeviceParameters
                    .Where(par => par.IsOperative && par.CommunicationParameters != null)
                    .ToList();
                // A selected device with no such parameters is skipped; the others are still added.
                if (!list.Any()) continue;
                _watchViewModel.AddParameters(list, selectedDevice.Device);
            }
            // This call re-enters ShowWatchWindow only when the watch list is no longer empty,
            // which keeps the two methods from calling each other again.
            if (Model.Watch.CurrentWatchables.Any())
            {
                ShowWatchWindow();
            }
        }
        #endregion

        /// <summary>
        /// Any selection change closes the conflict popup, so it never stays open for a device that
        /// is no longer the sole selection.
        /// </summary>
        private void OnSelectionChanged(DeviceSelectionChangedMessage message)
        {
            IsConflictPopupOpen = false;
            EnableOrDisableReadWriteDeleteButton();
        }

        private void EnableOrDisableReadWriteDeleteButton()
        {
            // Raising CanExecuteChanged makes each registered button re-run its CanExecute check
            // against the new selection.
            foreach (var button in _buttonsIsEnabledChangeable)
            {
                button.Command.RaiseCanExecuteChanged();
            }
        }

        #region Conflict Resolution

        private void OnDeviceItemClick(DeviceMouseClickMessage message)
        {
            // The popup opens only for a single selection: the clicked device must be conflicted,
            // exactly one device must be selected, and that one must be conflicted too.
            var isDeviceConflicted
                = message.Device.IsConflicted && SelectedDevices.Count == 1 && SelectedDevices.All(e => e.IsConflicted);
            if (isDeviceConflicted)
            {
                var identityHash = message.Device.Device.DeviceCommunication.IdentityHash;
                // Searches the configurations of every communication and takes the first with a
                // matching identity hash; with no match deviceCfg is null.
                var deviceCfg
                    = _model.Communications.SelectMany(e => e.DeviceConfigurations)
                        .FirstOrDefault(c => c.IdentityHash == identityHash);
                // Without a match the popup text becomes the not-found message and a warning is
                // logged, but the popup still opens.
                ConflictDeviceName = deviceCfg?.Bundle?.ToString() ?? MainResources.ConflictConfigurationNotFoundPopupText;
                IsConflictDeviceCfgFound = deviceCfg != null;
                if (!IsConflictDeviceCfgFound)
                {
                    JalmenexLogging.LogWarnMessage(typeof(MainWindowViewModel), "OnDeviceItemClick" ,$"IdentityHash: {identityHash}",
                        MainResources.ConflictConfigurationNotFoundText);
                }
            }
            // A click on a device that is not conflicted closes the popup.
            IsConflictPopupOpen = isDeviceConflicted;

        }
        #endregion

        /// <summary>
        /// Created lazily on first access and then reused.
        /// </summary>
        public IServiceContainer ServiceContainer =>
            _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

        private void OnProjectDevicesChanged(object sender, EventArgs eventArgs)
        {
            UpdateDevicesPlugins();
        }

        private async void OnModelProjectChanged(object sender, EventArgs eventArgs)
        {
            try
            {
                // The handler is removed from the old project before the field is replaced,
                // otherwise the old project would keep rebuilding the device list.
                _project.DevicesChanged -= OnProjectDevicesChanged;
                _project = _model.Project;
                _project.DevicesChanged += OnProjectDevicesChanged;
                UpdateDevicesPlugins();
                // Watched parameters belong to the old project's devices, so the watch is emptied.
                _watchViewModel.Clear();
                _lastProjectChangesTime = _project.LastChagnesTime;
                // Exceptions are caught here because this is an async void handler, and an
                // uncaught exception would be rethrown on the synchronization context.
                await CheckOnlineStatusAsync();
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), "OnModelProjectChanged", "", e);
            }


        }

        private async Task CheckOnlineStatusAsync()
        {
            // Devices are checked one at a time; each check completes before the next starts.
            foreach (var dev in DevicesWithoutGroup)
            {
                await dev.CheckIsOnline();
            }
        }

        private async Task CheckOnlineStatusDispatcher()
        {
            foreach (var device in DevicesWithoutGroup)
            {
                // Invoke with an async lambda returns the lambda's Task, so the check starts on
                // the dispatcher thread and is awaited before the next device.
                await Application.Current.Dispatcher.Invoke(async () => { await device.CheckIsOnline(); });
            }
        }

        private void UpdateDevicesPlugins()
        {
            // The whole collection is replaced rather than edited, so view models for removed
            // devices are dropped and every device gets a new view model.
            DevicesWithoutGroup = new ObservableCollection<DeviceViewModel>(ConvertDevicesToViewModel(_project.Devices));
        }

        private List<DeviceViewModel> ConvertDevicesToViewModel(IEnumerable<Device> devices)
        {
            // Each inner list is one context menu group, in the order shown; the same list
            // instance is handed to every device view model.
            var contextMenu = new List<List<MenuButtonViewModel>>
            {
                //Configuration group
                new List<MenuButtonViewModel> {WriteDeviceData, ReadDeviceData, DuplicateValuesButton},

                //Device group
                new List<MenuButtonViewModel> {DeleteDevice, ReplaceDeviceButton},

                //Command group
                new List<MenuButtonViewModel> {SyncTime, _passwordSetter.ToolbarSetPasswordButton},

                //Debug group
                new List<MenuButtonViewModel> {WatchWindowDevice},

                //Services
                new List<MenuButtonViewModel> {ArchiveButton, FirmwareUpdateButton, DeviceCommunicationButton, DeviceInfoButton},
            };

            // Each device gets its own tree view; the tree factory carries the watch view model's
            // add action, so a device's parameters can be added to the watch.
            var deviceVms = devices.Select(device => ViewModelSource.Create(() => new DeviceViewModel(device, _treeViewModule.CreateView(), _treeFactory, contextMenu))).ToList();
            // Setting the parent lets each device view model reach this view model through
            // DevExpress's ISupportParentViewModel.
            foreach (var deviceVm in deviceVms)
            {
                ((ISupportParentViewModel)deviceVm).ParentViewModel = this;
            }
            return deviceVms;
        }



        #region Events

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
        }

        #endregion

        internal void StartUpdateRoutine()
        {
            _updaterVm.StartUpdateRoutine();
        }

        #region Commands

        #region FileToolbar

        private void StartUpdate()
        {
            // The updater starts only when CheckForChanges returns true.
            if (CheckForChanges())
            {
                _updaterVm.StartUpdater();
            }
        }

        private void SaveProject()
        {
            // A null, empty or whitespace path means the project has never been saved, so the user
            // is asked for a file.
            if (String.IsNullOrWhiteSpace(_model.ProjectFilePath))
            {
                SaveProjecAs();
            }
            else
            {
                try
                {
                    _model.SaveProject(_model.ProjectFilePath);
                    // The baseline moves only once the project is written, so a failed save
                    // still counts as unsaved changes.
                    _lastProjectChangesTime = _model.Project.LastChagnesTime;
                }
                catch (Exception)
                {
                    MessageBoxService.Show(MainResources.ProjectSerializationError, MainResources.ProjectSerializationCaptionError);
                }
            }
        }

        /// <summary>
        /// The project is written only if the dialog is confirmed; the path is rebuilt from the
        /// chosen file's directory and name.
        /// </summary>
        private void SaveProjecAs()
        {
            SaveFileDialogService.Filter = CommonResources.ProjectFileExtensionFilter;
            if (SaveFileDialogService.ShowDialog())
            {
                try
                {
                    _model.SaveProject(Path.Combine(SaveFileDialogService.File.DirectoryName,
                        SaveFileDialogService.File.Name));
                    // Only a written project resets the baseline; a cancelled dialog or a failed
                    // save keeps the changes unsaved.
                    _lastProjectChangesTime = _project.LastChagnesTime;
                    
                    // The title is refreshed only after a successful write.
                    this.RaisePropertyChanged(vm => vm.WindowTitle);
                }
                catch (Exception)
                {
                    MessageBoxService.Show(MainResources.ProjectSerializationError, MainResources.ProjectSerializationCaptionError, MessageButton.OK,
                        MessageIcon.Error);
                }
            }
        }

        private void OpenProject()
        {
            // Order matters: pending changes are handled first, then a file is chosen, then its
            // extension is checked before anything is loaded.
            if (!CheckForChanges()) return;
            OpenFileDialogService.Filter = CommonResources.ProjectFileExtensionFilter;
            if (!OpenFileDialogService.ShowDialog()) return;
            // The extension is compared ignoring letter case, as Windows compares file names.
            if (!string.Equals(Path.GetExtension(OpenFileDialogService.File.Name), CommonResources.ProjectFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.OpenProjectErrorTitle,
                    MainResources.OpenFileWrongExtensionTxt, false)).ShowAsync();
                return;
            }
            try
            {
                _model.OpenProject(Path.Combine(OpenFileDialogService.File.DirectoryName, OpenFileDialogService.File.Name));
                // A project of an older version still opens; the user is only notified.
                if (!_model.Project.IsUpToDateVersion)
                {
                    NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ProjectVersionMismatch,
                        MainResources.ProjectVersionMismatchNotification, false)).ShowAsync();
                }
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), "OpenProject", "", e);
                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.OpenProjectErrorTitle, MainResources.ProjectSerializationError, false)).ShowAsync();
            }
            // Raised after success and after failure, so the title shows whichever project the
            // model holds.
            this.RaisePropertyChanged(vm => vm.WindowTitle);
        }

        private void NewProject()
        {
            // Nothing changes when CheckForChanges returns false.
            if (!CheckForChanges()) return;
            _model.NewProject();
            this.RaisePropertyChanged(vm => vm.WindowTitle);

        }

        private void ShowHelp()
        {
            try
            {

                // UseShellExecute lets the shell open the help file with its associated program;
                // any failure to start shows a notification instead.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(HelpFileName) { UseShellExecute = true });
            }
            catch (Exception)
            {
                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.HelpCantShowTitle, MainResources.HelpCantShowTxt, false)).ShowAsync();
            }
        }

        private void ShowAbout()
        {
            // Modal; returns when the about box closes.
            new AboutBoxWindow().ShowDialog();
        }

        #endregion

        #region CommunicationToolbar

        private void OpenScanNetwork()
        {
            // The search view model is given the main view model before being attached to it, so
            // both sides reference each other before the dialog opens.
            var addDevicesViewModel = ViewModelSource.Create(() => new AddDeviceMainViewModel(_model.Project, this));

            var devicesSearchVm =
                ViewModelSource.Create(() => new DevicesSearchViewModel(_model.Communications, addDevicesViewModel));

            addDevicesViewModel.SearchViewModel = devicesSearchVm;

            addDevicesViewModel.DevicesViewModel =
                ViewModelSource.Create(() => new DevicesSelectionViewModel(addDevicesViewModel));
            // Shown modally; the method returns when the dialog closes.
            AddDevicesDialogService.ShowDialog(new List<UICommand>(), MainResources.AddDevicesTxt, addDevicesViewModel);
        }

        private void OpenIpDistribution()
        {
            var addDevicesViewModel = ViewModelSource.Create(() => new AddDeviceMainViewModel(_model.Project, this));

            // Start returns whether DHCP launched; when it did not, the dialog still opens, with
            // an error view model in the search slot.
            var hasStarted = _model.DhcpController.Start();
            try
            {
                if (hasStarted)
                {
                    addDevicesViewModel.SearchViewModel = IpDistributionViewModel.GetViewModel(addDevicesViewModel,
                        _model.DhcpController, _model.Communications.OfType<IDhcpConfigurableCommunication>());
                }
                else
                {
                    addDevicesViewModel.SearchViewModel =
                        new ErrorViewModel(MainResources.DhcpLaunchErrorTxt);
                }
                addDevicesViewModel.DevicesViewModel =
                    ViewModelSource.Create(() => new DevicesSelectionViewModel(addDevicesViewModel));
                AddDevicesDialogService.ShowDialog(new List<UICommand>(), MainResources.IpDistribution,
                    addDevicesViewModel);
            }
            finally
            {
                // Runs even if the dialog throws, and also when Start returned false.
                _model.DhcpController.Stop();
            }
        }

        #endregion

        #region DeviceToolbar

        private void ReplaceDevice()
        {
            // Uses the first selected device only.
            var replaceComVm = ViewModelSource.Create(() =>
                new ReplaceCommunicationViewModel(
                    SelectedDevices.First().Device, _model.Communications, this));
            ReplaceComDialogService.ShowDialog(new List<UICommand>(),
                FenleLix.Localization.Properties.Resources.ChangeConnectionParameters, replaceComVm);
            // After the dialog closes, the device view model is told its address and additional
            // info may have changed so bindings re-read them.
            SelectedDevices.First().RaisePropertyChanged(vm => vm.Address);
            SelectedDevices.First().RaisePropertyChanged(vm => vm.AdditionalInfo);
        }

        private async Task ReadFromDevices()
        {
            // Locked and conflicted devices are skipped; the others are read one after another,
            // each awaited.
            foreach (var dev in SelectedDevices.Where(dev => (!dev.IsLocked && !dev.IsConflicted)))
            {
                await dev.ReadParameters();
            }
        }

        private async Task WriteToDevices()
        {
            // Same filter as reading; writes are sequential, so a slow device delays the rest.
            foreach (var dev in SelectedDevices.Where(dev => (!dev.IsLocked && !dev.IsConflicted)))
            {
                await dev.WriteParameters();
            }
        }

        private void DuplicateValues()
        {
            var selectedDevice = SelectedDevices.First().Device;
            // Targets are other project devices whose parameter tree matches the selected device's
            // root catalogue. The query is deferred, so it runs when the copy view model
            // enumerates it.
            var duplicatableDevices =
                _model.Project.Devices.Where(dev => !dev.Equals(selectedDevice) && dev.CompareTrees(selectedDevice.RootParameterCatalogue));
            var copyValuesVm =
                ViewModelSource.Create(() => new CopyValuesViewModel(this, selectedDevice, duplicatableDevices));
            DialogService.ShowDialog(new List<UICommand>(), $"{MainResources.DuplicateValuesTxt} {selectedDevice.DeviceName} {selectedDevice.DeviceCommunication.AdditionalInfo}",
                copyValuesVm);
        }

        private void DeleteSelectedDevices()
        {
            if (SelectedDevices == null || SelectedDevices.Count == 0) return;
            // No is the default answer; anything other than Yes leaves the project untouched.
            var result = MessageBoxService.Show(MainResources.DeleteDevicesConfirmationTxt, MainResources.DeleteDeviceTitleTxt,
                MessageButton.YesNo,
                MessageIcon.Question, MessageResult.No);
            if (result != MessageResult.Yes) return;
            // Each device is removed from the project, from the displayed list and from the watch,
            // keeping the three in step.
            foreach (var selectedDevice in SelectedDevices)
            {
                _model.Project.RemoveDevice(selectedDevice.Device);
                DevicesWithoutGroup.Remove(selectedDevice);
                _watchViewModel.RemoveDeviceParameters(selectedDevice.Device);
            }

            // The selection moves to the first remaining device: deleting B from A, B, C selects
            // A; deleting every device leaves the selection empty.
            SelectedDevices = (!DevicesWithoutGroup.Any())
                ? new ObservableCollection<DeviceViewModel>()
                : new ObservableCollection<DeviceViewModel> {DevicesWithoutGroup.First()};
        }


        #endregion

        #region CommunicationToolbar

        private void SyncTimeCommand()
        {
            var timeSyncView = new TimeSyncView();
            // Devices without a time service are left out; a lookup allows several devices whose
            // name and additional info coincide to share one key.
            var listOfTimeServices = SelectedDevices
                .Where(dev => dev.Device.DeviceCommunication.GetService<ITimeService>() != null)
                .ToLookup(dev => $"{dev.Device.DeviceName} {dev.Device.DeviceCommunication.AdditionalInfo}",
                    dev => dev.Device.DeviceCommunication.GetService<ITimeService>());
            // Taken from the first selected device even if the lookup excluded it.
            var firstTimeService =
                SelectedDevices.First().Device.DeviceCommunication.GetService<ITimeService>();

            // The view model is not stored; it receives the view, which is then shown modally.
            new TimeSyncViewModel(listOfTimeServices, firstTimeService, timeSyncView,
                $"{SelectedDevices.First().Device.DeviceName} {SelectedDevices.First().Device.DeviceCommunication.AdditionalInfo}",
                SelectedDevices.First().Device.DeviceCommunication.Address);
            timeSyncView.ShowDialog();
        }
        #endregion

        #region DeviceMenu

        private async Task ShowDeviceInfo()
        {
            // Only the first selected device is shown.
            await SelectedDevices.First().ShowDeviceInfo();
        }

        /// <summary>
        /// Uses the first selected device; errors while opening the dialog are logged and shown.
        /// </summary>
        private void ShowUpdateFirmwaveWindow(UpdateFirmwareMode mode)
        {
            try
            {

                var device = SelectedDevices.FirstOrDefault();
                // With nothing selected the method returns without opening a dialog.
                if (device == null) return;
                var updateFirmwareService = device.Device.DeviceCommunication.GetService<IFirmwareUpdateService>();
                var firmwareUpdateVm =
                    ViewModelSource.Create(() => new UpdateFirmwareViewModel(updateFirmwareService, this, device.Device, mode));
                // Initialized before the dialog opens, so the dialog starts with the prepared
                // state.
                firmwareUpdateVm.Initialize();
                DialogService.ShowDialog(new List<UICommand>(), MainResources.UploadFirmwareFullTitle, firmwareUpdateVm);
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(typeof(MainWindowViewModel), "ShowUpdateFirmwaveWindow", "", e);
                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.UpdateFirmwareOpenErrorTitle, MainResources.UpdateFirmwareErrorCommon, false)).ShowAsync();
            }
           
        }

        private void ConflictResolutionProcess()
        {
            // Options are checked in a fixed order: flashing, then replace, then add; only the
            // first set option runs, and nothing runs if none is set.
            if (IsConflictResolutionByFlashing)
            {
                ShowUpdateFirmwaveWindow(UpdateFirmwareMode.ConflictResolution);
                return;
            }
            if (IsConflictResolutionByReplace)
            {
                ConflictResolutionByReplace();
                return;
            }
            if (IsConflictResolutionByAdd)
            {
                ConflictResolutionByAdd();
            }
        }
        #endregion

        #endregion


    }
}
