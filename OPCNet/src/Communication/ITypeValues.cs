using System;
using System.Collections.Generic;

namespace OPCNet.Communication
{
	/// <summary>
	/// Типы данных, которые могут иметь теги протокола: ключ (TagElement.TypeDataValue) -> название.
	/// </summary>
	public interface ITypeValues
	{
		Dictionary<int, string> Types { get; }

		/// <summary>
		/// Тип .NET, которым представлено значение.
		/// </summary>
		Type GetValueType(int typeDataValue);
	}
}
