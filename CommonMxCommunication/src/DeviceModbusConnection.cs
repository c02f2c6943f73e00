/*
 * Reads a device's identity and configuration over Modbus and turns them into a Device.
 * ReadConfigurationAsync first reads four identity strings from fixed holding-register blocks and
 * fetches and deserializes the configuration tree through GetMxDevice. Analysts chosen by the
 * protocol version then fill in service information and node options. Finally the method builds
 * the Device with DeviceConstructor and reads current parameter values. Every request uses the
 * master and slave address given to the constructor. Most failures become AdditionalStatus entries
 * in the caller's list instead of exceptions, while cancellation is rethrown.
 */
namespace CommonMxCommunication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using CommonMxCommunication.Communications;
    using CommonMxCommunication.Converters;
    using CommonMxCommunication.DeviceStructs;
    using CommonMxCommunication.Exceptions;
    using CommonMxCommunication.Factories;
    using CommonMxCommunication.Services;
    using CommonMxCommunication.Validators;

    using Configurer.CommonObjects.ConfigurationClasses;
    using Configurer.CommonObjects.DeviceInfoClasses;
    using Configurer.CommonObjects.ProjectClasses;
    using Configurer.CommonObjects.Services;

    using Modbus.Device;
    using Modbus.Extensions.Enron;

    using Jalmenex.Common.Tools.Logging;

    using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;

    /// <summary>
    /// Подключение по протоколу MODBUS
    /// </summary>
    public class DeviceModbusConnection
    {
        #region Readonly Fields

        /// <summary>
        ///     Адрес устройства
        /// </summary>
        private readonly byte _slaveAddress;

        /// <summary>
        ///     Драйвер устройства
        /// </summary>
        private readonly ModbusMaster _master;

        #endregion

        #region Fields

        /// <summary>
        ///     Таймаут чтения регистра
        /// </summary>
        public const int ModbusReadTimeout = 1500;

        /// <summary>
        ///     Таймут перезаписи регистра
        /// </summary>
        public const int ModbusWriteTimeout = 1500;

        /// <summary>
        ///     Регистр с названием устройства
        /// </summary>
        public const int DeviceNameRegistry = 0xF000;

        /// <summary>
        ///     Регистр с версией прошивки устройства
        /// </summary>
        public const int DeviceFirmwareVerRegistry = 0xF010;

        /// <summary>
        ///     Регистр с заводским номером устройства
        /// </summary>
        public const int DeviceFactoryNumberRegistry = 0xF084;

        /// <summary>
        ///     Регистр с версией протокола устройства
        /// </summary>
        public const int DeviceProtocolVerRegistry = 0xF030;

        /// <summary>
        /// Коллекция типов для AddKnownType SOAP Серилизации
        /// </summary>
        public static List<Type> KnownTypes = new List<Type>
        {
            typeof(DateTimeConveter), 
            typeof(DateConveter), 
            typeof(EnumConverter), 
            typeof(FixPointConverter), 
            typeof(FloatModbusConveter), 
            typeof(SignedModbusConverter), 
            typeof(StreamConveter), 
            typeof(StringConverter),
            typeof(TimeConverter), 
            typeof(UnsignedModbusConverter), 
            typeof(ParameterCommunication), 
            typeof(StringValidator), 
            typeof(BaseSimpleTypeConverter), 
            typeof(IpAddressConverter),
            typeof(TimeService), 
            typeof(ArchiveService),
            typeof(PasswordService),
            typeof(InfoService),
            typeof(ProtocolInfoService),
            typeof(FirmwareUpdateService),
            typeof(ReadWriteService), 
            typeof(Dictionary<int,string>)
        };

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="master">
        ///     Драйвер устройства
        /// </param>
        /// <param name="slaveAddress">
        ///     Адрес устройства
        /// </param>
        public DeviceModbusConnection(ModbusMaster master, byte slaveAddress)
        {
            // Neither value changes afterwards; every request from this instance goes to this one
            // slave over this master.
            _master = master;
            _slaveAddress = slaveAddress;
        }

        #endregion

        #region Public Methods and Operators
       
        /// <summary>
        /// Распарсивает Конфигурацию из Mx и возвращает в виде устройства
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="password"></param>
        /// <param name="additionalStatuses"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<Device> ReadConfigurationAsync(MxDeviceCommunication communication, string password, List<AdditionalStatus> additionalStatuses, CancellationToken cancellationToken)
        {
            // Stays null until the identity strings are read. After that it holds a device with no
            // catalogue, which is what the method returns when a later step fails and the failure
            // is handled below.
            Device res = null;
            const string method = "DeviceModbusConnection";
            var ownType = GetType();
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            JalmenexLogging.LogMethodStartingFinished(ownType, method);
            try
            {
                // Each block is 16 registers, so up to 32 bytes of text. The reads run one after
                // another, and a failure in any of them leaves res null. The protocol version,
                // read last, selects the deserializer and analysts used below.
                var deviceName = await GetStringFromRegister(_master, _slaveAddress, DeviceNameRegistry, 16);
                var deviceFirmwareVer = await GetStringFromRegister(_master, _slaveAddress, DeviceFirmwareVerRegistry, 16);
                var deviceFactoryNumber = await GetStringFromRegister(_master, _slaveAddress, DeviceFactoryNumberRegistry, 16);
                var deviceProtocolVer = await GetStringFromRegister(_master, _slaveAddress, DeviceProtocolVerRegistry, 16);

                // Set on the communication object before it is shared with the placeholder device,
                // the analysts and the constructed device.
                communication.DeviceNumber = deviceFactoryNumber;
                communication.Version = deviceFirmwareVer;
                // Создали дерево из устройства. Конечное оно или только начато
                res = new Device(null, communication, deviceName, additionalStatuses, null);

                // Считали облик устройства из Mx в соответствии с версией протокола
                var mxDevice = await GetMxDevice(_master, _slaveAddress, deviceProtocolVer, password, additionalStatuses, cancellationToken);
                // The name read from the register replaces whatever the deserialized tree held,
                // and ConstructDevice uses it as the device name.
                mxDevice.Name = deviceName;
                //Черпаем инфо по устройству для сервисов
                AnalystsFactory.GetDeviceFunctionAnalyst(deviceProtocolVer).ServiceAnalysys(mxDevice, communication, additionalStatuses);
                //Получаем анализатор опций
                var treeOptionAnalyst = AnalystsFactory.GetTreeOptionAnalist(deviceProtocolVer);
                //Отправляем на обработку облик
                foreach (var node in mxDevice.AllNodesFlatten)
                {
                    // Options must be set on every node before construction, because catalogues
                    // and parameters copy node.Options when they are built.
                    treeOptionAnalyst.SetNodeOptions(node, additionalStatuses);
                }

                // A new constructor for each call keeps its status field bound to this call's
                // list.
                var deviceConstructor = new DeviceConstructor();
                var resultDevice = deviceConstructor.ConstructDevice(mxDevice, communication, additionalStatuses, password);
                // Read Eeprom
                if (!await DeviceConstructor.ReadParametersValue(resultDevice.AllDeviceParameters, _master, _slaveAddress))
                {
                    // Failed value reads only add a warning, and the device is still returned. A
                    // connection error during the reads instead escapes to the IOException or
                    // InvalidOperationException handler below, and the placeholder res is
                    // returned.
                    additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, Properties.Resources.AdditionalInfoNoEeprom));
                }

                return resultDevice;
            }
            catch (VersionException ex)
            {
                // Wherever in the pipeline a VersionException arises, it is logged and reported as
                // an unsupported protocol version, and the placeholder device is returned.
                JalmenexLogging.LogErrorException(ownType, method, ex.Message, ex);
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Error, Properties.Resources.AdditionalInfoProtocolVersionNotSupported));
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                // A CryptographicException is reported with the password-required status at
                // critical level; only the text "password" is logged, not the exception.
                JalmenexLogging.LogInfoMessage(ownType, method, string.Empty, "password");
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Critical, Properties.Resources.AdditionalInfoPasswordRequired));
            }
            catch (TreeConstructingException ex)
            {
                // No status is added here. When this exception comes from GetMxDevice's fallback
                // read, that method has already added the no-program error before rethrowing.
                JalmenexLogging.LogErrorException(ownType, method, ex.Message, ex);
                JalmenexLogging.LogInfoMessage(ownType, method, communication.Address, Properties.Resources.LogConfigurationTreeConstructionError);
            }
            catch (ConvertingToConfigFormatException ex)
            {
                // ConstructDevice has already added the converting error status, so this handler
                // only logs.
                JalmenexLogging.LogErrorException(ownType, method, ex.Message, ex);
            }
            catch (System.IO.IOException ex)
            {
                // Connection failures from the identity reads, the file record reads or
                // ReadParametersValue end here as a disconnection error.
                JalmenexLogging.LogErrorException(ownType, method, ex.Message, ex);
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Error, Properties.Resources.DeviceDisconnectedError));
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException is reported the same way as an I/O failure.
                JalmenexLogging.LogErrorException(ownType, method, ex.Message, ex);
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Error, Properties.Resources.DeviceDisconnectedError));
            }
            catch (OperationCanceledException)
            {
                // A cancelled read reaches the caller as cancelled.
                throw;
            }
            catch (Exception ex)
            {
                // Anything not matched above is logged and reported as an unknown error, and the
                // method then returns res.
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Error, Properties.Resources.UnknownError));
                JalmenexLogging.LogErrorException(ownType, method, Properties.Resources.UnknownError, ex);
            }
            finally
            {
                // Runs on every exit, including the successful return and a rethrown cancellation,
                // so start, finish and elapsed time are always logged together.
                JalmenexLogging.LogMethodStartingFinished(ownType, method, string.Empty, false);
                stopWatch.Stop();
                JalmenexLogging.LogElapsedTime(ownType, method, stopWatch.Elapsed);
            }
        
            // Reached only after a handled exception: null if the identity reads failed, otherwise
            // the device without a catalogue.
            return res;
        }

        /// <summary>
        ///     Получение облика
        /// </summary>
        private async Task<MxProtocolDevice> GetMxDevice(ModbusMaster master, byte slaveAddress, string deviceProtocolVer, string password, List<AdditionalStatus> additionalStatuses, CancellationToken cancellationToken)
        {
            // Set when the first configuration record cannot be used, which triggers exactly one
            // attempt on the second record.
            var isCurrentPrgReadFailed = false;
            MxProtocolDevice mxDevice = null;
            const string method = "GetMxDevice";
            var ownType = GetType();

            try
            {
                // Record 0xFFF0 is tried first. Only SlaveException, TimeoutException and
                // TreeConstructingException lead to the fallback. Any other exception, such as a
                // CryptographicException or VersionException from ReadConfiguration, reaches the
                // caller without it.
                var res = await master.ReadFileRecordAsync(slaveAddress, 0xFFF0, cancellationToken);
                var treeSerializer = new DeviceSerializer(res, deviceProtocolVer, additionalStatuses);
                mxDevice = treeSerializer.ReadConfiguration(password);
            }
            catch (Modbus.SlaveException)
            {
                isCurrentPrgReadFailed = true;
                JalmenexLogging.LogInfoMessage(ownType, method, string.Empty, Properties.Resources.LogCurrentPrgDownloadError);
            }
            catch (TimeoutException)
            {
                isCurrentPrgReadFailed = true;
                JalmenexLogging.LogInfoMessage(ownType, method, string.Empty, Properties.Resources.LogCurrentPrgDownloadError);
            }
            catch (TreeConstructingException)
            {
                JalmenexLogging.LogInfoMessage(ownType, method, string.Empty, Properties.Resources.LogConfigurationTreeConstructionError);
                isCurrentPrgReadFailed = true;
                // Only a tree that fails to build is shown as a warning; a slave error or a
                // timeout is just logged before the fallback.
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Warning, Properties.Resources.AdditionalInfoNoCurrentPrg));
            }

            if (isCurrentPrgReadFailed)
            {
                try
                {
                    // Record 0xFFE0 is deserialized the same way, with the same protocol version
                    // and password.
                    var res = await master.ReadFileRecordAsync(slaveAddress, 0xFFE0, cancellationToken);
                    var treeSerializer = new DeviceSerializer(res, deviceProtocolVer, additionalStatuses);
                    mxDevice = treeSerializer.ReadConfiguration(password);
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // Password and version errors pass through unchanged so ReadConfigurationAsync
                    // can report them with their own statuses.
                    throw;
                }
                catch (VersionException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Any other failure, including cancellation and a second
                    // TreeConstructingException, adds the no-program error and is then rethrown.
                    additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Error, Properties.Resources.AdditionalInfoNoProgramOnDevice));
                    throw;
                }
            }

            // Holds the result from whichever record was read successfully first.
            return mxDevice;
        }

        /// <summary>
        ///     Чтение регистра строкового свойства
        /// </summary>
        /// <param name="master">
        ///     Драйвер устройства
        /// </param>
        /// <param name="address">
        ///     Адресс устройства
        /// </param>
        /// <param name="regStart">
        ///     Начало регистра
        /// </param>
        /// <param name="length">
        ///     Длина регистра
        /// </param>
        /// <returns>
        ///     Строку из регистра
        /// </returns>
        /// <exception cref="Exception">
        ///     При ошибке чтения
        /// </exception>
        public static async Task<string> GetStringFromRegister(ModbusMaster master, byte address, ushort regStart, ushort length)
        {
            try
            {
                // Reads length registers starting at regStart from the slave at address.
                var res = await master.ReadHoldingRegistersAsync(address, regStart, length);
                // Each 16-bit register is split with BitConverter.GetBytes, so byte order follows
                // the platform, low byte first on little-endian. Zero bytes are removed wherever
                // they occur, the rest is decoded as code page 1251, and trailing whitespace is
                // trimmed. Example: registers 0x4142 and 0x0043 give bytes 42 41 43 00, so the
                // result is "BAC".
                return Encoding.GetEncoding(1251).GetString(res.SelectMany(BitConverter.GetBytes).Where(b => b != 0).ToArray()).TrimEnd();
            }
            catch (Exception ex)
            {
                // Failures are logged with the start register and rethrown, so the caller's
                // handlers choose the status.
                JalmenexLogging.LogErrorException(typeof(DeviceModbusConnection), "GetStringFromRegister", regStart.ToString(), ex);
                throw;
            }
        }
        #endregion
    }
}
