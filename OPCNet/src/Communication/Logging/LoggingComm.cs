/*
 * Keeps exchange messages in a list guarded by a lock, so polling threads can add to it while
 * readers take copies. Each addition also raises MessageAdded.
 */
using System;
using System.Collections.Generic;
using OPCNet.Communication.Logging.Interfaces;

namespace OPCNet.Communication.Logging
{
	/// <summary>
	/// Журнал обмена в памяти: хранит последние MaxMessages сообщений; пишут в него потоки опроса.
	/// </summary>
	public class LoggingComm : ILoggingComm
	{
		private const int MaxMessages = 1000;

		private readonly List<LogCommMessage> _messages = new List<LogCommMessage>();

		public IReadOnlyList<LogCommMessage> Messages
		{
			get
			{
				lock (_messages)
				{
					// Returns a copy, so the caller can enumerate it while other threads keep
					// adding.
					return _messages.ToArray();
				}
			}
		}

		public event EventHandler<LogCommMessage> MessageAdded;

		public void Info(string source, string message)
		{
			Add(new LogCommMessage(source, message, false));
		}

		public void Alert(string source, string message)
		{
			Add(new LogCommMessage(source, message, true));
		}

		private void Add(LogCommMessage message)
		{
			lock (_messages)
			{
				// At the limit the oldest message is dropped before the new one is added, so the
				// list never holds more than MaxMessages.
				if (_messages.Count == MaxMessages)
				{
					_messages.RemoveAt(0);
				}
				_messages.Add(message);
			}
			// Raised outside the lock, on the thread that wrote the message.
			MessageAdded?.Invoke(this, message);
		}
	}
}
