// Stand-in for the maker's plug-in library: what a tree view shows.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PluginsCommonAccessLibrary
{
    public class TreeViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<ITreeNode> RootNodes { get; private set; } = new ObservableCollection<ITreeNode>();

        /// <summary>
        /// Whether the nodes start expanded.
        /// </summary>
        public bool ExpandAll { get; private set; }

        /// <summary>
        /// Replaces the shown trees; each given node is shown as a root with its children below it.
        /// </summary>
        public void ShowRootTreeNodes(IEnumerable<ITreeNode> rootNodes, bool expandAll)
        {
            ExpandAll = expandAll;
            RootNodes = new ObservableCollection<ITreeNode>(rootNodes);
            OnPropertyChanged(nameof(ExpandAll));
            OnPropertyChanged(nameof(RootNodes));
        }

        /// <summary>
        /// Shows the given trees with their nodes expanded.
        /// </summary>
        public void ShowRootTreeNodes(IEnumerable<ITreeNode> rootNodes)
        {
            ShowRootTreeNodes(rootNodes, true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
