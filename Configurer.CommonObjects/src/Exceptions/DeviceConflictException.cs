using System;

namespace Configurer.CommonObjects.Exceptions
{
	/// <summary>
	///     По адресу устройства отвечает другое устройство
	/// </summary>
	public class DeviceConflictException : Exception
	{
		public DeviceConflictException(string deviceAddress)
			: base($"Another device answers at {deviceAddress}")
		{
			DeviceAddress = deviceAddress;
		}

		public string DeviceAddress { get; }
	}
}
