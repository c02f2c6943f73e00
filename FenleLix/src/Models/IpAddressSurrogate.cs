using System;
using System.Net;
using System.Runtime.Serialization;

namespace FenleLix.Models
{
    /// <summary>
    /// IP parameters and their limits hold System.Net.IPAddress, which has no data contract on .NET:
    /// the project file keeps the address as its text.
    /// </summary>
    [DataContract]
    public class IpAddressSurrogate : ISerializationSurrogateProvider
    {
        [DataMember]
        private string _address;

        public Type GetSurrogateType(Type type) => typeof(IPAddress).IsAssignableFrom(type) ? typeof(IpAddressSurrogate) : type;

        public object GetObjectToSerialize(object obj, Type targetType) =>
            obj is IPAddress address ? new IpAddressSurrogate { _address = address.ToString() } : obj;

        public object GetDeserializedObject(object obj, Type targetType) =>
            obj is IpAddressSurrogate surrogate ? IPAddress.Parse(surrogate._address) : obj;
    }
}
