// Stand-in for the maker's WPF framework: base of value converters usable directly as XAML markup extensions.
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Jalmenex.UI.Framework.Converters
{
    /// <summary>
    /// In XAML, {local:SomeConverter} gives one shared instance of the converter.
    /// </summary>
    public abstract class BaseMarkupCoverter<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        private static T _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new T());
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// One-way by default.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
