namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Сервис устройства, предоставляемый его коммуникацией
	/// </summary>
	public interface IDeviceService
	{
		string Name { get; }
	}
}
