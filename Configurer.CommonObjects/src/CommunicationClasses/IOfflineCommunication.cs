namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Протокол «без подключения»: устройства из сохранённых конфигураций, без связи
	/// </summary>
	public interface IOfflineCommunication : ICommunication
	{
	}
}
