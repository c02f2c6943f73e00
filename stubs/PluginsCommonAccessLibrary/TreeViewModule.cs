// Stand-in for the maker's tree-view plug-in: the module the program imports through MEF.
using System.ComponentModel.Composition;

namespace PluginsCommonAccessLibrary
{
    [Export(typeof(ITreeViewModule))]
    public class TreeViewModule : ITreeViewModule
    {
        public ITreeView CreateView()
        {
            return new TreeNodesView();
        }
    }
}
