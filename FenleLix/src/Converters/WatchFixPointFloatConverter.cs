/*
 * The same decimal text conversion as FixPointFloatConverter, but for WatchValueFixPoint. Convert
 * scales the count by 10^PointPosition, trims trailing zeros and adds a separator when the text
 * has none. ConvertBack reads typed text back into a count at SourceValue's position. Any failure
 * returns a wrapper of SourceValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Configurer.CommonObjects.ValueTypes;
using FenleLix.Classes;

namespace FenleLix.Converters {
	public class WatchFixPointFloatConverter : DependencyObject, IValueConverter {
		public FixPoint SourceValue
		{
			get { return (FixPoint)GetValue(SourceValueProperty); }
			set { SetValue(SourceValueProperty, value); }
		}

		public static DependencyProperty SourceValueProperty = DependencyProperty.Register("SourceValue", typeof(FixPoint), typeof(WatchFixPointFloatConverter));

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Input that is not a WatchValueFixPoint shows as empty text.
			if (!(value is WatchValueFixPoint)) {
				return string.Empty;
			}

			var fixPoint = (WatchValueFixPoint)value;
			// Same formatting as FixPointFloatConverter: e.g. 1500 at position -3 shows as "1.5", at
			// position 0 as "1500".
			var str = (fixPoint.FixPointValue.Value * Math.Pow(10, fixPoint.FixPointValue.PointPosition)).ToString(
				$"F{-fixPoint.FixPointValue.PointPosition}", culture);
			if (fixPoint.FixPointValue.PointPosition < 0) {
				str = str.TrimEnd('0');
			}

			if (str.IndexOf(culture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal) == -1) {
				str += culture.NumberFormat.NumberDecimalSeparator;
			}

			return str;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try {
				var newValue = value?.ToString();

				// A null edit keeps SourceValue, whereas FixPointFloatConverter resets the count
				// to zero.
				if (newValue == null) {
					return new WatchValueFixPoint(SourceValue);
				}

				newValue = newValue.Replace(".", culture.NumberFormat.NumberDecimalSeparator);
				var commaIndex = newValue.IndexOf(culture.NumberFormat.NumberDecimalSeparator,
				StringComparison.Ordinal);
				if (commaIndex == newValue.Length - 1) {
					newValue += "0";
				}

				// Whole numbers are scaled up. For example, "3" at position -2 becomes count 300.
				if (commaIndex < 0) {
					long result;
					if (long.TryParse(newValue, out result)) {
						return
							new WatchValueFixPoint(new FixPoint((long)(result * Math.Pow(10, -SourceValue.PointPosition)), SourceValue.PointPosition));
					}
				}

				// For example, "0.125" at position -2 has 3 decimals and shift 1, so it is cut to
				// "0.12" and gives count 12. Extra digits are dropped, not rounded.
				var decimalDigitsCount = newValue.Length - commaIndex - 1;
				var pointShift = SourceValue.PointPosition + decimalDigitsCount;
				if (pointShift > 0) {
					newValue = newValue.Substring(0, newValue.Length - pointShift);
				}

				var convertResult =
				Int64.Parse(newValue.Replace(culture.NumberFormat.NumberDecimalSeparator, String.Empty));
				if(pointShift < 0) {
					// появились дополнительные десятичные нули
					convertResult = (long) (convertResult * Math.Pow(10, -pointShift));
				}
				return new WatchValueFixPoint(new FixPoint(convertResult, SourceValue.PointPosition));
			} catch(Exception) {
	
				// A parse error or an overflow keeps SourceValue.
				return new WatchValueFixPoint(SourceValue);
			}
		}
	}
}
