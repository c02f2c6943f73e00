/*
 * Declares a device service that returns the device's information asynchronously.
 */
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
	/// <summary>
	///     Информация об устройстве
	/// </summary>
	public interface IInfoService : IDeviceService
	{
		Task<DeviceInfo> GetDeviceInfo();
	}
}
