/*
 * Holds the server configuration being edited and the file it belongs to. New and Open replace
 * both and raise ConfigurationChanged; Save only writes through the storage and records the file
 * name.
 */
using System;
using OPCNet.Model.Configuration;

namespace OPCNet.Configuration.Configurations
{
	public class ConfiguratorManager : IConfiguratorManager
	{
		private readonly IConfigurationStorage _storage;

		public ConfiguratorManager(IConfigurationStorage storage)
		{
			_storage = storage ?? throw new ArgumentNullException(nameof(storage));
			// Starts with an empty configuration and no file name, without raising the event.
			Configuration = new ConfigurationServer();
		}

		public ConfigurationServer Configuration { get; private set; }

		public string FileName { get; private set; }

		public event EventHandler ConfigurationChanged;

		public void New()
		{
			SetConfiguration(new ConfigurationServer(), null);
		}

		public void Open(string fileName)
		{
			// If loading throws, the current configuration and file name stay as they were.
			SetConfiguration(_storage.Load(fileName), fileName);
		}

		public void Save(string fileName)
		{
			// FileName changes only after the storage has saved without an error.
			_storage.Save(Configuration, fileName);
			FileName = fileName;
		}

		private void SetConfiguration(ConfigurationServer configuration, string fileName)
		{
			Configuration = configuration;
			FileName = fileName;
			ConfigurationChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
