/*
 * Lets the user pick one firmware from the content service's list. Both the list and the selection
 * live in the service, so this view model stores no state of its own.
 */
using System.Collections.ObjectModel;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareContentSelectionViewModel : BaseFirmwaveContentViewModel
    {
        private readonly IFirmwareContentUpdate _content;

        public ObservableCollection<IFirmwareContent> Firmwares => _content.Firmwares;
        public IFirmwareContent SelectedFirmware
        {
            get { return _content.SelectedFirmware; }
            set
            {
                _content.SelectedFirmware = value;
                // The property is not virtual, so the POCO proxy does not raise this notification;
                // it is raised here by hand.
                this.RaisePropertyChanged(vm => vm.SelectedFirmware);
            }
        }


        public FirmwareContentSelectionViewModel(IFirmwareContentUpdate content)
        {
            _content = content;
        }
    }
}
