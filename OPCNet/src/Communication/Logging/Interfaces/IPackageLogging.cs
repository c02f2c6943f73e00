namespace OPCNet.Communication.Logging.Interfaces
{
	/// <summary>
	/// Пакеты, которые протокол линии отправил и принял.
	/// </summary>
	public interface IPackageLogging
	{
		/// <summary>
		/// Источник сообщений: имя узла связи.
		/// </summary>
		string Source { get; set; }

		void LogSend(byte[] package);

		void LogReceive(byte[] package);

		void LogError(string message);
	}
}
