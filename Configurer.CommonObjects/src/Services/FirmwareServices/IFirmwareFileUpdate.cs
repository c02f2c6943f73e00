using System.Collections.Generic;

namespace Configurer.CommonObjects.Services.FirmwareServices
{
	/// <summary>
	///     Обновление прошивки из выбранного файла
	/// </summary>
	public interface IFirmwareFileUpdate
	{
		/// <summary>
		/// Filter for the file dialog.
		/// </summary>
		string FileFormatFilter { get; }

		/// <summary>
		/// Extensions with the dot, e.g. ".bin".
		/// </summary>
		IReadOnlyList<string> AllowedFileFormats { get; }

		string FilePath { get; set; }
	}
}
