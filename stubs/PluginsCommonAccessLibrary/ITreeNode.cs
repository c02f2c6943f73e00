// Stand-in for the maker's plug-in library: the nodes of a parameter tree.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PluginsCommonAccessLibrary.Enums;

namespace PluginsCommonAccessLibrary
{
    public interface ITreeNode
    {
        string Name { get; }

        List<ITreeNode> Children { get; }

        ObservableCollection<IContextCommand> ContextCommand { get; }

        bool IsVisible { get; }

        bool IsEnabled { get; }

        Statuses Status { get; }

        /// <summary>
        /// Resource key of the data template that shows the node's value.
        /// </summary>
        string DataTemplate { get; }

        bool CompareType(ITreeNode node);
    }

    public interface ITreeNodeCatalog : ITreeNode
    {
    }

    public interface ITreeNodeParameter : ITreeNode
    {
        ITypableValue Value { get; set; }
    }

    public interface ITreeNodeAttribute : ITreeNode
    {
        ITypableValue Value { get; set; }
    }
}
