using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace CommonFileConfigurationCommunication.Options
{
    /// <summary>
    /// Опция проверки совместимости устройств 
    /// </summary>
    [DataContract]
    public class ConflictCheckOption : IOption
    {
        /// <summary>
        /// Название опции
        /// </summary>
        public string Name
        {
            get
            {
                // The name comes from the class name, so renaming the class changes the value.
                return nameof(ConflictCheckOption);
            }
        }
    }
}
