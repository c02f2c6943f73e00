/*
 * Trims trailing decimal-separator characters from the value's text, so "12." becomes "12". Null
 * shows as "0".
 */
using System;
using System.Globalization;
using Jalmenex.UI.Framework.Converters;

namespace FenleLix.Converters {
	public class FixPointDisplayFloatConverter : BaseMarkupCoverter<FixPointDisplayFloatConverter> {
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			string result = value?.ToString().TrimEnd(culture.NumberFormat.NumberDecimalSeparator.ToCharArray());
			if (result == null) {
				result = "0";
			}
			return result;
		}
	}
}
