using Configurer.CommonObjects.CommunicationClasses;

namespace CommonFileConfigurationCommunication.Communications.Loaders
{
	/// <summary>
	/// Exchanges data with a device over the connection that its settings describe.
	/// </summary>
	public interface ILoader
	{
		/// <summary>
		/// Where and how the device is reached; a new value takes effect from the next exchange.
		/// </summary>
		SerialPortDeviceCommunicationSettings CommunicationSettings { get; set; }
	}
}
