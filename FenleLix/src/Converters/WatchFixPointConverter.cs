/*
 * Edits a fixed-point watch value as the text of its raw count. Convert uses the value's own
 * ToString. ConvertBack parses a long and pairs it with SourceValue's point position.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Classes;

namespace FenleLix.Converters
{
	public class WatchFixPointConverter : DependencyObject, IValueConverter
	{
		public FixPoint SourceValue
		{
			get { return (FixPoint)GetValue(SourceValueProperty); }
			set { SetValue(SourceValueProperty, value); }
		}

		public static DependencyProperty SourceValueProperty = DependencyProperty.Register("SourceValue", typeof(FixPoint), typeof(WatchFixPointConverter));

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// A null value throws here; the exception is logged and the result is empty text.
				return value.ToString();
			}
			catch (Exception ex)
			{
				JalmenexLogging.LogInfoException(typeof(WatchFixPointConverter), "Convert", value?.GetType().ToString(), ex, "");
				return string.Empty;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var newValue = value as string;
			// Non-text input returns the bare SourceValue FixPoint, while unparsable text returns
			// it wrapped in a WatchValueFixPoint.
			if (newValue == null)
			{
				return SourceValue;
			}

			long result;
			if (!long.TryParse(newValue, out result))
			{
				return new WatchValueFixPoint(SourceValue);
			}
			// There is no scaling. For example, "1500" at position -2 becomes count 1500.
			return new WatchValueFixPoint(new FixPoint(result, SourceValue.PointPosition));
		}
	}
}
