/*
 * Dialog view model that copies parameter values from one device onto the devices the user
 * selects. A select-all flag and the per-device selection are kept in step in both directions.
 * Individual changes arrive as DeviceReplacementSelectionMessage through the default Messenger.
 * Copying skips tuning-access parameters and, unless requested, communication-configuration
 * parameters, and then closes the window.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Messages;
using FenleLix.Properties;

namespace FenleLix.ViewModels
{
    [POCOViewModel]
    public class CopyValuesViewModel : ISupportParentViewModel
    {
        private readonly Device _selectedDevice;
        private bool _isSelectAllDevices;

        public object ParentViewModel { get; set; }
        public ObservableCollection<SelectableDeviceViewModel> DuplicatableDevices { get; }

        public virtual bool IsSelectAllDevices
        {
            get { return _isSelectAllDevices; }
            set
            {
                _isSelectAllDevices = value;
                // Setting the flag pushes the value to every device entry.
                foreach (var dev in DuplicatableDevices)
                {
                    dev.IsSelected = value;
                }
                this.RaisePropertyChanged(vm => vm.IsSelectAllDevices);
            }
        }
        public virtual bool IsDuplicateNetworkSettings { get; set; }

        public ICommand DuplicateCommand { get; }

        /// <summary>
        /// This constructor leaves DuplicateCommand and the source device null, so running the copy
        /// requires the other constructor.
        /// </summary>
        public CopyValuesViewModel()
        {
            DuplicatableDevices = new ObservableCollection<SelectableDeviceViewModel>();
        }

        public CopyValuesViewModel(object mainWindowViewModel, Device selectedDevice, System.Collections.Generic.IEnumerable<Device> duplicatableDevices)
        {
            ParentViewModel = mainWindowViewModel;
            _selectedDevice = selectedDevice;
            // Every device starts unselected, so the command starts disabled.
            DuplicatableDevices = new ObservableCollection<SelectableDeviceViewModel>(duplicatableDevices.Select(dev => ViewModelSource.Create(() => new SelectableDeviceViewModel(dev) { IsSelected = false })));
            DuplicateCommand = new DelegateCommand(DuplicateValues, () => DuplicatableDevices.Any(dev => dev.IsSelected), true);
            Messenger.Default.Register<DeviceReplacementSelectionMessage>(this, SelectionChanged);
        }

        private void SelectionChanged(DeviceReplacementSelectionMessage message)
        {
            // Writes the field directly instead of the property, so recomputing the flag does not
            // push it back onto every device. With an empty list, All returns true.
            _isSelectAllDevices = DuplicatableDevices.All(dev => dev.IsSelected);
            this.RaisePropertyChanged(vm => vm.IsSelectAllDevices);
        }

        private void DuplicateValues()
        {
            foreach (var dev in DuplicatableDevices.Where(dev => dev.IsSelected))
            {
                // Parameters are paired by index, so each target's AllDeviceParameters must line
                // up with the source device's list and be no longer than it.
                for (int i = 0; i < dev.Device.AllDeviceParameters.Count; i++)
                {
                    // Parameters with either tuning access right are never copied.
                    if (dev.Device.AllDeviceParameters[i].AccessRights == AccessRights.TuningReadTuningWrite
                        || dev.Device.AllDeviceParameters[i].AccessRights == AccessRights.TuningRead)
                    { continue; }
                    // A parameter counts as a network setting if it has any
                    // CommunicationConfigurationOption. Such parameters are copied only when
                    // IsDuplicateNetworkSettings is set.
                    if (!IsDuplicateNetworkSettings && dev.Device.AllDeviceParameters[i].Options.OfType<CommunicationConfigurationOption>().Any())
                    {
                        continue;
                    }

                    dev.Device.AllDeviceParameters[i].Value = _selectedDevice.AllDeviceParameters[i].Value;
                }
            }
            // Closes the window after all selected devices are updated. It needs an
            // ICurrentWindowService to be available.
            this.GetService<ICurrentWindowService>().Close();
        }
    }
}
