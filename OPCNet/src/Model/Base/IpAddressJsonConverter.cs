/*
 * Writes IPAddress values to JSON as their text form and parses them back when reading.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace OPCNet.Model.Base
{
	/// <summary>
	/// IP-адрес в файле конфигурации записывается строкой.
	/// </summary>
	public class IpAddressJsonConverter : JsonConverter<IPAddress>
	{
		public override void WriteJson(JsonWriter writer, IPAddress value, JsonSerializer serializer)
		{
			writer.WriteValue(value?.ToString());
		}

		public override IPAddress ReadJson(JsonReader reader, Type objectType, IPAddress existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			var text = reader.Value as string;
			// A JSON null or any non-string token gives null, and text that is not an address
			// makes IPAddress.Parse throw.
			return text == null ? null : IPAddress.Parse(text);
		}
	}
}
