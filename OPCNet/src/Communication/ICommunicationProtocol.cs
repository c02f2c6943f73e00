using System;
using OPCNet.Model.Runtime;

namespace OPCNet.Communication
{
	/// <summary>
	/// Протокол обмена с устройствами одной линии. Read и Write бросают исключение, если устройство не ответило или ответило ошибкой.
	/// </summary>
	public interface ICommunicationProtocol : IDisposable
	{
		void Open();

		void Close();

		object Read(ICommunicationDevice device, TagObject tag);

		void Write(ICommunicationDevice device, TagObject tag, object value);
	}
}
