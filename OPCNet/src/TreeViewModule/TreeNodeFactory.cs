/*
 * Merges the parameter trees of several selected elements into one tree for a shared display.
 * CombineNodes walks the first element's tree and keeps only the nodes every element has. Matching
 * parameters are wrapped in one CombinedTreeNodeParameter that reads a common value and writes to
 * all of them, and matching catalogs become a CombinedTreeNodeCatalog over recursively merged
 * children. The wrappers subscribe to the element nodes' change events, so they must be disposed
 * when the display drops them, and disposing them releases only those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using PluginsCommonAccessLibrary.Enums;

namespace OPCNet.TreeViewModule
{
    public static class TreeNodeFactory
    {
        /// <summary>
        /// Дерево для показа параметров нескольких выбранных элементов: узлы, которые есть у каждого элемента
        /// (CompareType), объединены в один; значение объединённого параметра пишется во все элементы.
        /// Элемент без каталогов (null) - общих узлов нет. Показ освобождает (Dispose) эти узлы, не узлы элементов.
        /// </summary>
        public static IEnumerable<ITreeNode> Combine(IEnumerable<IEnumerable<ITreeNode>> treeNodes)
        {
            // Each element's nodes are materialized once so they can be searched repeatedly; a
            // null sequence stays null and marks an element without catalogs.
            var lists = treeNodes.Select(t => t?.ToList()).ToList();
            return lists.Count == 0 || lists.Contains(null) ? new List<ITreeNode>() : CombineNodes(lists);
        }

        private static List<ITreeNode> CombineNodes(List<List<ITreeNode>> lists)
        {
            var result = new List<ITreeNode>();
            // Output order and candidates come from the first list; that list is also searched
            // below, so each candidate is checked against every element, the first included.
            foreach (var node in lists[0])
            {
                // For each element, the first node of the same type is taken; e.g. with selections
                // {Name, Address} and {Name, Port}, Name is found in both, while Address gives
                // null for the second element.
                var matches = lists.Select(l => l.FirstOrDefault(n => n.CompareType(node))).ToList();
                if (matches.Contains(null))
                {
                    // A node missing from any element is dropped with its whole subtree, so in
                    // that example only Name is shown.
                    continue;
                }
                // Catalogs are merged one level down by recursion over the matches' children, with
                // a null Children counting as empty, so a catalog whose children share nothing
                // ends up with no children.
                result.Add(node is ITreeNodeParameter
                    ? new CombinedTreeNodeParameter(matches.Cast<ITreeNodeParameter>().ToList())
                    : (ITreeNode) new CombinedTreeNodeCatalog(node, CombineNodes(matches.Select(m => m.Children ?? new List<ITreeNode>()).ToList())));
            }
            return result;
        }

        private class CombinedTreeNodeCatalog : ITreeNodeCatalog, IDisposable
        {
            /// <summary>
            /// Node of the first element; it supplies the name, commands, template, enabled state
            /// and type comparison for the merged catalog.
            /// </summary>
            private readonly ITreeNode _node;

            public CombinedTreeNodeCatalog(ITreeNode node, List<ITreeNode> children)
            {
                _node = node;
                Children = children;
            }

            public string Name => _node.Name;

            public List<ITreeNode> Children { get; }

            public ObservableCollection<IContextCommand> ContextCommand => _node.ContextCommand;

            /// <summary>
            /// Hidden when no merged child is visible, which includes a catalog where no children
            /// were shared.
            /// </summary>
            public bool IsVisible => Children.Any(c => c.IsVisible);

            public bool IsEnabled => _node.IsEnabled;

            /// <summary>
            /// Max relies on worse statuses having larger values; with no visible children,
            /// DefaultIfEmpty gives Ok.
            /// </summary>
            public Statuses Status => Children.Where(c => c.IsVisible).Select(c => c.Status).DefaultIfEmpty(Statuses.Ok).Max();

            public string DataTemplate => _node.DataTemplate;

            public bool CompareType(ITreeNode node) => _node.CompareType(node);

            public void Dispose()
            {
                // Disposes only the merged children, which are wrappers built here; the elements'
                // own nodes stay alive.
                Children.ForEach(c => (c as IDisposable)?.Dispose());
            }
        }

        /// <summary>
        /// Общий параметр выбранных элементов: значение - общее, если у всех одно, иначе пустое значение.
        /// TextValue и SelectedKey - для шаблонов показа: текст и ключ перечня становятся новым значением.
        /// </summary>
        private class CombinedTreeNodeParameter : ITreeNodeParameter, INotifyPropertyChanged, IDisposable
        {
            private readonly List<ITreeNodeParameter> _nodes;

            public CombinedTreeNodeParameter(List<ITreeNodeParameter> nodes)
            {
                _nodes = nodes;
                // Every underlying node that raises change events is subscribed, so an edit made
                // through any one of them refreshes the merged view.
                _nodes.OfType<INotifyPropertyChanged>().ToList().ForEach(n => n.PropertyChanged += NodePropertyChanged);
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string Name => _nodes[0].Name;

            public List<ITreeNode> Children => null;

            public ObservableCollection<IContextCommand> ContextCommand => _nodes[0].ContextCommand;

            /// <summary>
            /// Shown only when it is visible in every element, and editable only when it is enabled
            /// in all of them.
            /// </summary>
            public bool IsVisible => _nodes.All(n => n.IsVisible);

            public bool IsEnabled => _nodes.All(n => n.IsEnabled);

            /// <summary>
            /// Worst status over all nodes, so one element in error marks the merged parameter as
            /// Error.
            /// </summary>
            public Statuses Status => _nodes.Max(n => n.Status);

            public string DataTemplate => _nodes[0].DataTemplate;

            public ITypableValue Value
            {
                get
                {
                    var value = _nodes[0].Value;
                    // Equality uses the values' Equals; e.g. intervals 5 s and 5 s give 5 s, while
                    // 5 s and 10 s give the null value, which for a time interval shows as 0.
                    return _nodes.All(n => Equals(n.Value, value)) ? value : value.NullValue;
                }
                // Each node gets its own clone, so no two elements share one value object that a
                // later change could alter through both.
                set { _nodes.ForEach(n => n.Value = (ITypableValue) value.Clone()); }
            }

            public string TextValue
            {
                get { return Value.ToString(); }
                set
                {
                    // Only text-editable values accept text, and unchanged text is ignored, so
                    // redisplaying the same text does not write to every element.
                    if (Value is ITextValue textValue && value != TextValue)
                    {
                        // FromText builds a fresh value from the text, and the Value setter then
                        // clones it into all elements.
                        Value = textValue.FromText(value);
                    }
                }
            }

            public int SelectedKey
            {
                // Values that are not enumerations report key 0; differing enumerations report the
                // null value's key.
                get { return (Value as IEnumeration)?.SelectedValue.Key ?? 0; }
                set
                {
                    // The change is made on a clone, so the current value is not altered before
                    // all elements are written.
                    if (Value is IEnumeration enumeration && value != SelectedKey)
                    {
                        var newValue = (IEnumeration) enumeration.Clone();
                        // The title is looked up in the enumeration's own table, so the key must
                        // be one of its entries, or the indexer throws KeyNotFoundException.
                        newValue.SelectedValue = new KeyValuePair<int, string>(value, enumeration.Enumerations[value]);
                        Value = newValue;
                    }
                }
            }

            public bool CompareType(ITreeNode node) => _nodes[0].CompareType(node);

            private void NodePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Events from any element node are raised again with the merged node as sender.
                PropertyChanged?.Invoke(this, e);
                // TextValue and SelectedKey are derived from Value, so bindings to them are
                // notified as well.
                if (e.PropertyName == nameof(Value))
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TextValue)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedKey)));
                }
            }

            public void Dispose()
            {
                // Only detaches the handlers; the element nodes are owned elsewhere and are not
                // disposed.
                _nodes.OfType<INotifyPropertyChanged>().ToList().ForEach(n => n.PropertyChanged -= NodePropertyChanged);
            }
        }
    }
}
