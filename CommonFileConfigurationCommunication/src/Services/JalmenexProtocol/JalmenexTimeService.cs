using System;
using System.Threading.Tasks;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.CommunicationClasses;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonFileConfigurationCommunication.Communications.JalmenexConverters;
using System.Runtime.Serialization;

namespace CommonFileConfigurationCommunication.Services.JalmenexProtocol
{
    /// <summary>
    /// Временной сервис Jalmenex
    /// </summary>
    [DataContract(IsReference = true)]
    public class JalmenexTimeService : ITimeService, IDeviceService, ICommunicationRequiredService
    {
        /// <summary>
        /// Загрузчик Jalmenex
        /// </summary>
        [DataMember]
        private readonly JalmenexMasterLoader _loader;

        /// <summary>
        /// Хэш имени в Jalmenex
        /// </summary>
        [DataMember]
        private readonly string _parameterHash;

        /// <summary>
        /// Индекс канала
        /// </summary>
        [DataMember]
        private readonly int _channelIndex;

        /// <summary>
        /// Индекс параметра
        /// </summary>
        [DataMember]
        private readonly ushort? _parameterIndex;

        /// <summary>
        /// Конвертер для текущего параметра
        /// </summary>
        [DataMember]
        private readonly IJalmenexValueConverter _parameterConverter;

        /// <inheritdoc cref="ICommunicationRequiredService"/>
        public ILoader Loader { get { return _loader; } }

        /// <summary>
        /// Создание сервиса
        /// </summary>
        /// <param name="loader">загрузчик</param>
        /// <param name="parameterHash">Хэш параметра</param>
        /// <param name="parameterIndex">Индекс параметра</param>
        /// <param name="parameterConverter">Конвертер параметра</param>
        public JalmenexTimeService(
            JalmenexMasterLoader loader,
            string parameterHash,
            int channelIndex, 
            ushort? parameterIndex,
            IJalmenexValueConverter parameterConverter)
        {
            _loader = loader;
            _parameterHash = parameterHash;
            _channelIndex = channelIndex;
            _parameterIndex = parameterIndex;
            // Only a ClkFrmConverter is accepted, because GetTimeInfo casts its result to DateTime
            // and SetTime passes it a DateTime.
            if (!(parameterConverter is ClkFrmConverter))
            {
                // The fields above are already assigned when this throws, but the object is never
                // handed out.
                throw new ArgumentException("The wrong converter was obtained to create a class " + nameof(JalmenexTimeService));
            }

            _parameterConverter = parameterConverter;
        }

        /// <summary>
        /// Название сервиса
        /// </summary>
        public string Name
        {
            get { return "JalmenexTimeService"; }
        }

        /// <summary>
        /// Синхронизация с часовой зоной
        /// </summary>
        public bool CanSyncTimeZone { get { return false; } }

        /// <summary>
        /// Получить информацию о времени
        /// </summary>
        /// <returns></returns>
        public async Task<DeviceTimeInfo> GetTimeInfo()
        {
            // Reads the raw clock bytes addressed by hash, channel and optional parameter index.
            var dateTimeBytes = await _loader.ReadData(_parameterHash, _channelIndex, _parameterIndex);
            var dateTime = (DateTime)_parameterConverter.ConvertBack(dateTimeBytes, null);
            // The device value is paired with the local time zone of this machine, since the
            // device reports none.
            return new DeviceTimeInfo(dateTime, TimeZoneInfo.Local);
        }

        /// <summary>
        /// Установить время 
        /// </summary>
        /// <param name="deviceTimeInfo">Информация о времени</param>
        /// <returns></returns>
        public async Task SetTime(DeviceTimeInfo deviceTimeInfo)
        {
            // The date is encoded first, so an encoding failure stops the call before anything is
            // written.
            var frameBytes = _parameterConverter.Convert(deviceTimeInfo.DateTime);
            await _loader.WriteData(frameBytes, _parameterHash, _channelIndex, _parameterIndex);
        }
    }
}
