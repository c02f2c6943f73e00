using System.Collections.ObjectModel;

namespace Configurer.CommonObjects.Services.FirmwareServices
{
	/// <summary>
	///     Обновление прошивки, выбранной из каталога
	/// </summary>
	public interface IFirmwareContentUpdate
	{
		ObservableCollection<IFirmwareContent> Firmwares { get; }
		IFirmwareContent SelectedFirmware { get; set; }
	}
}
