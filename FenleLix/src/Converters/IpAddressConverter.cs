using System;
using System.Globalization;
using System.Net;
using System.Windows;
using Jalmenex.UI.Framework.Converters;

namespace FenleLix.Converters
{
	/// <summary>
	/// Shows an IPAddress as text; text that is no address is not passed back.
	/// </summary>
	public class IpAddressConverter : BaseMarkupCoverter<IpAddressConverter>
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value?.ToString();
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IPAddress address;
			return IPAddress.TryParse(value as string, out address) ? address : DependencyProperty.UnsetValue;
		}
	}
}
