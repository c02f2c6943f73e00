using System;
using System.Collections.Generic;
using System.Linq;

namespace OPCNet.Communication
{
	/// <summary>
	/// Таблица типов протокола: название и тип .NET каждого ключа.
	/// </summary>
	public abstract class TypeValues : ITypeValues
	{
		private readonly (string Name, Type Type)[] _types;

		protected TypeValues(params (string Name, Type Type)[] types)
		{
			_types = types;
		}

		public Dictionary<int, string> Types => _types.Select((t, i) => (t.Name, i)).ToDictionary(t => t.i, t => t.Name);

		public Type GetValueType(int typeDataValue)
		{
			return _types[typeDataValue].Type;
		}
	}
}
