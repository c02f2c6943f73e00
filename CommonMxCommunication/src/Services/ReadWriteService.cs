/*
 * Holds the device communication for read and write work and exposes it under a fixed service
 * name. The class defines no read or write operations of its own.
 */
using System.Runtime.Serialization;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;

namespace CommonMxCommunication.Services
{
    [DataContract(IsReference = true)]
    public class ReadWriteService : IReadWriteService, ICommunicationRequiredService
    {
        /// <summary>
        /// The communication is serialized with the service and can be replaced through
        /// Communication.
        /// </summary>
        [DataMember]
        private MxDeviceCommunication _mxDeviceCommunication;

        public MxDeviceCommunication Communication
        {
            get
            {
                return _mxDeviceCommunication;
            }
            set
            {
                _mxDeviceCommunication = value;
            }
        }

        public string Name
        {
            get
            {
                return "ReadWriteService";
            }
        }

        public ReadWriteService(MxDeviceCommunication mxDeviceCommunication)
        {
            _mxDeviceCommunication = mxDeviceCommunication;
        }
    }
}
