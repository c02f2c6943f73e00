using OPCNet.Model.Configuration;

namespace OPCNet.Configuration.Configurations
{
	/// <summary>
	/// Файлы конфигураций; имя файла - в папке хранилища или полный путь.
	/// </summary>
	public interface IConfigurationStorage
	{
		string Folder { get; }

		void Save(ConfigurationServer configuration, string fileName);

		/// <summary>
		/// Бросает InvalidDataException, если файл - не конфигурация.
		/// </summary>
		ConfigurationServer Load(string fileName);
	}
}
