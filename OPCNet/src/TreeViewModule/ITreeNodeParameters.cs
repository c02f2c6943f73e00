using System.Collections.Generic;
using PluginsCommonAccessLibrary;

namespace OPCNet.TreeViewModule
{
    /// <summary>
    /// Элемент, параметры которого показываются деревом каталогов.
    /// </summary>
    public interface ITreeNodeParameters
    {
        IEnumerable<ITreeNode> TreeNodeCatalogs { get; }
    }
}
