/*
 * Serves device templates, filtered by protocol family, from one list built from standartStorage
 * followed by codesysStorage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPCNet.Common.TypeData;
using OPCNet.Model.Configuration;

namespace OPCNet.Configuration.Devices
{
	/// <summary>
	/// Шаблоны читаются из хранилищ один раз, при первом запросе.
	/// </summary>
	public class StandartDeviceManager : IStandartDevicesManager
	{
		private readonly Lazy<List<DeviceElement>> _devices;

		public StandartDeviceManager(IStandartDevicesStorage standartStorage, ICodesysDevicesStorage codesysStorage)
		{
			// In its default mode, Lazy caches an exception thrown by a loader and throws it again
			// on later calls.
			_devices = new Lazy<List<DeviceElement>>(() => standartStorage.LoadDevices().Concat(codesysStorage.LoadDevices()).ToList());
		}

		public IEnumerable<DeviceElement> GetDevices(TypeFamilyProtocol family)
		{
			// Templates without device parameters match no family. The result is a lazy filter
			// over the shared list.
			return _devices.Value.Where(d => d.DeviceParams?.Family == family);
		}
	}
}
