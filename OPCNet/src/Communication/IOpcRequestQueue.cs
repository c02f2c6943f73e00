using OPCNet.Model.Runtime;

namespace OPCNet.Communication
{
	/// <summary>
	/// Очередь запросов к устройствам: записи ставятся в очередь и выполняются менеджером опроса между опросами.
	/// </summary>
	public interface IOpcRequestQueue
	{
		void Write(TagObject tag, object value);

		/// <summary>
		/// Берёт из очереди первую запись для тега этого устройства.
		/// </summary>
		bool TryTakeWrite(ICommunicationDevice device, out TagObject tag, out object value);
	}
}
