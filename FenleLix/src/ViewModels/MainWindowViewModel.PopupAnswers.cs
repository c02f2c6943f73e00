/*
 * Handles the main window's conflict popup answers and clearing of a selection that holds locked
 * devices, and defines the device row used to choose devices for replacement.
 * SelectableDeviceViewModel decides once, when it is built, whether a device can be picked, from
 * the device's statuses. Every accepted change to IsSelected is broadcast through the DevExpress
 * messenger as a DeviceReplacementSelectionMessage. The same statuses feed the row's tooltip and
 * its IDataErrorInfo error text.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.Messages;

namespace FenleLix.ViewModels
{
    public partial class MainWindowViewModel : ISupportServices
    {
        private void ClearLockedSelection()
        {
            // A null selection is left alone. If even one selected device is locked, the whole
            // selection is replaced with an empty collection, not only the locked entries, and the
            // change is announced so bound views refresh.
            if (SelectedDevices != null && SelectedDevices.Any(dev => dev.IsLocked))
            {
                SelectedDevices = new ObservableCollection<DeviceViewModel>();
                this.RaisePropertyChanged(vm => vm.SelectedDevices);
            }
        }

        private void YesConflictResolv()
        {
            // The popup flag is cleared before ConflictResolutionProcess runs. Only the Yes answer
            // starts resolution; No and Cancel just close the popup.
            IsConflictPopupOpen = false;
            ConflictResolutionProcess();
        }

        private void NoConflictResolv()
        {
            IsConflictPopupOpen = false;
        }

        private void CancelConflictResolv()
        {
            IsConflictPopupOpen = false;
        }
    }

    /// <summary>
    /// Row model for one device in the replacement list, with selection gated by the device's error
    /// statuses.
    /// </summary>
    public class SelectableDeviceViewModel : DeviceViewModel, IDataErrorInfo
    {
        private bool _isSelected;

        public SelectableDeviceViewModel(Device device)
            : base(device)
        {
            // A device with any status at Error or Critical level is not selectable. This is fixed
            // for the object's lifetime, because IsSelectable has no setter.
            IsSelectable = !device.Statuses.Any(status => status.ErrorLevel == ErrorLevel.Error
                                                          || status.ErrorLevel == ErrorLevel.Critical);

            // Selectable devices start selected and unselectable ones start unselected.
            _isSelected = IsSelectable;
        }

        public override string Name
        {
            // With no DeviceCommunication, string.Format renders the null as empty, so the name
            // keeps a trailing space after DeviceName.
            get { return string.Format("{0} {1}", Device.DeviceName, Device.DeviceCommunication?.AdditionalInfo); }
        }

        public bool IsSelectable { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Requests on unselectable rows, or requests that would not change the value, are
                // dropped silently, so no message is sent for them.
                if (!IsSelectable || value == _isSelected)
                    return;

                _isSelected = value;
                this.RaisePropertyChanged(vm => vm.IsSelected);

                // Sent only after the field and the PropertyChanged notification are updated, so
                // receivers read the new IsSelected from the message's row.
                Messenger.Default.Send(new DeviceReplacementSelectionMessage(this));
            }
        }

        public string Tooltip
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                foreach (AdditionalStatus status in Device.Statuses)
                {
                    sb.AppendLine(status.Message);
                }
                // Each status message gets its own line. TrimEnd strips every trailing
                // carriage-return and line-feed character, so messages "A" and "B" give "A" +
                // newline + "B" with no newline at the end.
                return sb.ToString().TrimEnd(Environment.NewLine.ToCharArray());
            }
        }

        public Visibility TooltipVisibility
        {
            get
            {
                // Collapsed only when the device has no statuses at all, whatever their level.
                return !Device.Statuses.Any() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public override string Address
        {
            get
            {
                return Device.DeviceCommunication == null ? string.Empty : Device.DeviceCommunication.Address;
            }
        }

        public string Version
        {
            get
            {
                return Device.DeviceCommunication == null ? string.Empty : Device.DeviceCommunication.Version;
            }
        }

        /// <summary>
        /// Always returns empty, so no single column is flagged. Row-level error text comes from
        /// Error.
        /// </summary>
        public string this[string columnName]
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Reuses the tooltip text, so any device with at least one status reports a non-empty row
        /// error.
        /// </summary>
        public string Error
        {
            get { return Tooltip; }
        }
    }
}
