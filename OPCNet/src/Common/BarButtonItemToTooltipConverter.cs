/*
 * Builds a bar button's tooltip from the converter parameter, or from the button's content when no
 * parameter is given, and appends the key gesture in parentheses. If the button already has a
 * tooltip that differs from this text, that tooltip is returned instead.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DevExpress.Xpf.Bars;

namespace OPCNet.Common
{
	[ValueConversion(typeof(BarButtonItem), typeof(string))]
	public class BarButtonItemToTooltipConverter : IValueConverter
	{
		#region Public methods

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			BarButtonItem item = value as BarButtonItem;
			if (item == null)
				return null;

			string parameterString = parameter as string;
			string message = string.IsNullOrEmpty(parameterString) ? string.Format("{0}", item.Content) : parameterString;

			if (!string.IsNullOrEmpty(item.KeyGesture?.GetDisplayStringForCulture(CultureInfo.InvariantCulture)))
			{
				// For example, content "Save" with gesture Ctrl+S gives "Save (Ctrl+S)". The
				// invariant culture keeps the gesture text the same whatever the UI language.
				message = string.Format("{0} ({1})", message, item.KeyGesture.GetDisplayStringForCulture(CultureInfo.InvariantCulture));
			}

			if (item.ToolTip == null) return message;
			if ((item.ToolTip as string) == message) return message;
			return item.ToolTip;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
