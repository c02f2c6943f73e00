/*
 * Confirmation page that shows the update service's info message and exposes upload and cancel
 * commands supplied by its creator; it runs no logic of its own.
 */
using System.Windows.Input;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm.DataAnnotations;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareConfirmationViewModel: BaseFirmwaveContentViewModel
    {
        private readonly IFirmwareUpdateService _service;

        public ICommand UploadFirmware { get; }

        /// <summary>
        /// Read from the service on every access, so it shows the message the service holds at that
        /// moment.
        /// </summary>
        public string ConfirmationText => _service.UpdateInfoMessage;

        public ICommand CancelUpdate { get; }

        public FirmwareConfirmationViewModel(IFirmwareUpdateService service, ICommand uploadFirmware, ICommand cancelUpdate)
        {
            UploadFirmware = uploadFirmware;
            CancelUpdate = cancelUpdate;
            _service = service;
        }
    }
}
