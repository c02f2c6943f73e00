using System;
using System.Threading.Tasks;

namespace CommonFileConfigurationCommunication.Communications.Loaders
{
	/// <summary>
	/// A loader that can also upload firmware into the device.
	/// </summary>
	public interface IFirmwareLoader : ILoader
	{
		/// <summary>
		/// Uploads the firmware file; progress is in percent.
		/// </summary>
		Task<bool> UpdateFirmware(string firmwarePath, IProgress<int> progress);
	}
}
