// Stand-in for the maker's tree-view plug-in: the tree of nodes with their values and context menus.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PluginsCommonAccessLibrary.BaseValueTypes;

namespace PluginsCommonAccessLibrary
{
    /// <summary>
    /// A value is edited by putting a new ITypableValue into its node: text is parsed into a value of
    /// the shown one's type, a chosen title goes into a clone of the shown enumeration.
    /// </summary>
    public partial class TreeNodesView : UserControl, ITreeView
    {
        public TreeNodesView()
        {
            InitializeComponent();
            ViewModel = new TreeViewModel();
            DataContext = ViewModel;
        }

        public TreeViewModel ViewModel { get; }

        internal static ITypableValue ValueOf(ITreeNode node)
        {
            return (node as ITreeNodeParameter)?.Value ?? (node as ITreeNodeAttribute)?.Value;
        }

        private static void SetValue(ITreeNode node, ITypableValue value)
        {
            if (node is ITreeNodeParameter parameter)
            {
                parameter.Value = value;
            }
            else if (node is ITreeNodeAttribute attribute)
            {
                attribute.Value = value;
            }
        }

        private void OnTextValueKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitText((TextBox)sender);
            }
        }

        private void OnTextValueLostFocus(object sender, RoutedEventArgs e)
        {
            CommitText((TextBox)sender);
        }

        private static void CommitText(TextBox box)
        {
            var node = box.DataContext as ITreeNode;
            var value = ValueOf(node);
            if (value is ITextValue textValue && box.Text != value.ToString())
            {
                ITypableValue newValue = null;
                try
                {
                    newValue = textValue.FromText(box.Text);
                }
                catch (Exception)
                {
                    // Text that does not fit the type is dropped; the shown value comes back below.
                }
                if (newValue != null)
                {
                    SetValue(node, newValue);
                }
            }
            box.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }

        private void OnEnumerationSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = (ComboBox)sender;
            var node = box.DataContext as ITreeNode;
            if (!(ValueOf(node) is IEnumeration value) || !(box.SelectedValue is int key) || key == value.SelectedValue.Key)
            {
                return;
            }
            var newValue = (IEnumeration)value.Clone();
            newValue.SelectedValue = new KeyValuePair<int, string>(key, value.Enumerations[key]);
            SetValue(node, newValue);
        }
    }

    /// <summary>
    /// Picks the template named by the node's DataTemplate from the resources around the view (the
    /// application's); without one, a plain editor for the library's own value types.
    /// </summary>
    public class NodeValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var node = item as ITreeNode;
            var element = container as FrameworkElement;
            if (node == null || element == null)
            {
                return null;
            }
            if (node.DataTemplate != null && element.TryFindResource(node.DataTemplate) is DataTemplate named)
            {
                return named;
            }
            var value = TreeNodesView.ValueOf(node);
            var key = value is IEnumeration ? "TreeNodesView.EnumerationValue"
                      : value is ITextValue ? "TreeNodesView.TextValue"
                      : value != null ? "TreeNodesView.ReadOnlyValue"
                      : "TreeNodesView.NoValue";
            return element.TryFindResource(key) as DataTemplate;
        }
    }
}
