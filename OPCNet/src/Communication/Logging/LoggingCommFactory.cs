/*
 * Hands out one LoggingComm for the whole process, created on the first call. Lazy's default mode
 * makes that creation thread-safe.
 */
using System;
using OPCNet.Communication.Logging.Interfaces;

namespace OPCNet.Communication.Logging
{
	public static class LoggingCommFactory
	{
		private static readonly Lazy<ILoggingComm> Instance = new Lazy<ILoggingComm>(() => new LoggingComm());

		public static ILoggingComm GetInstance()
		{
			return Instance.Value;
		}
	}
}
