using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace CommonFileConfigurationCommunication.Options
{
    /// <summary>
    /// Опция для опроса информации об устройствах
    /// </summary>
    [DataContract]
    public class DeviceInfoOption : IOption
    {
        /// <summary>
        /// Название опции
        /// </summary>
        public string Name
        {
            get
            {
                // The name comes from the class name, so renaming the class changes the value.
                return nameof(DeviceInfoOption);
            }
        }
    }
}
