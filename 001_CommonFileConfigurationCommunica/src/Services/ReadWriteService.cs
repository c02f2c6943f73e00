using System.Runtime.Serialization;
using Configurer.CommonObjects.Services;

namespace CommonFileConfigurationCommunication.Services
{
    /// <summary>
    /// Tells that the device's parameters can be read and written through its communication.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ReadWriteService : IReadWriteService
    {
        public string Name => nameof(ReadWriteService);
    }
}
