using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using CommonFileConfigurationCommunication.Communications.Loaders;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Configuration;
using FenleLix.Localization.Properties;

namespace CommonFileConfigurationCommunication.Services.Firmware
{
    /// <summary>
    /// Класс локального обновления прошивки
    /// </summary>
    [DataContract(IsReference = true)]
    public class FirmwareLocalUpdateService : IFirmwareUpdateService, IDeviceService, ICommunicationRequiredService
    {
        /// <summary>
        /// Загрузчик прошивок
        /// </summary>
        [DataMember]
        private IFirmwareLoader _loader;

        /// <summary>
        /// Обновление контента 
        /// </summary>
        [DataMember]
        private FirmwareContentUpdateLocal _firmwareContentUpdateLocal;

        /// <summary>
        /// Название сервиса 
        /// </summary>
        public string Name
        {
            get { return "FirmwareLocalUpdateService"; }
        }

        /// <summary>
        /// Информация о процессе обновления прошивки
        /// </summary>
        public string UpdateInfoMessage
        {
            // SelectedFirmware must be set before this is read, or it throws.
            get { return string.Format(Resources.FirmwareAlgorithmUpload, _firmwareContentUpdateLocal.SelectedFirmware.Title); }
        }

        /// <summary>
        /// Дополнительные команды сервиса
        /// </summary>
        public System.Collections.Generic.IEnumerable<AdditionalUpdateServiceCommand> AdditionalCommands
        {
            // An empty list is returned each time, so this service offers no extra commands.
            get { return new System.Collections.Generic.List<AdditionalUpdateServiceCommand>(0); }
        }

        /// <summary>
        /// Обновление через файл
        /// </summary>
        /// <remarks>
        /// Файл обновлений отсутствует
        /// </remarks>
        public IFirmwareFileUpdate FileFirmwareUpdate { get { return null; } }

        /// <summary>
        /// Обновление через конфигурационный файл
        /// </summary>
        public IFirmwareContentUpdate ContentFirmwareUpdate { get { return _firmwareContentUpdateLocal; } }

        /// <summary>
        /// Есть возможность обновления прошивки
        /// </summary>
        public bool IsUpdateProgressReportable { get { return true; } }

        /// <summary>
        /// Запуск обновления прошивки
        /// </summary>
        /// <param name="progress">Прогресс обновления</param>
        /// <returns>Успешность обновления</returns>
        public async Task<bool> UpdateFirmware(IProgress<int> progress = null)
        {
            try
            {
                // The selection is cast to FirmwareContentFile, so an entry of another type throws
                // and is logged below.
                var firmwarePath = Path.Combine(Default.JalmenexFirmwareFilesPath, 
                    ((FirmwareContentFile)_firmwareContentUpdateLocal.SelectedFirmware).FilePath);
                return await _loader.UpdateFirmware(firmwarePath, progress);                
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(typeof(FirmwareLocalUpdateService), nameof(UpdateFirmware), $"Config:{_firmwareContentUpdateLocal?.FirmwareInfoFileName}, SelectedFirmware:{_firmwareContentUpdateLocal?.SelectedFirmware?.Title}", e);
                // The error is rethrown after logging, so callers still see the failure instead of
                // a false result.
                throw;
            }
        }

        /// <summary>
        /// Загрузчик
        /// </summary>
        public ILoader Loader
        {
            get { return _loader; }
        }

        /// <summary>
        /// Сообщение, выводимое после успешного обновления прошивки
        /// </summary>
        public string UpdateFinalMessage
        {
            get;
            set;
        } = Resources.FirmwareSuccessUploadReplaceDevice;

        /// <summary>
        /// Создание класса локального обновления прошивки
        /// </summary>
        /// <param name="firmwareInfoFileName">Путь к файлу с информацией о прошивках</param>
        /// <param name="loader">Загрузчик прошивок</param>
        public FirmwareLocalUpdateService(string firmwareInfoFileName, IFirmwareLoader loader)
        {
            // The catalog is not read here; reading waits until Firmwares is first used.
            _firmwareContentUpdateLocal = new FirmwareContentUpdateLocal(firmwareInfoFileName);
            _loader = loader;
        }
    }
}
