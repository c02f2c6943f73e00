using System;
using OPCNet.Model.Configuration;

namespace OPCNet.Configuration.Configurations
{
	/// <summary>
	/// Текущая конфигурация приложения: новая, открытая из файла, сохранённая в файл.
	/// </summary>
	public interface IConfiguratorManager
	{
		ConfigurationServer Configuration { get; }

		/// <summary>
		/// Файл текущей конфигурации; null у новой, ещё не сохранённой.
		/// </summary>
		string FileName { get; }

		void New();

		void Open(string fileName);

		void Save(string fileName);

		event EventHandler ConfigurationChanged;
	}
}
