// Stand-in for the maker's plug-in library: a module that makes tree views.
namespace PluginsCommonAccessLibrary
{
    public interface ITreeViewModule
    {
        /// <summary>
        /// A new, empty view (a WPF ContentControl); call on the UI thread.
        /// </summary>
        ITreeView CreateView();
    }

    public interface ITreeView
    {
        TreeViewModel ViewModel { get; }
    }
}
