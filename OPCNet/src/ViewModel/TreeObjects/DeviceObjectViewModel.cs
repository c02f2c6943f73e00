/*
 * Exposes a device's enabled flag, status text and polling statistics for display. Each value is
 * read live from the wrapped DeviceObject.
 */
using System;
using OPCNet.Common.TypeData;
using OPCNet.Localization;
using OPCNet.Model.Runtime;
using OPCNet.UIService.Common;

namespace OPCNet.ViewModel.TreeObjects
{
    public class DeviceObjectViewModel : BaseObjectViewModel
    {
        private readonly DeviceObject _device;

        public bool Enabled
        {
            get { return _device.Enabled; }
            set
            {
                // Writes through to the model, then notifies. If the model also raises
                // PropertyChanged for Enabled, the base class forwards that as well, so bindings
                // can see two notifications.
                _device.Enabled = value;
                RaisePropertyChanged(()=>Enabled);
            } 
        }

        public string Status
        {
            get
            {
                // Only the Error state adds the device's state code to a localized format. Every
                // other state uses its display string.
                return _device.Status == TypeCommStateDevice.Error
                    ? String.Format(AppResources.OPCNet_UI_DeviceStatusError, (_device).StateCode)
                    : _device.Status.ToDisplayString();
            }
        }

        public int ErrorCounter { get { return _device.ErrorCounter; } }
        public String TimeLastPoll { get { return _device.TimeLastPoll.ToString(AppResources.OPCNet_UI_TimeFormat); } }
        /// <summary>
        /// The cast truncates to whole milliseconds; e.g. a 1.5-second cycle yields 1500.
        /// </summary>
        public int TimeCycle { get { return (int)_device.TimeCycle.TotalMilliseconds; } }

        public DeviceObjectViewModel(DeviceObject treeObject)
            : base(treeObject)
        {
            _device = treeObject;
        }
    }
}
