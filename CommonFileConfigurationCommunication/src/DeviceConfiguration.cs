using System.Collections.Generic;
using System.Linq;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Options;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.Common.ModbusConfigurations.Communications;
using Jalmenex.CommonConfiguration.Extensions;
using JallaDex.Types;

namespace CommonFileConfigurationCommunication
{
    /// <summary>
    /// A device as its configuration file describes it: on Modbus RTU or, when IsJalmenex, on the
    /// Jalmenex protocol.
    /// </summary>
    public class DeviceConfiguration
    {
        public DeviceConfiguration(string model, string version, bool isJalmenex, AddressLengthType addressLength, string firmwareCatalogue, ParameterCatalogue rootCatalogue)
        {
            Model = model;
            Version = version;
            IsJalmenex = isJalmenex;
            AddressLength = addressLength;
            FirmwareCatalogue = firmwareCatalogue;
            RootCatalogue = rootCatalogue;
        }

        public string Model { get; }

        public string Version { get; }

        public bool IsJalmenex { get; }

        public AddressLengthType AddressLength { get; }

        /// <summary>
        /// File name of the device's local firmware catalogue, or null.
        /// </summary>
        public string FirmwareCatalogue { get; }

        public ParameterCatalogue RootCatalogue { get; }

        /// <summary>
        /// The parameters that carry option T, in tree order.
        /// </summary>
        public List<Parameter> ParametersWith<T>()
        {
            return Device.CollectParameters(RootCatalogue).Where(parameter => parameter.Options.OfType<T>().Any()).ToList();
        }

        /// <summary>
        /// The identity hash that a device of this configuration gives when it answers the online and
        /// conflict checks with the configured values.
        /// </summary>
        public string IdentityHash
        {
            get
            {
                return ParametersWith<OnlineCheckOption>().Concat(ParametersWith<ConflictCheckOption>())
                    .Select(parameter => parameter.CommunicationParameters is JalmenexParameterCommunication jalmenex
                        ? jalmenex.GetIdentityHashCode(parameter.Value)
                        : ((ModbusParameterCommunication)parameter.CommunicationParameters).GetIdentityHashCode(parameter.Value))
                    .CalculateCollectionHash().ToString();
            }
        }
    }
}
