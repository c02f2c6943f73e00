using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;

namespace CommonFileConfigurationCommunication.Services
{
    /// <summary>
    /// The parameters whose values tell one device of a kind from another: any other value means that
    /// another device answers at the address.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ConflictCheckService : IDeviceService
    {
        [DataMember]
        private List<Parameter> _conflictCheckParameters;

        public ConflictCheckService(IEnumerable<Parameter> conflictCheckParameters)
        {
            _conflictCheckParameters = conflictCheckParameters.ToList();
        }

        public IReadOnlyList<Parameter> ConflictCheckParameters => _conflictCheckParameters;

        public string Name => nameof(ConflictCheckService);
    }
}
