/*
 * Hands out one process-wide ILoggingSys, built lazily on the first GetInstance call around the
 * NLog logger named "OPCNet". The private adapter passes each level straight to that logger.
 */
using System;
using NLog;

namespace OPCNet.Logging
{
	public static class LoggingSysFactory
	{
		private static readonly Lazy<ILoggingSys> Instance = new Lazy<ILoggingSys>(() => new LoggingSys(LogManager.GetLogger("OPCNet")));

		public static ILoggingSys GetInstance()
		{
			return Instance.Value;
		}

		/// <summary>
		/// Журнал через NLog; куда пишется, задаёт конфигурация NLog приложения.
		/// </summary>
		private class LoggingSys : ILoggingSys
		{
			private readonly Logger _logger;

			public LoggingSys(Logger logger)
			{
				_logger = logger;
			}

			public void Trace(string message) => _logger.Trace(message);

			public void Info(string message) => _logger.Info(message);

			/// <summary>
			/// NLog takes the exception before the message, so the arguments are swapped here and
			/// in Error.
			/// </summary>
			public void Warn(string message, Exception exception = null) => _logger.Warn(exception, message);

			public void Error(string message, Exception exception = null) => _logger.Error(exception, message);
		}
	}
}
