// Stand-in for the DevExpress MVVM/XAML surface used by the parts: a tree list of rows, each shown by the cell template selector.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A tree of items: an item's children are its ChildNodesPath property; its row shows the template that
    /// CellTemplateSelector picks for an EditGridCellData of the item.
    /// </summary>
    public class TreeListControl : TreeView
    {
        public string ChildNodesPath { get; set; }

        public DataTemplateSelector CellTemplateSelector { get; set; }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var cell = new FrameworkElementFactory(typeof(ContentPresenter));
            cell.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new CellDataConverter() });
            cell.SetValue(ContentPresenter.ContentTemplateSelectorProperty, CellTemplateSelector);
            ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding(ChildNodesPath), VisualTree = cell };
        }

        private class CellDataConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return new EditGridCellData(value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
