using System.IO;
using Newtonsoft.Json;
using OPCNet.Common;
using OPCNet.Common.Interfaces;

namespace OPCNet.Configuration.AppSettings
{
	/// <summary>
	/// Настройки приложения из файла OpcNetConstants.AppSettingsFilePath (JSON), если он есть: {"JalmenexCloudUrl": "http://127.0.0.1:5080/"}.
	/// </summary>
	public class AppSettings : IAppSettings
	{
		public AppSettings()
		{
			if (File.Exists(OpcNetConstants.AppSettingsFilePath))
			{
				JsonConvert.PopulateObject(File.ReadAllText(OpcNetConstants.AppSettingsFilePath), this);
			}
		}

		public string JalmenexCloudUrl { get; set; } = "https://cloud.example/api/";
	}
}
