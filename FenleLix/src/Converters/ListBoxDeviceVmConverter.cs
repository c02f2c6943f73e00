/*
 * Converts an ObservableCollection of DeviceViewModel into a plain List of objects and back,
 * copying the items one by one in order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using FenleLix.ViewModels;
using Jalmenex.UI.Framework.Converters;

namespace FenleLix.Converters
{
	public class ListBoxDeviceVmConverter : BaseMarkupCoverter<ListBoxDeviceVmConverter>
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var items = new List<object>();
			// The input must be that collection type. A null input or any other type throws here.
			foreach (DeviceViewModel device in (ObservableCollection<DeviceViewModel>)value)
			{
				items.Add(device);
			}
			return items;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var items = (List<object>)value;
			var devices = new ObservableCollection<DeviceViewModel>();
			// A null list converts back to an empty collection. A non-List value throws at the
			// cast, and so does an item of another type.
			if (items == null)
			{
				return devices;
			}

			foreach (object item in items)
			{
				devices.Add((DeviceViewModel)item);
			}
			return devices;
		}
	}
}
