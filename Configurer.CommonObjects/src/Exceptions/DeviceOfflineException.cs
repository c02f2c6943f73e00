using System;

namespace Configurer.CommonObjects.Exceptions
{
	/// <summary>
	///     Устройство не отвечает по своему адресу
	/// </summary>
	public class DeviceOfflineException : Exception
	{
		public DeviceOfflineException(string deviceAddress, Exception innerException = null)
			: base($"Device {deviceAddress} is offline", innerException)
		{
			DeviceAddress = deviceAddress;
		}

		public string DeviceAddress { get; }
	}
}
