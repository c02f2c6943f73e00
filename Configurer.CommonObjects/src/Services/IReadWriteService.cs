using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
	/// <summary>
	///     Признак того, что параметры устройства можно читать и записывать
	/// </summary>
	public interface IReadWriteService : IDeviceService
	{
	}
}
