/*
 * Catalog node of the parameter tree: a keyed group of child nodes whose visibility and status
 * come from the children. Catalogs are matched across elements by key and are disposed together
 * with their children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.Enums;

namespace OPCNet.TreeViewModule.ViewModel
{
    /// <summary>
    /// Каталог параметров; его статус - худший статус видимых дочерних узлов.
    /// </summary>
    public class TreeNodeCatalogViewModel : ITreeNodeCatalog, IDisposable
    {
        public TreeNodeCatalogViewModel(string key, string name, ITreeNode[] children, IEnumerable<IContextCommand> contextCommands)
        {
            Key = key;
            Name = name;
            // Children are copied into a list, so later changes to the passed array are not seen.
            Children = children.ToList();
            ContextCommand = new ObservableCollection<IContextCommand>(contextCommands ?? new IContextCommand[0]);
        }

        /// <summary>
        /// Ключ каталога: каталоги разных элементов с одним ключом объединяются при общем выборе.
        /// </summary>
        public string Key { get; }

        public string Name { get; }

        public List<ITreeNode> Children { get; }

        public ObservableCollection<IContextCommand> ContextCommand { get; }

        /// <summary>
        /// A catalog with no visible children hides itself.
        /// </summary>
        public bool IsVisible => Children.Any(c => c.IsVisible);

        public bool IsEnabled => true;

        /// <summary>
        /// Max relies on worse statuses having larger values; with no visible children,
        /// DefaultIfEmpty gives Ok.
        /// </summary>
        public Statuses Status => Children.Where(c => c.IsVisible).Select(c => c.Status).DefaultIfEmpty(Statuses.Ok).Max();

        public string DataTemplate => null;

        public bool CompareType(ITreeNode node)
        {
            // Only the key matters, so catalogs of different elements with one key merge even when
            // their names differ.
            return node is TreeNodeCatalogViewModel other && other.Key == Key;
        }

        public void Dispose()
        {
            // Disposes the disposable children, which detaches parameter nodes from their sources.
            Children.ForEach(c => (c as IDisposable)?.Dispose());
        }
    }
}
