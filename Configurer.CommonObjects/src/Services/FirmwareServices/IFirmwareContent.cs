namespace Configurer.CommonObjects.Services.FirmwareServices
{
	/// <summary>
	///     Прошивка в каталоге
	/// </summary>
	public interface IFirmwareContent
	{
		string Title { get; }

		/// <summary>
		/// The main firmware, selected first.
		/// </summary>
		bool IsChecked { get; }
	}
}
