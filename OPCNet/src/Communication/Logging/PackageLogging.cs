/*
 * Turns packets into exchange-log lines tagged with Source, which the owner sets after
 * construction. Sent packets start with "->" and received ones with "<-".
 */
using System;
using OPCNet.Communication.Logging.Interfaces;

namespace OPCNet.Communication.Logging
{
	/// <summary>
	/// Пакеты обмена в журнале обмена: байты в шестнадцатеричном виде, ошибки - в журнал тревог.
	/// </summary>
	public class PackageLogging : IPackageLogging
	{
		private readonly ILoggingComm _loggingComm;

		public PackageLogging(ILoggingComm loggingComm)
		{
			_loggingComm = loggingComm ?? throw new ArgumentNullException(nameof(loggingComm));
		}

		public string Source { get; set; }

		public void LogSend(byte[] package)
		{
			// BitConverter gives "01-0A-FF", which is shown as "01 0A FF".
			_loggingComm.Info(Source, "-> " + BitConverter.ToString(package).Replace('-', ' '));
		}

		public void LogReceive(byte[] package)
		{
			_loggingComm.Info(Source, "<- " + BitConverter.ToString(package).Replace('-', ' '));
		}

		public void LogError(string message)
		{
			_loggingComm.Alert(Source, message);
		}
	}
}
