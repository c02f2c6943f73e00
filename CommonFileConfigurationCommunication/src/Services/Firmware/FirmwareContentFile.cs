using System.Runtime.Serialization;
using Configurer.CommonObjects.Services.FirmwareServices;

namespace CommonFileConfigurationCommunication.Services.Firmware
{
    /// <summary>
    /// Локальное обновление прошивки
    /// </summary>
    [DataContract(Namespace = "CommonFileConfigurationCommunication.Services.Firmware")]
    public class FirmwareContentFile : IFirmwareContent
    {
        /// <summary>
        /// Название прошивки
        /// </summary>
        [DataMember]
        public string Title { get; private set; }

        /// <summary>
        /// Файл прошивки
        /// </summary>
        [DataMember]
        public string FilePath { get; private set; }

        /// <summary>
        /// Прошивка является основной
        /// </summary>
        [DataMember]
        public bool IsChecked { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public FirmwareContentFile(string title, string filePath, bool isChecked)
        {
            // Values are set only here or by deserialization, since the setters are private.
            Title = title;
            FilePath = filePath;
            IsChecked = isChecked;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public FirmwareContentFile()
        {
        }
    }
}
