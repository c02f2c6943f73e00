/*
 * An immutable IContextCommand for a tree context menu. It holds a title, tooltip, WPF command and
 * icon. All four are set once in the constructor and exposed through get-only properties.
 */
using PluginsCommonAccessLibrary;
using System.Windows.Input;
using System.Windows.Media;

namespace FenleLix.Classes
{
    public class TreeContextCommand : IContextCommand
    {
        public TreeContextCommand(string title, string tooltip, ICommand command, ImageSource icon)
        {
            Title = title;
            Tooltip = tooltip;
            Command = command;
            Icon = icon;
        }

        public string Title { get; }

        public string Tooltip { get; }

        public ICommand Command { get; }

        public ImageSource Icon { get; }
    }
}
