using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;

namespace CommonFileConfigurationCommunication.Services
{
    /// <summary>
    /// The parameters whose values tell that the expected device answers: any other value means the
    /// device is offline.
    /// </summary>
    [DataContract(IsReference = true)]
    public class OnlineCheckService : IDeviceService
    {
        [DataMember]
        private List<Parameter> _onlineCheckParameters;

        public OnlineCheckService(IEnumerable<Parameter> onlineCheckParameters)
        {
            _onlineCheckParameters = onlineCheckParameters.ToList();
        }

        public IReadOnlyList<Parameter> OnlineCheckParameters => _onlineCheckParameters;

        public string Name => nameof(OnlineCheckService);
    }
}
