using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using OPCNet.Model.Configuration;

namespace OPCNet.Configuration.Devices
{
	/// <summary>
	/// Шаблоны устройств из папки: по одному устройству с его группами и тегами в файле *.json (BaseElement.JsonSettings).
	/// Нет папки - нет шаблонов.
	/// </summary>
	public abstract class DevicesFileStorage
	{
		private readonly string _folder;

		protected DevicesFileStorage(string folder)
		{
			_folder = folder;
		}

		public IEnumerable<DeviceElement> LoadDevices()
		{
			if (!Directory.Exists(_folder))
			{
				return Enumerable.Empty<DeviceElement>();
			}
			return Directory.GetFiles(_folder, "*.json").OrderBy(f => f)
				.Select(f => JsonConvert.DeserializeObject<DeviceElement>(File.ReadAllText(f), BaseElement.JsonSettings))
				.ToList();
		}
	}
}
