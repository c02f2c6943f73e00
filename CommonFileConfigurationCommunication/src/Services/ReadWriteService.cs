using System.Runtime.Serialization;
using CommonFileConfigurationCommunication.Communications.Loaders;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services;

namespace CommonFileConfigurationCommunication.Services
{
    /// <summary>
    /// Tells that the device's parameters can be read and written through its communication, and keeps
    /// the line they go over; it is its own loader, as the communication makes the exchanges.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ReadWriteService : IReadWriteService, ICommunicationRequiredService, ILoader
    {
        public string Name => nameof(ReadWriteService);

        public ILoader Loader => this;

        [DataMember]
        public SerialPortDeviceCommunicationSettings CommunicationSettings { get; set; }
    }
}
