namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Результат проверки связи с устройством
	/// </summary>
	public enum DeviceOnlineStatus
	{
		Offline,
		/// <summary>
		/// The expected device answers.
		/// </summary>
		Online,
		/// <summary>
		/// A device answers at the address, but not the expected one.
		/// </summary>
		Conflict,
		DevicePasswordNeeded,
		VersionMissmatch
	}
}
