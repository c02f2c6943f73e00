/*
 * Reads the list of available firmwares from a JSON file on first use and keeps it for selection.
 * Only the file name is serialized; the collection lives in a Lazy that is rebuilt both by the
 * constructor and after deserialization, so Firmwares is ready either way. Reading happens inside
 * the Lazy factory. The file is looked up under the local firmware config folder and parsed as a
 * list of FirmwareContentFile items. Any failure produces an empty list rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Configurer.CommonObjects.Services.FirmwareServices;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Configuration;

namespace CommonFileConfigurationCommunication.Services.Firmware
{
    /// <summary>
    /// Локальное обновление прошивки
    /// </summary>
    [DataContract(IsReference = true)]
    public class FirmwareContentUpdateLocal : IFirmwareContentUpdate
    {
        /// <summary>
        /// Путь к конфигурации
        /// </summary>
        [DataMember]
        private readonly string _firmwareInfoFileName;

        /// <summary>
        /// Список прошивок
        /// </summary>
        private Lazy<ObservableCollection<IFirmwareContent>> _firmwares;

        /// <summary>
        /// Список прошивок
        /// </summary>
        public ObservableCollection<IFirmwareContent> Firmwares
        {
            get
            {
                // The first access reads the file; later accesses return the same collection
                // instance, so the file is read at most once per Lazy.
                return _firmwares.Value;
            }
        }

        /// <summary>
        /// Выбранная прошивка
        /// </summary>
        public IFirmwareContent SelectedFirmware { get; set; }

        /// <summary>
        /// Конфигурация протоколов
        /// </summary>
        internal string FirmwareInfoFileName
        {
            get { return _firmwareInfoFileName; }
        }

        /// <summary>
        /// Создание класса обновления контента
        /// </summary>
        /// <param name="firmwareInfoFileName">Путь к файлу с информацией о прошивках</param>
        internal FirmwareContentUpdateLocal(string firmwareInfoFileName)
        {
            _firmwareInfoFileName = firmwareInfoFileName;
            // The Lazy must exist before Firmwares is read, or the getter throws
            // NullReferenceException.
            LazyInialize();
        }

        /// <summary>
        /// Десериализация класса
        /// </summary>
        /// <param name="context">Контекст десериализации</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Data contract deserialization does not run the constructor, and _firmwares is not a
            // data member, so without this the field would stay null.
            LazyInialize();
        }

        /// <summary>
        /// Ленивая инициализация
        /// </summary>
        private void LazyInialize()
        {
            _firmwares = new Lazy<ObservableCollection<IFirmwareContent>>(() =>
            {
                try
                {
                    // The target type is a list of interfaces, so the serializer needs these known
                    // types to build FirmwareContentFile elements.
                    var knownTypes = new List<Type>()
                    {
                        typeof(FirmwareContentFile),
                        typeof(List<FirmwareContentFile>)
                    };

                    var contentSerializer = new DataContractJsonSerializer(typeof(List<IFirmwareContent>), knownTypes);
                    using (var fs = new FileStream(Path.Combine(Default.JalmenexFirmwareLocalConfigsPath, _firmwareInfoFileName), FileMode.Open, FileAccess.Read))
                    {
                        return new ObservableCollection<IFirmwareContent>((List<IFirmwareContent>)contentSerializer.ReadObject(fs));
                    }
                }
                catch (Exception e)
                {
                    // Any failure is logged with the file name, including a missing file,
                    // malformed JSON or a null name rejected by Path.Combine. Because the factory
                    // returns rather than throws, Lazy caches the empty list and the file is not
                    // retried.
                    JalmenexLogging.LogErrorException(typeof(FirmwareContentUpdateLocal), nameof(LazyInialize), this._firmwareInfoFileName, e);
                    return new ObservableCollection<IFirmwareContent>();
                }
            });
        }
    }
}
