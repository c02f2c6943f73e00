namespace Configurer.CommonObjects.Interfaces
{
	/// <summary>
	///     Сохранённая конфигурация устройства, из которой коммуникация может прочитать устройство
	/// </summary>
	public interface IDeviceConfiguration
	{
		/// <summary>
		/// Same value as IDeviceCommunication.IdentityHash of a device built from this configuration.
		/// </summary>
		string IdentityHash { get; }

		/// <summary>
		/// What the configuration is loaded from, e.g. the path of its file.
		/// </summary>
		object Bundle { get; }
	}
}
