/*
 * Builds the main window's ribbon and wires its commands when the view model is constructed. Each
 * action gets one MenuButtonViewModel, created through ViewModelSource.Create and given a command
 * on this class, localized text, icons and an optional shortcut. The buttons are then placed in
 * ordered collections. Those collections are wrapped into page groups, a single page and a single
 * category, which together form the ribbon tree that the view binds to. Most device commands take
 * a can-execute predicate over SelectedDevices, so a button's availability is re-read from the
 * current selection whenever the command manager re-queries. The constructor ends by setting up
 * the password and conflict popup commands and by registering for selection and click messages.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using Configurer.CommonObjects;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.AdditionalControls.PasswordSetter;
using FenleLix.Messages;
using FenleLix.Properties;
using FenleLix.Tools;
using FenleLix.ViewModels.RibbonViewModels;
using FenleLix.Localization.Properties;
using Jalmenex.Updater;
using UIThemes;

namespace FenleLix.ViewModels
{
    public partial class MainWindowViewModel : ISupportServices
    {
        //Контекстное меню==============================================================

        public MenuButtonViewModel SaveButton { get; protected set; }
        public MenuButtonViewModel SaveAsButton { get; protected set; }
        public MenuButtonViewModel OpenButton { get; protected set; }
        public MenuButtonViewModel NewButton { get; protected set; }
        public MenuButtonViewModel AboutButton { get; protected set; }
        public MenuButtonViewModel UpdateButton { get; protected set; }
        public MenuButtonViewModel HelpButton { get; protected set; }

        /// <summary>
        /// Device-management buttons. AddDevice, DeleteDevice and IpDestribution are the three that
        /// the constructor puts into ToolbarDeviceItems.
        /// </summary>
        public MenuButtonViewModel AddDevice { get; protected set; }
        public MenuButtonViewModel DeleteDevice { get; protected set; }
        public MenuButtonViewModel IpDestribution { get; protected set; }

        /// <summary>
        /// Buttons for device-to-application communication and device utilities. Most of them
        /// decide their availability from a predicate over SelectedDevices rather than from a fixed
        /// IsEnabled value.
        /// </summary>
        public MenuButtonViewModel ReadDeviceData { get; protected set; }
        public MenuButtonViewModel WriteDeviceData { get; protected set; }
        public MenuButtonViewModel SyncTime { get; protected set; }
        public MenuButtonViewModel WatchWindowDevice { get; protected set; }
        public MenuButtonViewModel WatchWindowMenu { get; protected set; }
        /// <summary>
        /// Can execute only when exactly one device is selected and that device is neither locked
        /// nor conflicted.
        /// </summary>
        public MenuButtonViewModel ReplaceDeviceButton { get; protected set; }
        public MenuButtonViewModel DuplicateValuesButton { get; protected set; }
        public MenuButtonViewModel DeviceInfoButton { get; protected set; }
        public MenuButtonViewModel ArchiveButton { get; protected set; }
        public MenuButtonViewModel FirmwareUpdateButton { get; protected set; }
        public MenuButtonViewModel DeviceCommunicationButton { get; protected set; }

        /// <summary>
        /// The same button instance can sit in several of these collections, so a change to its
        /// state shows up in every place it is bound.
        /// </summary>
        public ObservableCollection<MenuButtonViewModel> ToolbarFileItems { get; protected set; }
        public ObservableCollection<MenuButtonViewModel> ToolbarPageHeaderItems { get; protected set; }
        public ObservableCollection<MenuButtonViewModel> ToolbarQuickItems { get; protected set; }
        public ObservableCollection<MenuButtonViewModel> ToolbarDeviceItems { get; protected set; }
        public ObservableCollection<MenuButtonViewModel> ToolbarCommunicationItems { get; protected set; }
        public ObservableCollection<MenuButtonViewModel> DirectCommandPanelDeviceItems { get; protected set; }
        /// <summary>
        /// The ribbon tree is nested as follows: ToolBarPages holds one CategoryViewModel, which
        /// holds ToolBarMainPages. That holds one PageViewModel built over MainGroups, and
        /// MainGroups holds the button collections.
        /// </summary>
        public ObservableCollection<FenleLix.ViewModels.RibbonViewModels.PageViewModel> ToolBarMainPages { get; protected set; }
        public ObservableCollection<FenleLix.ViewModels.RibbonViewModels.CategoryViewModel> ToolBarPages { get; protected set; }
        public ObservableCollection<FenleLix.ViewModels.RibbonViewModels.PageGroupViewModel> MainGroups { get; protected set; }

        /// <summary>
        /// These submenu collections are assigned near the end of the constructor and are then
        /// wrapped into MainGroups alongside the device and communication collections.
        /// </summary>
        public ObservableCollection<MenuButtonViewModel> AdditionalToolbarDeviceItems { get; protected set; }
        public ObservableCollection<MenuButtonViewModel> DebugToolbarDeviceItems { get; protected set; }
        public ObservableCollection<MenuButtonViewModel> ServicesDeviceItems { get; protected set; }
        //======================================================================================
        

        public MainWindowViewModel()
        {
            WindowClosingHandle = true;
            _updaterVm = new UpdaterViewModel(this);

            #region Создание РИББОНА=======================================================================================================================================================================================

            #region Создание штуковин для работы формы
            //Кнопки файлового меню==============================================
            SaveButton = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new DelegateCommand(SaveProject),
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", MainResources.SaveTxt, "Ctrl+S",
                    MainResources.SaveProjectTooltip),
                Title = MainResources.SaveTxt,
                SmallImageBitmap = Icons16Pixel.Save,
                LargeImageBitmap = Icons32Pixel.Save,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "Ctrl+S",
            });

            // The Save As tooltip reuses SaveProjectTooltip, so only the title, icons, shortcut
            // and command (SaveProjecAs) set it apart from Save.
            SaveAsButton = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new DelegateCommand(SaveProjecAs),
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", MainResources.SaveAsTxt, "Ctrl+Shift+S",
                    MainResources.SaveProjectTooltip),
                Title = MainResources.SaveAsTxt,
                SmallImageBitmap = Icons16Pixel.SaveAs,
                LargeImageBitmap = Icons32Pixel.SaveAs,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "Ctrl+Shift+S",
            });

            // The shortcut text appears twice, once in the tooltip string and once in KeyGesture.
            // Changing one without the other leaves the tooltip advertising the wrong key.
            OpenButton = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new DelegateCommand(OpenProject),
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", MainResources.OpenTxt, "Ctrl+O",
                    MainResources.OpenProjectTooltip),
                Title = MainResources.OpenTxt,
                SmallImageBitmap = Icons16Pixel.Open,
                LargeImageBitmap = Icons32Pixel.Open,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "Ctrl+O"
            });

            // The button is always visible and enabled because its command has no can-execute
            // predicate.
            NewButton = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new DelegateCommand(NewProject),
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", MainResources.NewTxt, "Ctrl+N",
                    MainResources.NewProjectTooltip),
                Title = MainResources.NewTxt,
                SmallImageBitmap = Icons16Pixel.NewProject,
                LargeImageBitmap = Icons32Pixel.NewProject,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "Ctrl+N"
            });

            // Like the other file-menu buttons it is always enabled, but it has no KeyGesture, so
            // its tooltip format leaves out the shortcut part.
            AboutButton = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                EnabledTooltip = string.Format("{0} \n{1}", MainResources.AboutTxt, MainResources.AboutTooltip),
                Title = MainResources.AboutTxt,
                SmallImageBitmap = Icons16Pixel.AboutBackground,
                LargeImageBitmap = Icons32Pixel.AboutBackground,
                Command = new DelegateCommand(ShowAbout),
                IsVisible = true,
                IsEnabled = true
            });

            // This button has no Title, only a tooltip and icons. Of the collections built here,
            // it appears only in ToolbarPageHeaderItems.
            UpdateButton = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                EnabledTooltip = MainResources.UpdateSoftwareTitle,
                SmallImageBitmap =  Icons16Pixel.ApplicationUpdateBackground,
                LargeImageBitmap = Icons32Pixel.ApplicationUpdateBackground,
                Command =
                    new DelegateCommand(StartUpdate), IsVisible = true, IsEnabled = true
            });

            // The F1 gesture is registered here, and F1 is also written into the tooltip.
            HelpButton = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Title = MainResources.HelpTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", MainResources.HelpTxt, "F1", MainResources.HelpTooltip),
                SmallImageBitmap = Icons16Pixel.HelpBackground,
                LargeImageBitmap = Icons32Pixel.HelpBackground,
                Command = new DelegateCommand(ShowHelp),
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "F1"
            });

            // Collection order is display order. Help and About appear both here and in
            // ToolbarPageHeaderItems as the same instances.
            ToolbarFileItems = new ObservableCollection<MenuButtonViewModel>()
                                    {NewButton, OpenButton, SaveButton, SaveAsButton, HelpButton, AboutButton};
            // These are the header buttons. UpdateButton is reachable only through this
            // collection.
            ToolbarPageHeaderItems = new ObservableCollection<MenuButtonViewModel>() { HelpButton, AboutButton, UpdateButton};
            // The quick-access set is the four project buttons from ToolbarFileItems, without Help
            // and About.
            ToolbarQuickItems = new ObservableCollection<MenuButtonViewModel>()
                                    { NewButton, OpenButton, SaveButton, SaveAsButton };
            //==============================================
            //Кнопки меню устройств==============================================
            AddDevice = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new DelegateCommand(OpenScanNetwork),
                Title = MainResources.AddDevicesTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", MainResources.AddDevicesTxt, "Ctrl+D",
                    MainResources.AddDevicesTooltip),
                SmallImageBitmap = Icons16Pixel.AddBackground,
                LargeImageBitmap = Icons32Pixel.AddBackground,
                IsVisible = true,
                IsEnabled = true,
                KeyGesture = "Ctrl+D"
            });

            // Any() is false when the selection is empty, so Delete can execute only once at least
            // one device is selected. SelectedDevices is read each time the predicate runs, not
            // captured when the button is created, so it must be non-null whenever the command is
            // re-queried. IsEnabled starts false, and DisabledTooltip asks the user to select a
            // device.
            DeleteDevice = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command =
                    new DelegateCommand(DeleteSelectedDevices, () => SelectedDevices.Any(),
                        true),
                Title = MainResources.DeleteDevicesTxt,
                DisabledTooltip = MainResources.SelectDeviceTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", MainResources.DeleteDevicesTxt, "Delete", MainResources.DeleteDevicesTooltip),
                SmallImageBitmap = Icons16Pixel.DeleteBackground,
                LargeImageBitmap = Icons32Pixel.DeleteBackground,
                IsVisible = true,
                IsEnabled = false,
                KeyGesture = "Delete"
            });

            // There is no can-execute predicate, so IP distribution is available regardless of the
            // selection.
            IpDestribution = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new DelegateCommand(OpenIpDistribution),
                Title = MainResources.IpDistributionTitle,
                EnabledTooltip = string.Format("{0}  \n{1}", MainResources.IpDistributionTitle,
                    MainResources.IpDistributionTooltip),
                LargeImageBitmap = Icons32Pixel.IPBackground,
                SmallImageBitmap = Icons16Pixel.IPBackground,
                IsVisible = true,
                IsEnabled = true,
            });

            // Count == 1 is checked first, so First() is never reached on an empty selection
            // because && short-circuits. For example, two selected devices fail at the count, and
            // one locked device fails at IsLocked. The strings come from Resources rather than
            // MainResources. IsEnabled is not set, so availability comes only from the command.
            ReplaceDeviceButton = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new DelegateCommand(ReplaceDevice,
                    () => SelectedDevices.Count == 1 && SelectedDevices.First().IsLocked == false &&
                          SelectedDevices.First().IsConflicted == false,
                    true),
                Title = Resources.ChangeConnectionParameters,
                EnabledTooltip = string.Format("{0}  \n{1}", Resources.ChangeConnectionParameters,
                    Resources.ChangeConnectionParametersTooltip),
                LargeImageBitmap = Icons32Pixel.NetSettingBackground,
                SmallImageBitmap = Icons16Pixel.NetSettingBackground,
                IsVisible = true
            });

            // Each collection becomes one PageGroupViewModel in MainGroups, in the order listed
            // there.
            ToolbarDeviceItems = new ObservableCollection<MenuButtonViewModel>()
                                    { AddDevice, DeleteDevice, IpDestribution};
            //==============================================
            //Кнопки меню связи устройства-приложения=============================
            Func<bool> selectedReadWriteDevicesCheck = () =>
                SelectedDevices.All(device => (device.IsConflicted == false && device.IsLocked == false));

            // selectedReadWriteDevicesCheck is shared by Read, Write, WatchWindowDevice and
            // WatchWindowMenu, so those buttons enable and disable together. All() returns true
            // for an empty selection, so this predicate by itself does not demand that a device be
            // selected. For example, with no selection it passes, while with one conflicted device
            // among three it fails. The AsyncCommand is built with allowMultipleExecution false,
            // so a second F5 while a read is still running does not start another read.
            ReadDeviceData = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command =
                    new AsyncCommand(ReadFromDevices, selectedReadWriteDevicesCheck,
                        false, true),
                Title = MainResources.ReadDataTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", MainResources.ReadDataTxt, "F5",
                    MainResources.ReadDataTooltip),
                SmallImageBitmap = Icons16Pixel.DownloadBackground,
                LargeImageBitmap = Icons32Pixel.DownloadBackground,
                IsVisible = true,
                IsEnabled = false,
                DisabledTooltip = MainResources.SelectDeviceTxt,
                KeyGesture = "F5"
            });

            // Write uses the same predicate and single-execution setting as Read, with F6 as its
            // gesture.
            WriteDeviceData = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command =
                    new AsyncCommand(WriteToDevices, selectedReadWriteDevicesCheck,
                        false, true),
                Title = MainResources.WriteDataTxt,
                EnabledTooltip = string.Format("{0} ({1}) \n{2}", MainResources.WriteDataTxt, "F6",
                    MainResources.WriteDataTooltip),
                SmallImageBitmap = Icons16Pixel.UploadBackground,
                LargeImageBitmap = Icons32Pixel.UploadBackground,
                DisabledTooltip = MainResources.SelectDeviceTxt,
                IsVisible = true,
                IsEnabled = false,
                KeyGesture = "F6"
            });

            // Availability follows CanCopyToSimilarDevices, which the lambda runs each time the
            // command's can-execute state is re-queried.
            DuplicateValuesButton = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                EnabledTooltip = string.Format("{0}  \n{1}", MainResources.DuplicateValuesTxt,
                    MainResources.DuplicateValuesTooltip),
                Title = MainResources.DuplicateValuesTxt,
                LargeImageBitmap = Icons32Pixel.CloneBackground,
                SmallImageBitmap = Icons16Pixel.CloneBackground,
                Command = new DelegateCommand(DuplicateValues, CanCopyToSimilarDevices, true),
                IsVisible = true,
                DisabledTooltip = MainResources.DuplicateValuesDisabledTooltip,
            });

            // This is the communication group: read, write and duplicate values, shown in that
            // order.
            ToolbarCommunicationItems = new ObservableCollection<MenuButtonViewModel>()
                                            { ReadDeviceData, WriteDeviceData, DuplicateValuesButton };

            //==============================================
            //Кнопки меню утилит для устройств=====================================
            SyncTime = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new DelegateCommand(SyncTimeCommand, CanSetDeviceTime, true),
                Title = MainResources.TimeSettingsTxt,
                EnabledTooltip = string.Format("{0} \n{1}", MainResources.TimeSettingsTxt,
                    MainResources.TimeSettingsTooltip),
                SmallImageBitmap = Icons16Pixel.ClockBackground,
                LargeImageBitmap = Icons32Pixel.ClockBackground,
                DisabledTooltip = MainResources.SelectDeviceTxt,
                IsVisible = true,
                IsEnabled = false
            });

            // Adds a device's operative parameters to monitoring under the shared read/write
            // predicate. Only a small image is set for this button.
            WatchWindowDevice = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command =
                    new DelegateCommand(AddAllOperativeToWatch, selectedReadWriteDevicesCheck,
                        true),
                Title = MainResources.WatchOperativeParameters,
                EnabledTooltip = string.Format("{0} \n{1}", MainResources.WatchOperativeParameters,
                    MainResources.WatchOperativeParametersTooltip),
                SmallImageBitmap = Icons16Pixel.AddToMonitoringBackground,
                DisabledTooltip = MainResources.SelectDeviceTxt,
                IsVisible = true,
                IsEnabled = false
            });

            // Opens the watch window under the same read/write predicate. This is the only button
            // in DebugToolbarDeviceItems.
            WatchWindowMenu = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command =
                    new DelegateCommand(ShowWatchWindow, selectedReadWriteDevicesCheck,
                        true),
                Title = MainResources.WatchWindowTitle,
                EnabledTooltip = string.Format("{0} \n{1}", MainResources.WatchWindowTitle,
                    MainResources.WatchWindowCommandTooltip),
                SmallImageBitmap = Icons16Pixel.MonitoringBackground,
                LargeImageBitmap = Icons32Pixel.MonitoringBackground,
                DisabledTooltip = MainResources.SelectDeviceTxt,
                IsVisible = true,
                IsEnabled = false
            });

            // Availability follows CanShowDeviceInfo: one unlocked, unconflicted device with an
            // info service.
            DeviceInfoButton = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                IsVisible = true,
                LargeImageBitmap = Icons32Pixel.DeviceInfoBackground,
                SmallImageBitmap = Icons16Pixel.AboutDeviceBackground,
                Title = MainResources.DeviceInfo,
                EnabledTooltip = MainResources.DeviceInfo,
                DisabledTooltip = MainResources.SelectDeviceTxt,
                Command = new AsyncCommand(ShowDeviceInfo, CanShowDeviceInfo, false, true)
            });
                //Кнопки сервисных команд======================================
            Func<bool> isArchiveAvailable = () => SelectedDevices.Count > 0 && SelectedDevices.All(device => (device.IsConflicted == false && device.IsLocked == false)) && SelectedDevices.Count(device => (device.OfflineMode == false)) >0;
            // isArchiveAvailable needs a non-empty selection, every selected device unlocked and
            // unconflicted, and at least one device that is not in OfflineMode. For example, two
            // free devices with one offline pass, while two offline devices fail.
            // allowMultipleExecution false keeps a download from overlapping a running one.
            ArchiveButton = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new AsyncCommand(DownloadArchives, isArchiveAvailable, false, true),
                Title = MainResources.ArchiveTitle,
                EnabledTooltip = string.Format("{0} \n{1}", MainResources.ArchiveTitle,
                    MainResources.ArchiveTooltip),
                DisabledTooltip = MainResources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.ArchBackground,
                LargeImageBitmap = Icons32Pixel.ArchBackground,
                IsVisible = true,
                IsEnabled = false
            });

            // This check is stricter than the archive check because every selected device must
            // also be online. For example, one offline device among two makes the whole selection
            // fail.
            Func<bool> isFirmwareUpdatable = () => SelectedDevices.Count > 0 &&
                                          SelectedDevices.All(
                                              device => (device.IsConflicted == false && device.IsLocked == false) &&
                                                        device.OfflineMode == false);

            // The lambda always passes UpdateFirmwareMode.MainMenuItem, so the firmware window
            // opened from the ribbon gets that mode.
            FirmwareUpdateButton = ViewModelSource.Create(() => new MenuButtonViewModel()
            {
                Command = new DelegateCommand(() => ShowUpdateFirmwaveWindow(UpdateFirmwareMode.MainMenuItem),
                    isFirmwareUpdatable, true),
                Title = MainResources.UploadFirmwareTxt,
                EnabledTooltip = string.Format("{0} \n{1}", MainResources.UploadFirmwareTxt,
                    MainResources.UploadFirmwareTooltip),
                DisabledTooltip = MainResources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.UpdateDeviceBackground,
                LargeImageBitmap = Icons32Pixel.UpdateDeviceBackground,
                IsVisible = true,
                IsEnabled = false
            });

            // The condition is the same as isArchiveAvailable but is a separate delegate, so
            // editing one does not change the other button's availability.
            Func<bool> isDeviceCommunication = () => SelectedDevices.Count > 0 && SelectedDevices.All(device => (device.IsConflicted == false && device.IsLocked == false)) && SelectedDevices.Count(device => (device.OfflineMode == false)) > 0;

            // Available when the selection is non-empty, fully unlocked and unconflicted, and has
            // at least one online device.
            DeviceCommunicationButton = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new DelegateCommand(ShowDeviceCommunicationWindow, isDeviceCommunication, true),
                Title = MainResources.DeviceCommunicationTitle,
                EnabledTooltip = string.Format("{0} \n{1}", MainResources.DeviceCommunicationTitle,
                    MainResources.DeviceCommunicationTooltip),
                DisabledTooltip = MainResources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.ProtocolChangeBackground,
                LargeImageBitmap = Icons32Pixel.ProtocolChangeBackground,
                IsVisible = true,
                IsEnabled = false
            });
            

            //==============================================
            //SubMenus=============================================================
            _passwordSetter = new PasswordSetter();
            // _passwordSetter must exist before this line, because its ToolbarSetPasswordButton is
            // placed into this collection and into the enable list below. The button belongs to
            // the PasswordSetter instance, not to this class.
            AdditionalToolbarDeviceItems = new ObservableCollection<MenuButtonViewModel>()
                                            { SyncTime, _passwordSetter.ToolbarSetPasswordButton };
            // The debug group holds only WatchWindowMenu. WatchWindowDevice is not added to any
            // collection here.
            DebugToolbarDeviceItems = new ObservableCollection<MenuButtonViewModel>() {WatchWindowMenu};
            // The services group keeps this order, with DeviceInfoButton last.
            ServicesDeviceItems = new ObservableCollection<MenuButtonViewModel>() { ArchiveButton, FirmwareUpdateButton, DeviceCommunicationButton, DeviceInfoButton };
            //=======================================================================

            #endregion
            //==============================================
            MainGroups = new ObservableCollection<PageGroupViewModel>
                          {
                              new PageGroupViewModel(ToolbarDeviceItems, string.Empty),
                              new PageGroupViewModel(ToolbarCommunicationItems, string.Empty),
                              new PageGroupViewModel(AdditionalToolbarDeviceItems, string.Empty),
                              new PageGroupViewModel(DebugToolbarDeviceItems, string.Empty),
                              new PageGroupViewModel(ServicesDeviceItems, string.Empty),
                          };


            // There is a single page titled with ProjectTxt, and every group lives on it.
            ToolBarMainPages = new ObservableCollection<FenleLix.ViewModels.RibbonViewModels.PageViewModel>
                              {
                                  new PageViewModel(MainGroups, MainResources.ProjectTxt)
                              };
            // There is one category with an empty title, which wraps the single main page.
            ToolBarPages = new ObservableCollection<CategoryViewModel>
                              {
                                  new CategoryViewModel(ToolBarMainPages, string.Empty),
                              };


            #endregion



            // These buttons get their IsEnabled toggled by the class's enable logic in addition to
            // their commands. ArchiveButton, DeviceCommunicationButton, DeviceInfoButton and
            // DuplicateValuesButton are not listed, so only their command predicates decide their
            // availability.
            _buttonsIsEnabledChangeable.AddRange(new[]
                                                     {
                                                         DeleteDevice,
                                                         WriteDeviceData,
                                                         ReadDeviceData,
                                                         SyncTime,
                                                         WriteDeviceData,
                                                         WatchWindowMenu,
                                                         FirmwareUpdateButton,
                                                         _passwordSetter.ToolbarSetPasswordButton
                                                     });
           //Для окна выбора устройства=====================================
            PopupOkCommand = new DelegateCommand(UnlockDevices);
            // Cancel closes the popup and drops the locked selection.
            PopupCancelCommand = new DelegateCommand(() =>
                                                         {
                                                             // The popup is closed before the locked selection is
                                                             // cleared.
                                                             IsPasswordPopupOpen = false;
                                                             // Dropping the locked selection means that reopening
                                                             // the popup does not carry over devices chosen for
                                                             // unlocking.
                                                             ClearLockedSelection();
                                                         });

            // After the password popup closes, the read, write and delete buttons are
            // recalculated, so states changed by unlocking show up.
            PopupClosedCommand = new DelegateCommand(() => { EnableOrDisableReadWriteDeleteButton(); });

            // OK runs the chosen resolution; Cancel only closes the popup.
            ConflictPopupOkCommand = new DelegateCommand(YesConflictResolv);
            // Named conflict-resolution methods are bound here rather than inline lambdas.
            ConflictPopupCancelCommand = new DelegateCommand(CancelConflictResolv);
            // When the conflict popup closes, button states are refreshed the same way as for the
            // password popup.
            ConflictPopupClosedCommand = new DelegateCommand(() => EnableOrDisableReadWriteDeleteButton());
            //===============================================================
            //Проверка выбора устройств в окне=========================
            Messenger.Default.Register<DeviceSelectionChangedMessage>(this, OnSelectionChanged);
            // Registration comes last, so every button and command above is already assigned when
            // a selection or click message reaches OnSelectionChanged or OnDeviceItemClick.
            Messenger.Default.Register<DeviceMouseClickMessage>(this, OnDeviceItemClick);
            //===============================================================
        }
    }
}
