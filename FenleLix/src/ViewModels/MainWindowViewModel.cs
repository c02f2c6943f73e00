/*
 * Keeps the project's ungrouped devices and the current device selection, and changes the main
 * region's content whenever the selection changes. Assigning Model through the MEF import does the
 * wiring. It subscribes to model and project events, creates the watch view model and the tree
 * factory, refreshes device plugins and starts the online status check in the background. Each
 * real selection change is broadcast through the default messenger. Locked or conflicted devices
 * leave the main region empty. IsChanged compares a stored project timestamp with the project's
 * current one.
 */
namespace FenleLix.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using AdditionalControls.PasswordSetter;
    using Configurer.CommonObjects.ProjectClasses;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.POCO;
    using Factories;
    using Messages;
    using Models;
    using Jalmenex.UI.Framework.AttachedProperties.EventsAttached;
    using FenleLix.Views;
    using PluginsCommonAccessLibrary;
    using WatchCommonAccessLibrary;

    [Export(typeof(MainWindowViewModel))]
    [POCOViewModel(ImplementINotifyPropertyChanging = true)]
    public partial class MainWindowViewModel : ISupportServices
    {
        private Window _watch;
        private readonly List<MenuButtonViewModel> _buttonsIsEnabledChangeable = new List<MenuButtonViewModel>();
        private IServiceContainer _serviceContainer;
        private ObservableCollection<DeviceViewModel> _devicesWithoutGroup;
        private const string HelpFileName = "FenleLix.chm";
        /// <summary>
        /// Project change time recorded when the model was last assigned; IsChanged reads true once
        /// the project reports a later time.
        /// </summary>
        private DateTime _lastProjectChangesTime;        
        /// <summary>
        /// Tracks whether OnWindowClosing is currently attached to ApplicationClosing, so the
        /// setter can add or remove it exactly once.
        /// </summary>
        private bool _windowClosingHandle;
        private bool _isPasswordPopupOpen;
        private string _devicePassword;
        private bool _isLastPasswordIncorrect;
        private PasswordSetter _passwordSetter;
        private UpdaterViewModel _updaterVm;
        private bool _isConflictPopupOpen;
        private ITreeViewModule _treeViewModule;
        private TreeViewModelsFactory _treeFactory;
        private MainApplicationModel _model;
        private Project _project;
        private WatchViewModel _watchViewModel;

        public virtual ObservableCollection<DeviceViewModel> SelectedDevices { get; set; } = new ObservableCollection<DeviceViewModel>();

        /// <summary>
        /// DevExpress POCO calls this after SelectedDevices is assigned a new collection, passing
        /// the previous one; changes made inside the existing collection do not call it.
        /// </summary>
        protected void OnSelectedDevicesChanged(ObservableCollection<DeviceViewModel> oldValue)
        {            
                // Compares contents in order, so a new collection holding the same devices causes
                // no message and no view rebuild; old {A} and new {A} returns here.
                if (oldValue.SequenceEqual(SelectedDevices))
                {
                    return;
                }

                Messenger.Default.Send(new DeviceSelectionChangedMessage(SelectedDevices));

                // More than one selected device gets the multi-device view; one or none gets the
                // single-device view.
                MainRegionContentControl = SelectedDevices.Count > 1 ? SetViewForMultipleDevices() : SetViewForSingleDevice();                

                // Depends on whether the project has any ungrouped devices, not on the selection;
                // the empty-project tooltip is always its opposite.
                DeviceSelectionVisibility = DevicesWithoutGroup.Count != 0;
                EmptyProjectTooltipVisibility = !DeviceSelectionVisibility;

                // Runs after the view is chosen so a locked device overrides it: content is
                // cleared and the password popup opens, and any other selection closes the popup.
                if (SelectedDevices.Any(dev => dev.IsLocked))
                {
                    MainRegionContentControl = null;
                    IsPasswordPopupOpen = true;
                }
                else
                {
                    IsPasswordPopupOpen = false;
                }

                // Checked last, so a conflicted device empties the region even when no device is
                // locked, without opening the password popup.
                if (SelectedDevices.Any(dev => dev.IsConflicted))
                {
                    MainRegionContentControl = null;
                }
        }

        public virtual ContentControl MainRegionContentControl { get; set; }
        
        public virtual ObservableCollection<DeviceViewModel> DevicesWithoutGroup
        {
            private set
            {
                _devicesWithoutGroup = value;
                // Replacing the device list resets the selection to its first device, or to an
                // empty collection.
                SelectedDevices = _devicesWithoutGroup.Any()
                    ? new ObservableCollection<DeviceViewModel> {_devicesWithoutGroup.First()} 
                    : new ObservableCollection<DeviceViewModel>();
                this.RaisePropertyChanged(vm => vm.SelectedDevices);
                this.RaisePropertyChanged(vm => vm.DevicesWithoutGroup);
            }
            get
            {
                return _devicesWithoutGroup;
            }
        }

        /// <summary>
        /// With the stamp at 10:00 and the project's last change at 10:05, this reads true.
        /// </summary>
        public virtual bool IsChanged => _lastProjectChangesTime < _project.LastChagnesTime;

        public virtual bool WindowClosingHandle
        {
            get
            {
                return _windowClosingHandle;
            }
            set
            {
                if (_windowClosingHandle == value)
                {
                    return;
                }

                if (value)
                {
                    EventsAttached.ApplicationClosing += OnWindowClosing;
                }
                else
                {
                    EventsAttached.ApplicationClosing -= OnWindowClosing;
                }

                _windowClosingHandle = value;
            }
        }

        public virtual bool DeviceSelectionVisibility { get; set; }

        public virtual bool EmptyProjectTooltipVisibility { get; set; } = true;

        public INotificationService NotificationService => ServiceContainer.GetService<INotificationService>();
        public IMessageBoxService MessageBoxService => ServiceContainer.GetService<IMessageBoxService>();
        public IOpenFileDialogService OpenFileDialogService => ServiceContainer.GetService<IOpenFileDialogService>();
        public ISaveFileDialogService SaveFileDialogService => ServiceContainer.GetService<ISaveFileDialogService>();
        /// <summary>
        /// Services are looked up on each access; the string keys choose among several
        /// IDialogService registrations.
        /// </summary>
        public IDialogService DialogService => ServiceContainer.GetService<IDialogService>("AutoSizeDialogService");
        public IDialogService AddDevicesDialogService => ServiceContainer.GetService<IDialogService>("AddDevicesDialogService");
        public IDialogService ReplaceComDialogService => ServiceContainer.GetService<IDialogService>("ReplaceComDialogService");        
        
        [Import]
        public MainApplicationModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                _model.PropertyChanged += ModelOnPropertyChanged;
                _model.ProjectChanged += OnModelProjectChanged;

                _project = _model.Project;
                _project.DevicesChanged += OnProjectDevicesChanged;

                // First throws InvalidOperationException when PluginsFactories is empty.
                _treeViewModule = _model.PluginsFactories.First();
                _watchViewModel = ViewModelSource.Create(() => new WatchViewModel(_model.Watch,ShowWatchWindow));
                ((ISupportParentViewModel)_watchViewModel).ParentViewModel = this;
                // Needs the watch view model from the line above, because its AddParameterAction
                // is handed to the tree factory.
                _treeFactory = new TreeViewModelsFactory(new TypableValueFactory(), _watchViewModel.AddParameterAction, null);


                UpdateDevicesPlugins();
                // Runs on the thread pool without being awaited, so the setter returns before the
                // status check finishes.
                Task.Run(CheckOnlineStatusDispatcher);
                // Taken last so IsChanged starts out false after the wiring above.
                _lastProjectChangesTime = _project.LastChagnesTime;
            }
        }
    }
}
