using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
	/// <summary>
	///     Часы устройства
	/// </summary>
	public interface ITimeService : IDeviceService
	{
		/// <summary>
		/// Whether SetTime also sets the device's time zone.
		/// </summary>
		bool CanSyncTimeZone { get; }

		Task<DeviceTimeInfo> GetTimeInfo();
		Task SetTime(DeviceTimeInfo deviceTimeInfo);
	}
}
