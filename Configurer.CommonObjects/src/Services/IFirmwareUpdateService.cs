using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services.FirmwareServices;

namespace Configurer.CommonObjects.Services
{
	/// <summary>
	///     Обновление прошивки: из файла (FileFirmwareUpdate) или из каталога прошивок
	///     (ContentFirmwareUpdate); a way the service does not offer is null.
	/// </summary>
	public interface IFirmwareUpdateService : IDeviceService
	{
		/// <summary>
		/// Shown before the update starts.
		/// </summary>
		string UpdateInfoMessage { get; }

		IEnumerable<AdditionalUpdateServiceCommand> AdditionalCommands { get; }
		IFirmwareFileUpdate FileFirmwareUpdate { get; }
		IFirmwareContentUpdate ContentFirmwareUpdate { get; }
		bool IsUpdateProgressReportable { get; }

		/// <summary>
		/// Shown after a successful update.
		/// </summary>
		string UpdateFinalMessage { get; set; }

		Task<bool> UpdateFirmware(IProgress<int> progress = null);
	}
}
