using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace CommonFileConfigurationCommunication.Options
{
    /// <summary>
    /// Опция работы с временным сервисом устройства
    /// </summary>
    [DataContract]
    public class TimeServiceOption : IOption
    {
        /// <summary>
        /// Название опции
        /// </summary>
        public string Name
        {
            get
            {
                // The name comes from the class name, so renaming the class changes the value.
                return nameof(TimeServiceOption);
            }
        }
    }
}
