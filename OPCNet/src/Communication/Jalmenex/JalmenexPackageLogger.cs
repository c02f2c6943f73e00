/*
 * Passes the JallaDex master's logging calls on to the node's IPackageLogging. Sent packages go to
 * LogSend and received ones to LogReceive. Text messages reach the log only when they are marked
 * Error.
 */
using JallaDex.Log;
using OPCNet.Communication.Logging.Interfaces;

namespace OPCNet.Communication.Jalmenex
{
	/// <summary>
	/// Журнал пакетов мастера Jalmenex (IPackageLogger) в журнале пакетов узла.
	/// </summary>
	public class JalmenexPackageLogger : IPackageLogger
	{
		private readonly IPackageLogging _logging;

		public JalmenexPackageLogger(IPackageLogging logging)
		{
			_logging = logging;
		}

		/// <summary>
		/// Overloads that take only a package ignore the message type and always log the bytes.
		/// </summary>
		public void LogWritePackage(byte[] package, TypeMessageLogger type = TypeMessageLogger.Info) => _logging.LogSend(package);

		public void LogWritePackage(string message, byte[] package, TypeMessageLogger type = TypeMessageLogger.Info) => Log(message, type, () => _logging.LogSend(package));

		/// <summary>
		/// A message without a package whose type is not Error is not written anywhere.
		/// </summary>
		public void LogWritePackage(string message, TypeMessageLogger type = TypeMessageLogger.Info) => Log(message, type, null);

		public void LogReadPackage(byte[] package, TypeMessageLogger type = TypeMessageLogger.Info) => _logging.LogReceive(package);

		public void LogReadPackage(string message, byte[] package, TypeMessageLogger type = TypeMessageLogger.Info) => Log(message, type, () => _logging.LogReceive(package));

		public void LogReadPackage(string message, TypeMessageLogger type = TypeMessageLogger.Info) => Log(message, type, null);

		/// <summary>
		/// Ошибка - в журнал тревог; пакет, если он есть, - в журнал пакетов.
		/// </summary>
		private void Log(string message, TypeMessageLogger type, System.Action logPackage)
		{
			if (type == TypeMessageLogger.Error) _logging.LogError(message);
			logPackage?.Invoke();
		}
	}
}
