using System.Collections.Generic;
using OPCNet.Model.Configuration;

namespace OPCNet.Configuration.Devices
{
	/// <summary>
	/// Шаблоны контроллеров, программируемых в CODESYS.
	/// </summary>
	public interface ICodesysDevicesStorage
	{
		IEnumerable<DeviceElement> LoadDevices();
	}
}
