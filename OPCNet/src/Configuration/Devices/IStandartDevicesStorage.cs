using System.Collections.Generic;
using OPCNet.Model.Configuration;

namespace OPCNet.Configuration.Devices
{
	/// <summary>
	/// Шаблоны стандартных устройств.
	/// </summary>
	public interface IStandartDevicesStorage
	{
		IEnumerable<DeviceElement> LoadDevices();
	}
}
