/*
 * Error page offering retry and cancel; both commands come from the creator, and the constructor's
 * repeatCommand becomes RetryCommand.
 */
using System.Windows.Input;
using DevExpress.Mvvm.DataAnnotations;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    [POCOViewModel]
    public class FirmwareErrorViewModel
    {
        public ICommand RetryCommand { get; }

        public ICommand CancelCommand { get; }

        public FirmwareErrorViewModel(ICommand repeatCommand, ICommand cancelCommand)
        {
            RetryCommand = repeatCommand;
            CancelCommand = cancelCommand;
        }
    }
}
