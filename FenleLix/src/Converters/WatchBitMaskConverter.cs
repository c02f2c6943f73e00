/*
 * Shows a watch value's raw ModelValue. An edited number is turned back into a new
 * WatchValueBitMask that keeps SourceValue's bit length.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using FenleLix.Classes;
using WatchCommonAccessLibrary;

namespace FenleLix.Converters
{
	public class WatchBitMaskConverter : DependencyObject, IValueConverter
	{
		public WatchValueBitMask SourceValue
		{
			get { return (WatchValueBitMask)GetValue(SourceValueProperty); }
			set { SetValue(SourceValueProperty, value); }
		}

		public static DependencyProperty SourceValueProperty = DependencyProperty.Register("SourceValue", typeof(WatchValueBitMask), typeof(WatchBitMaskConverter));

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ((IValue)value).ModelValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Convert.ToInt32 throws on text that is no number or lies outside the int range.
			return new WatchValueBitMask(System.Convert.ToInt32(value), SourceValue.MaxLength);
		}
	}
}
