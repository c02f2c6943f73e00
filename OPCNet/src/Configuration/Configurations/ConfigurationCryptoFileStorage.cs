using System;
using System.IO;
using System.Text;
using CommonMxCommunication.Helpers;
using Newtonsoft.Json;
using OPCNet.Model.Configuration;

namespace OPCNet.Configuration.Configurations
{
	/// <summary>
	/// Конфигурация в зашифрованном файле. Формат: JSON конфигурации (BaseElement.JsonSettings) в UTF-8,
	/// зашифрованный CryptoHelper без пароля (DES; к данным, дополненным нулями до 8 байт, добавлены длина и CRC32).
	/// </summary>
	public class ConfigurationCryptoFileStorage : IConfigurationStorage
	{
		public ConfigurationCryptoFileStorage(string folder)
		{
			Folder = folder;
		}

		public string Folder { get; }

		public void Save(ConfigurationServer configuration, string fileName)
		{
			var path = Path.Combine(Folder, fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			var json = JsonConvert.SerializeObject(configuration, BaseElement.JsonSettings);
			File.WriteAllBytes(path, CryptoHelper.Encrypt(Encoding.UTF8.GetBytes(json), null));
		}

		public ConfigurationServer Load(string fileName)
		{
			var data = File.ReadAllBytes(Path.Combine(Folder, fileName));
			try
			{
				var json = Encoding.UTF8.GetString(CryptoHelper.Decrypt(data, null));
				return JsonConvert.DeserializeObject<ConfigurationServer>(json, BaseElement.JsonSettings)
					?? throw new InvalidDataException(fileName);
			}
			catch (Exception e) when (!(e is InvalidDataException))
			{
				throw new InvalidDataException(fileName, e);
			}
		}
	}
}
