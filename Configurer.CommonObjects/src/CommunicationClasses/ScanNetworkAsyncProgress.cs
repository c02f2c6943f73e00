using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Ход сканирования сети: очередное найденное устройство
	/// </summary>
	public class ScanNetworkAsyncProgress
	{
		public ScanNetworkAsyncProgress(Device device)
		{
			Device = device;
		}

		public Device Device { get; }
	}
}
