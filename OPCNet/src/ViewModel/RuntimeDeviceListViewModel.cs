/*
 * Presents every device of every node of the server core as a list of device view models, rebuilt
 * from the core on each read of Devices. The list owns the view models it creates, so each rebuild
 * and Dispose disposes the previous ones.
 */
using System;
using System.Linq;
using OPCNet.Core;
using OPCNet.ViewModel.TreeObjects;
using System.Collections.Generic;
using OPCNet.Model.Runtime;
using GalaSoft.MvvmLight;

namespace OPCNet.ViewModel
{
    public class RuntimeDeviceListViewModel : ViewModelBase, IDisposable
    {
        private readonly ServerCore _core;
        private ICollection<DeviceObjectViewModel> _devices;
        private DeviceObjectViewModel _selectedDevice;

        public ICollection<DeviceObjectViewModel> Devices
        {
            // Each read disposes the previous view models and builds new ones, so the result
            // reflects the server's current nodes; a list obtained earlier holds disposed items
            // afterwards.
            get
            {
                if (_devices != null)
                {
                    foreach (var d in _devices)
                    {
                        d.Dispose();
                    }
                    _devices = null;
                }
                _devices = new List<DeviceObjectViewModel>(GetAllDevices().Select(dev => new DeviceObjectViewModel(dev)));
                return _devices;
            }
        }

        public DeviceObjectViewModel SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                RaisePropertyChanged(() => SelectedDevice);
            }
        }

        public RuntimeDeviceListViewModel(ServerCore core)
        {
            if (core == null)
            {
                throw new ArgumentNullException("core");
            }
            _core = core;
        }

        private IEnumerable<DeviceObject> GetAllDevices()
        {
            var result = new List<DeviceObject>();
            // Devices keep node order, then device order within each node; a server with no nodes
            // gives an empty list.
            foreach (var nd in _core.Server.Nodes)
            {
                result.AddRange(nd.Devices);
            }
            return result;
        }

        public void Dispose()
        {
            if (_devices != null)
            {
                foreach (var d in _devices)
                {
                    d.Dispose();
                }
            }
        }
    }
}
