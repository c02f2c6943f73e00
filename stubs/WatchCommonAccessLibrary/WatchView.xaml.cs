// Stand-in for the maker's watch library: the list of watched items (source, name, value, error).
using System.Windows;
using System.Windows.Controls;

namespace WatchCommonAccessLibrary
{
    public partial class WatchView : UserControl
    {
        public WatchView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Shows a value with the template named by the item's DataTemplate, found in the resources
    /// around the view (the application's); without one, as plain text.
    /// </summary>
    public class WatchValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            var key = (item as IWatchable)?.DataTemplate;
            if (element == null)
            {
                return null;
            }
            return (key != null ? element.TryFindResource(key) as DataTemplate : null)
                   ?? element.TryFindResource("WatchView.TextValue") as DataTemplate;
        }
    }
}
