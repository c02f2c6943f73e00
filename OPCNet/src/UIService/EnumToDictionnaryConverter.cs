using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OPCNet.UIService.Common;

namespace OPCNet.UIService.ValueConverter
{
	/// <summary>
	/// Тип перечисления -> список пар (значение, текст для показа); не перечисление -> null.
	/// </summary>
	public class EnumToDictionnaryConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var type = value as Type;
			if (type == null || !type.IsEnum)
				return null;
			return Enum.GetValues(type).Cast<Enum>()
				.Select(e => new Tuple<object, object>(System.Convert.ToInt32(e), e.ToDisplayString()))
				.ToList();
		}
	}
}
