/*
 * A two-way converter between a FixpointViewModel and the text of its raw integer count.
 * SourceValue supplies the point position, and it is also the fallback when the typed text is not
 * a long.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Configurer.CommonObjects.ValueTypes;
using FenleLix.ViewModels;
using Jalmenex.UI.Framework.Converters;
using FenleLix.Classes;
using FenleLix.ViewModels.TreeViewModelDataTypes;

namespace FenleLix.Converters
{
	public class FixPointConverter : DependencyObject, IValueConverter
	{
		public FixPoint SourceValue
		{
			get { return (FixPoint)GetValue(SourceValueProperty); }
			set { SetValue(SourceValueProperty, value); }
		}

		public static DependencyProperty SourceValueProperty = DependencyProperty.Register("SourceValue", typeof(FixPoint), typeof(FixPointConverter));

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null or any other type shows as empty text.
			if (!(value is FixpointViewModel))
			{
				return string.Empty;
			}

			return ((FixpointViewModel)value).ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var newValue = value as string;
			// Non-text input and unparsable text both give a new view model over the unchanged
			// SourceValue.
			if (newValue == null)
			{
				return new FixpointViewModel(SourceValue);
			}

			long result;
			if (!long.TryParse(newValue, out result))
			{
				return new FixpointViewModel(SourceValue);
			}
			// The text is taken as the raw count, with no scaling. For example, "1500" at position
			// -2 stays count 1500 at position -2.
			return new FixpointViewModel(new FixPoint(result, SourceValue.PointPosition));
		}
	}
}
