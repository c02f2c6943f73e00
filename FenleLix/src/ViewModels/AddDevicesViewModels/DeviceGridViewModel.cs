/*
 * Keeps the list of devices found by a search and lets the user enter a password for a device
 * whose read reported a warning or critical status. AddDevice either appends a device or replaces
 * the entry that has the same communication, while AddDevices appends with no such check.
 * Selecting a row with such a status opens the password popup. Its OK command rereads the selected
 * device with DevicePassword and passes the result to the parent view model, whose progress flag
 * keeps rereads from overlapping. Cancel closes the popup and clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Xpf.CodeView;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    [POCOViewModel()]
    public class DeviceGridViewModel
    {
        /// <summary>
        /// Supplies the project, the progress ring flag, the error text and the AddDevice(Device)
        /// entry point that rereads report back to.
        /// </summary>
        private readonly AddDeviceMainViewModel _parentVm;

        public ObservableCollection<SelectableDeviceViewModel> FoundedDevices { get; set; }

        public virtual SelectableDeviceViewModel SelectedDevice { get; set; }

        public ICommand DataGridSelectionChangedCommand { get; }

        public void AddDevice(SelectableDeviceViewModel device)
        {
            // The device is merged when the grid already holds an entry with an equal
            // communication, or when the project has an equal device marked online. In the online
            // case with no matching grid entry, MergeDevices removes nothing and simply appends.
            bool deviceIsOnline = _parentVm.Project.Devices.Any(prjDevice => prjDevice.Equals(device.Device) && prjDevice.IsDeviceOnline);
            if (FoundedDevices.Any(deviceVm => deviceVm.Device.DeviceCommunication.Equals(device.Device.DeviceCommunication)) || deviceIsOnline)
            {
                MergeDevices(device);
                return;
            }

            FoundedDevices.Add(device);
        }

        public void AddDevices(IEnumerable<SelectableDeviceViewModel> devices)
        {
            // Appends every device as given, skipping the communication match and online check
            // that AddDevice makes.
            FoundedDevices.AddRange(devices);
        }

        public DeviceGridViewModel(AddDeviceMainViewModel parentVm)
        {
            _parentVm = parentVm;
            FoundedDevices = new ObservableCollection<SelectableDeviceViewModel>();
            DataGridSelectionChangedCommand = new DelegateCommand(DataGridSelectionChanged);
            // The OK command only rereads; closing the popup and clearing the selection happen
            // inside ReloadCryptedDevices, once the device to reread has been captured.
            PopupOkCommand = new AsyncCommand(async () => await ReloadCryptedDevices());
            PopupCancelCommand = new DelegateCommand(() =>
            {
                IsPasswordPopupOpen = false;
                SelectedDevice = null;
            });
        }

        /// <summary>
        /// Runs when the grid selection changes. A null selection, such as the one set after the
        /// popup closes, does nothing.
        /// </summary>
        private void DataGridSelectionChanged()
        {
            if (SelectedDevice != null)
            {
                // A warning or critical status (an MX device reports "password required" as
                // critical) marks a device that may need a password to be read. Selecting it opens
                // the password popup.
                if (SelectedDevice.Device.Statuses.Any(st => st.ErrorLevel == ErrorLevel.Warning || st.ErrorLevel == ErrorLevel.Critical))
                {
                    IsPasswordPopupOpen = true;
                    return;
                }
            }
        }

        private void MergeDevices(SelectableDeviceViewModel device)
        {
            // Removes the first entry whose communication equals the new one, then appends the new
            // device, so the replacement moves to the end of the grid. When nothing matches,
            // Remove gets null and removes nothing.
            FoundedDevices.Remove(FoundedDevices.FirstOrDefault(dev => dev.Device.DeviceCommunication.Equals(device.Device.DeviceCommunication)));
            FoundedDevices.Add(device);
        }

        private SelectableDeviceViewModel CreateDeviceVm(Device device)
        {
            // ViewModelSource.Create builds the POCO proxy, so the virtual properties of the new
            // row raise change notifications.
            return ViewModelSource.Create(() => new SelectableDeviceViewModel(device));
        }

        public virtual bool IsPasswordPopupOpen { get; set; }

        public bool IsReloadAllCryptedDevices { get; set; }

        private async Task ReloadCryptedDevices()
        {
            // A second OK while a reread or search is running returns here, and the popup stays
            // open.
            if (_parentVm.IsProgressRingActive)
            {
                return;
            }

            _parentVm.IsProgressRingActive = true;

            try
            {
                // The device is captured before SelectedDevice is cleared on the next lines. If
                // nothing is selected, the exception that results is logged by the outer catch.
                Device deviceToReload = SelectedDevice.Device;

                IsPasswordPopupOpen = false;
                SelectedDevice = null;
                try
                {
                    // CancellationToken.None means this reread can't be cancelled once it starts.
                    Device newDevice = await deviceToReload.DeviceCommunication.RereadDevice(DevicePassword, CancellationToken.None);

                    _parentVm.AddDevice(newDevice);
                }
                catch (Configurer.CommonObjects.Exceptions.DeviceOfflineException)
                {
                    // Builds a device with the same communication and name, no other data and a
                    // single Error status naming the device, and passes it to the parent in place
                    // of the reread result.
                    Device offlineDevice = new Device(null, deviceToReload.DeviceCommunication, deviceToReload.DeviceName, new List<AdditionalStatus>()
                        {
                            new AdditionalStatus(ErrorLevel.Error, string.Format(Properties.MainResources.ScanReloadDeviceWithPasswordErrorTxt, deviceToReload.DeviceName))
                        }, null);
                    _parentVm.AddDevice(offlineDevice);
                    _parentVm.ErrorText = Properties.MainResources.PasswordErrorTxt;
                }
            }
            catch (Exception e)
            {
                // Any other failure is only logged, together with the concatenated addresses of
                // all grid entries. No error text is shown.
                Jalmenex.Common.Tools.Logging.JalmenexLogging.LogErrorException(typeof(DevicesSelectionViewModel),
                                                                        nameof(ReloadCryptedDevices),
                                                                        string.Concat(FoundedDevices.Select(dev => dev.Address)),
                                                                        e,
                                                                        "");
            }
            finally
            {
                // Clears the progress flag on every outcome, so the guard above does not block the
                // next reread.
                _parentVm.IsProgressRingActive = false;
            }
        }

        public virtual bool IsLastPasswordIncorrect { get; set; }

        public string DevicePassword { get; set; }


        public ICommand PopupOkCommand { get; set; }

        public ICommand PopupCancelCommand { get; set; }
    }
}
