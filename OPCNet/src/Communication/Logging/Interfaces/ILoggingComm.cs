using System;
using System.Collections.Generic;

namespace OPCNet.Communication.Logging.Interfaces
{
	/// <summary>
	/// Журнал обмена с устройствами, который показывает окно сообщений.
	/// </summary>
	public interface ILoggingComm
	{
		void Info(string source, string message);

		void Alert(string source, string message);

		/// <summary>
		/// Последние сообщения, старые первыми.
		/// </summary>
		IReadOnlyList<LogCommMessage> Messages { get; }

		event EventHandler<LogCommMessage> MessageAdded;
	}

	public class LogCommMessage
	{
		public LogCommMessage(string source, string text, bool isAlert)
		{
			Time = DateTime.Now;
			Source = source;
			Text = text;
			IsAlert = isAlert;
		}

		public DateTime Time { get; }

		public string Source { get; }

		public string Text { get; }

		/// <summary>
		/// Ошибка связи (журнал тревог).
		/// </summary>
		public bool IsAlert { get; }
	}
}
