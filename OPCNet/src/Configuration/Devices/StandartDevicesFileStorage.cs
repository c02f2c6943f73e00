using System.IO;
using OPCNet.Common;

namespace OPCNet.Configuration.Devices
{
	/// <summary>
	/// Шаблоны из папки Devices рядом с программой.
	/// </summary>
	public class StandartDevicesFileStorage : DevicesFileStorage, IStandartDevicesStorage
	{
		public StandartDevicesFileStorage()
			: this(Path.Combine(AppEnviroment.ApplicationFolder, "Devices"))
		{
		}

		public StandartDevicesFileStorage(string folder)
			: base(folder)
		{
		}
	}
}
