/*
 * Builds the paths of the per-user files, the general settings and the auto-update settings, under
 * the roaming application data folder. The paths are recomputed on every read.
 */
using System;
using System.IO;

namespace OPCNet.Common
{
	public static class OpcNetConstants
	{
		/// <summary>
		/// Папка данных пользователя: настройки, шаблоны устройств.
		/// </summary>
		public static string AppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Jalmenex", "OPCNet");

		public static string AppSettingsFilePath => Path.Combine(AppDataPath, "settings.json");

		public static class Updater
		{
			public static string AutoUpdateSettingFilePath => Path.Combine(AppDataPath, "update.json");

			public const string AppInfoUrl = "http://updates.example/JalmenexOPCServer";
		}
	}
}
