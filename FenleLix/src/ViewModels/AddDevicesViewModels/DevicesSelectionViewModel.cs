/*
 * Wraps each incoming Device in a selectable view model and passes it to a shared grid, whose
 * FoundedDevices list drives three commands. Select and deselect change the IsSelected flags on
 * those items. Add takes the selected devices, clears their statuses, marks any the project
 * already holds as online, appends only the new ones to the parent's project and closes the
 * window. The command predicates read FoundedDevices each time they are evaluated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
  [POCOViewModel]
  public class DevicesSelectionViewModel : ISupportParentViewModel, ICanAddDevices
  {
    private readonly AddDeviceMainViewModel _parentVm;

    public object ParentViewModel { get; set; }

    public DeviceGridViewModel GridViewModel { get; }
		
    public ICommand SelectAllDevicesCommand { get; }
    public ICommand DeselectAllDevicesCommand { get; }
    public ICommand AddDevicesCommand { get; }

    public void AddDevice(Device device)
    {
      GridViewModel.AddDevice(CreateDeviceVm(device));
    }

    public void AddDevices(IEnumerable<Device> devices)
    {
      GridViewModel.AddDevices(devices.Select(CreateDeviceVm));
    }
    
		public DevicesSelectionViewModel(AddDeviceMainViewModel parentVm)
		{
			_parentVm = parentVm;
      ParentViewModel = parentVm;
			GridViewModel = ViewModelSource.Create(() => new DeviceGridViewModel(parentVm));

			// Select-all is enabled only while some selectable device is still unselected;
			// deselect-all and add need at least one selected device.
			SelectAllDevicesCommand = new DelegateCommand(SelectAllDevices, () => GridViewModel.FoundedDevices.Any(dev => !dev.IsSelected && dev.IsSelectable));
			DeselectAllDevicesCommand = new DelegateCommand(DeselectAllDevices, () => GridViewModel.FoundedDevices.Any(dev => dev.IsSelected));
	    AddDevicesCommand = new DelegateCommand(AddDevicesToProject, () => GridViewModel.FoundedDevices.Any(dev => dev.IsSelected));
    }

    private SelectableDeviceViewModel CreateDeviceVm(Device device)
    {
      return ViewModelSource.Create(() => new SelectableDeviceViewModel(device));
    }

		private void DeselectAllDevices()
    {
			foreach(var device in GridViewModel.FoundedDevices)
      {
        device.IsSelected = false;
      }
    }

    private void SelectAllDevices()
    {
      // Non-selectable devices are skipped, so select-all leaves them unselected.
      foreach (var device in GridViewModel.FoundedDevices.Where(d => d.IsSelectable))
      {
        device.IsSelected = true;
      }
    }

    private void AddDevicesToProject()
    {
      try
      {
        Mouse.SetCursor(Cursors.Wait);
		    // ToList takes one snapshot of the selection, so the Intersect and Except below both
		    // work on the same set.
		    var devices = GridViewModel.FoundedDevices.Where(deviceViewModel => deviceViewModel.IsSelected).Select(deviceViewModel => deviceViewModel.Device).ToList();
        foreach (var device in devices)
        {
          device.Statuses.Clear();
        }

        // Intersect yields the project's own instances, matched by Device equality. For example,
        // if A and B are selected and the project already holds A, the project's A is marked
        // online and only B is added.
        foreach (var device in _parentVm.Project.Devices.Intersect(devices))
        {
          device.IsDeviceOnline = true;
        }

        _parentVm.Project.AddDevices(devices.Except(_parentVm.Project.Devices).ToList());

		    ParentViewModel.GetService<ICurrentWindowService>().Close();
      }
      finally
      {
        // Runs even when adding or closing throws, so the wait cursor is always reset.
        Mouse.SetCursor(Cursors.Arrow);
      }
    }
  }
}
