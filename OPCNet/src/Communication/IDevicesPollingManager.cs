namespace OPCNet.Communication
{
	/// <summary>
	/// Опрашивает устройства одного узла связи.
	/// </summary>
	public interface IDevicesPollingManager
	{
		/// <summary>
		/// Протокол линии узла; null, если у каждого устройства свой.
		/// </summary>
		ICommunicationProtocol Protocol { get; }

		void Start();

		void Stop();
	}
}
