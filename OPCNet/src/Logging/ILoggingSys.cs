/*
 * Application system log at four levels, where Warn and Error may also carry an optional
 * exception.
 */
using System;

namespace OPCNet.Logging
{
	/// <summary>
	/// Системный журнал приложения.
	/// </summary>
	public interface ILoggingSys
	{
		void Trace(string message);

		void Info(string message);

		void Warn(string message, Exception exception = null);

		void Error(string message, Exception exception = null);
	}
}
