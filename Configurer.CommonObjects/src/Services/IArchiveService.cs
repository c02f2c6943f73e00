using System.Threading.Tasks;
using Configurer.CommonObjects.ArchiveClasses;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
	/// <summary>
	///     Архив устройства
	/// </summary>
	public interface IArchiveService : IDeviceService
	{
		/// <summary>
		/// Reads the whole archive; source names the device in the result.
		/// </summary>
		Task<Archive> ReadArchive(string source);
	}
}
