/*
 * Shows an error text in the add-devices flow, and its CancelSearch does nothing.
 */
using Jalmenex.UI.Framework.ViewModels;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
  public class ErrorViewModel : ViewModelBase, ICancellableSearch
	{
    public ErrorViewModel(string errorText)
    {
      ErrorText = errorText;
    }

    public string ErrorText { get; private set; }

    public void CancelSearch()
    {
    }
  }
}
