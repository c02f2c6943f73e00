// Stand-in for the maker's plug-in library: an entry of a tree node's context menu.
using System.Windows.Input;
using System.Windows.Media;

namespace PluginsCommonAccessLibrary
{
    public interface IContextCommand
    {
        string Title { get; }

        string Tooltip { get; }

        ICommand Command { get; }

        ImageSource Icon { get; }
    }
}
