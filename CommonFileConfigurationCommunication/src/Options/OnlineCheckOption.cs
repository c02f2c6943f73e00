using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace CommonFileConfigurationCommunication.Options
{
    /// <summary>
    /// Опция проверки работоспособности устройства 
    /// </summary>
    [DataContract]
    public class OnlineCheckOption : IOption
    {
        /// <summary>
        /// Название опции
        /// </summary>
        public string Name
        {
            get
            {
                // The name comes from the class name, so renaming the class changes the value.
                return nameof(OnlineCheckOption);
            }
        }
    }
}
