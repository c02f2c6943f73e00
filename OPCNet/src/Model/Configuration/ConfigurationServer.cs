namespace OPCNet.Model.Configuration
{
	/// <summary>
	/// Конфигурация сервера, как она хранится в файле.
	/// </summary>
	public class ConfigurationServer
	{
		public ConfigurationServer()
		{
			Server = new ServerElement { Name = "Server" };
		}

		public string Name { get; set; } = "Configuration";

		public ServerElement Server { get; set; }
	}
}
