/*
 * Caches, per enum type, the value-to-name dictionary built from EnumToDictionnaryConverter, so
 * each type is converted once and later calls return the same dictionary instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OPCNet.Common
{
	/// <summary>
	/// Класс, который предоставляет простейший механизм кеширования для словарей enum 
	/// </summary>
	internal static class EnumDictionaryContainer
	{
		#region Private fields

		[SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		private static readonly Dictionary<Type, Dictionary<int, string>> Storage = new Dictionary<Type, Dictionary<int, string>>();

		#endregion

		#region Public methods

		public static Dictionary<int, string> GetFromCache(Type type)
		{
			if(Storage.ContainsKey(type))
			{
				return Storage[type];
			}

			// Each pair's first item is cast to int and its second to string. A null result from
			// the converter is stored and returned as null too.
			var enumDictionary = ((List<Tuple<object, object>>) new OPCNet.UIService.ValueConverter.EnumToDictionnaryConverter().Convert(type, null, null, null))
				?.ToDictionary(e => (int) e.Item1, e => (string) e.Item2);

			Storage.Add(type, enumDictionary);
			return enumDictionary;
		}

		#endregion
	}
}
