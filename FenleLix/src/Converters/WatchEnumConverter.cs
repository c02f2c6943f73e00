/*
 * Binds a WatchValueEnum to its selected enum entry. Convert exposes SelectedValue. ConvertBack
 * wraps the chosen entry in a new WatchValueEnum built from SourceValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using FenleLix.Classes;

namespace FenleLix.Converters
{
	public class WatchEnumConverter : DependencyObject, IValueConverter
	{
		public WatchValueEnum SourceValue
		{
			get { return (WatchValueEnum)GetValue(SourceValueProperty); }
			set { SetValue(SourceValueProperty, value); }
		}

		public static DependencyProperty SourceValueProperty = DependencyProperty.Register("SourceValue", typeof(WatchValueEnum), typeof(WatchEnumConverter));

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value as WatchValueEnum)?.SelectedValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// With no selection, SourceValue itself is returned unchanged.
			if (value == null)
			{
				return SourceValue;
			}

			// A non-null value of any type other than the configuration Enum throws
			// InvalidCastException here.
			return new WatchValueEnum(SourceValue, (Configurer.CommonObjects.ValueTypes.Enum)value);
		}
	}
}
