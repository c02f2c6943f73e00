using System.Collections.Generic;
using OPCNet.Common.TypeData;
using OPCNet.Model.Configuration;

namespace OPCNet.Configuration.Devices
{
	public interface IStandartDevicesManager
	{
		/// <summary>
		/// Шаблоны устройств семейства протоколов, стандартные и CODESYS.
		/// </summary>
		IEnumerable<DeviceElement> GetDevices(TypeFamilyProtocol family);
	}
}
