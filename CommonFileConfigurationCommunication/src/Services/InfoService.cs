using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;

namespace CommonFileConfigurationCommunication.Services
{
    /// <summary>
    /// The device's information: the parameters that its configuration marks Info, read from the device
    /// through the communication it has at the time. A parameter that could not be read is left out.
    /// </summary>
    [DataContract(IsReference = true)]
    public class InfoService : IInfoService
    {
        [DataMember]
        private List<Parameter> _infoParameters;

        public InfoService(IEnumerable<Parameter> infoParameters)
        {
            _infoParameters = infoParameters.ToList();
        }

        /// <summary>
        /// The device whose information this is; DeviceFactory sets it once the device is made.
        /// </summary>
        [DataMember]
        public Device Device { get; set; }

        public string Name => nameof(InfoService);

        public async Task<DeviceInfo> GetDeviceInfo()
        {
            var values = await Device.DeviceCommunication.ReadParametersValues(_infoParameters);
            return new DeviceInfo(_infoParameters.Where(values.ContainsKey).Select(parameter => Tuple.Create(parameter.Name, values[parameter]?.ToString(), (string)null)).ToList(),
                new List<Tuple<string, string, string>>(), null);
        }
    }
}
