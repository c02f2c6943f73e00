using System.IO;
using OPCNet.Common;

namespace OPCNet.Configuration.Devices
{
	/// <summary>
	/// Шаблоны из папки Devices/Codesys рядом с программой.
	/// </summary>
	public class CodesysDevicesStorage : DevicesFileStorage, ICodesysDevicesStorage
	{
		public CodesysDevicesStorage()
			: this(Path.Combine(AppEnviroment.ApplicationFolder, "Devices", "Codesys"))
		{
		}

		public CodesysDevicesStorage(string folder)
			: base(folder)
		{
		}
	}
}
