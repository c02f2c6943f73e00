using System;
using System.ComponentModel;

namespace OPCNet.UIService.Common
{
	public static class EnumExtensions
	{
		/// <summary>
		/// Текст значения перечисления для показа: его Description, иначе имя.
		/// </summary>
		public static string ToDisplayString(this Enum value)
		{
			var field = value.GetType().GetField(value.ToString());
			var description = field == null ? null : (DescriptionAttribute) Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
			return description?.Description ?? value.ToString();
		}
	}
}
