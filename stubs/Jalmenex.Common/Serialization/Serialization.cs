// Stand-in for the maker's serialisation helper: JSON through DataContractJsonSerializer.
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Jalmenex.Common.Tools.Serialization
{
    public static class Serialization
    {
        public static string SerializeJson(object value, Type type, params Type[] knownTypes)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(type, knownTypes).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static object DeserializeJson(string json, Type type, params Type[] knownTypes)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return new DataContractJsonSerializer(type, knownTypes).ReadObject(stream);
            }
        }
    }
}
