/*
 * Declares one parameterless method that cancels a search.
 */
namespace FenleLix.ViewModels.AddDevicesViewModels
{
    public interface ICancellableSearch
    {
        void CancelSearch();
    }
}
