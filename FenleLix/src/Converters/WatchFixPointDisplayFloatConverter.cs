using System;
using System.Globalization;
using Jalmenex.UI.Framework.Converters;

namespace FenleLix.Converters {
	/// <summary>
	/// Trims trailing decimal-separator characters from the value's text, so "12." shows as "12". A
	/// null value shows as "0".
	/// </summary>
	public class WatchFixPointDisplayFloatConverter : BaseMarkupCoverter<WatchFixPointDisplayFloatConverter> {
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			string result = value?.ToString().TrimEnd(culture.NumberFormat.NumberDecimalSeparator.ToCharArray());
			if (result == null) {
				result = "0";
			}
			return result;
		}
	}
}
