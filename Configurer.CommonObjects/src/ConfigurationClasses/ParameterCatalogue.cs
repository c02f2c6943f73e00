using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.ConfigurationClasses
{
	/// <summary>
	///     Каталог (папка) параметров: вложенные каталоги и параметры
	/// </summary>
	[DataContract(IsReference = true)]
	public class ParameterCatalogue
	{
		public ParameterCatalogue(string name,
								  List<ParameterCatalogue> subCatalogues,
								  List<Parameter> parameters,
								  ParameterCatalogue parent,
								  IEnumerable<IOption> options,
								  AccessRights accessRights,
								  int index)
		{
			Name = name;
			SubCatalogues = subCatalogues;
			Parameters = parameters;
			Parent = parent;
			Options = new List<IOption>(options);
			AccessRights = accessRights;
			Index = index;
		}

		[DataMember]
		public string Name { get; private set; }

		[DataMember]
		public List<ParameterCatalogue> SubCatalogues { get; private set; }

		[DataMember]
		public List<Parameter> Parameters { get; private set; }

		/// <summary>
		///  Родительская папка; null у корневого каталога
		/// </summary>
		[DataMember]
		public ParameterCatalogue Parent { get; private set; }

		[DataMember]
		public IEnumerable<IOption> Options { get; private set; }

		[DataMember]
		public AccessRights AccessRights { get; private set; }

		/// <summary>
		/// Position of the catalogue in the device's own description.
		/// </summary>
		[DataMember]
		public int Index { get; private set; }

		/// <summary>
		///     Полное имя: имена каталогов от корня через точку
		/// </summary>
		public string FullName
		{
			get { return String.Format("{0}.{1}", Parent?.FullName, Name).TrimStart('.'); }
		}
	}
}
