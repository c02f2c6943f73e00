/*
 * Reads and sets a device's clock and time zone over Modbus holding registers. The constructor
 * takes register addresses and byte sizes from four fixed child nodes. Every public call borrows
 * the shared Modbus master from MxDeviceCommunication, runs one exchange and releases it in
 * finally, turning InvalidOperationException and IOException into DeviceOfflineException. Time
 * crosses the wire as UTC: writes convert local wall time to UTC, and reads convert back with the
 * zone read from the device.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.ExtensionMethods;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using Modbus.Device;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// Fields marked DataMember are persisted with the service; IsReference makes the serializer
    /// write this service by reference, so several holders of one instance stay one object.
    /// </summary>
    [DataContract(IsReference = true)]
    public class TimeService : ITimeService, ICommunicationRequiredService
    {        
        [DataMember]
        private MxDeviceCommunication _mxDeviceCommunication;

        /// <summary>
        /// Fixed order of the time node's children (read time, write time, trigger, time zone); the
        /// constructor indexes Children by these.
        /// </summary>
        private const int TimeReadNodeContainerPosition = 0;
        private const int TimeWriteNodeContainerPosition = 1;
        private const int TriggerNodeContainerPosition = 2;
        private const int TimeZoneNodeContainerPosition = 3;

        /// <summary>
        /// Sizes are in bytes, two per Modbus register when reading.
        /// </summary>
        [DataMember]
        private int _timeWriteValueSize;
        [DataMember]
        private int _timeReadValueSize;
        [DataMember]
        private int _timeZoneValueSize;

        [DataMember]
        private readonly ushort _timeReadAddress;
        [DataMember]
        private readonly ushort _timeWriteAddress;
        [DataMember]
        private readonly ushort _timeZoneAddress;
        [DataMember]
        private readonly ushort _triggerAddress;

        public MxDeviceCommunication Communication
        {
            get { return _mxDeviceCommunication; }
            set { _mxDeviceCommunication = value; }
        }

        public TimeService(MxDeviceCommunication mxDeviceCommunication, Node node)
        {
            _mxDeviceCommunication = mxDeviceCommunication;

            // The node must have at least four children; the trigger gets no size because only
            // single registers are written to it.
            _timeWriteAddress = GetRegister(node.Children[TimeWriteNodeContainerPosition]);
            _timeWriteValueSize = (int)node.Children[TimeWriteNodeContainerPosition].Property.ValueSize;

            _timeReadAddress = GetRegister(node.Children[TimeReadNodeContainerPosition]);
            _timeReadValueSize = (int)node.Children[TimeReadNodeContainerPosition].Property.ValueSize;

            _triggerAddress = GetRegister(node.Children[TriggerNodeContainerPosition]);

            _timeZoneAddress = GetRegister(node.Children[TimeZoneNodeContainerPosition]);
            _timeZoneValueSize = (int)node.Children[TimeZoneNodeContainerPosition].Property.ValueSize;
        }

        /// <summary>
        /// Takes the first ModbusRegister modificator and decodes its raw value with an unsigned
        /// converter of the modificator's size; a null Value gives address 0.
        /// </summary>
        private static ushort GetRegister(Node node)
        {
            var modificator = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.ModbusRegister);

            return modificator.Value == null ? (ushort) 0 : Convert.ToUInt16(new UnsignedModbusConverter(modificator.Size).Convert(modificator.Value));
        }

        public bool CanSyncTimeZone { get { return true; } }

        public async Task<DeviceTimeInfo> GetTimeInfo()
        {
            try
            {
                try
                {
                    // Release runs in finally, so the master is handed back whether the read
                    // succeeds or throws.
                    ModbusMaster master = await _mxDeviceCommunication.GetModbusMaster();
                    return await GetDeviceTimeInfo(master, _mxDeviceCommunication.ModbusAddress);
                }
                finally
                {
                    _mxDeviceCommunication.ReleaseModbusMaster();
                }
            }
            catch (InvalidOperationException ex)
            {
                // Both transport failures are reported as the device at this address being
                // offline, keeping the original as the inner exception.
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
            catch (System.IO.IOException ex)
            {
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
        }

        /// <summary>
        /// Follows the same borrow, release and offline mapping as GetTimeInfo.
        /// </summary>
        public async Task SetTime(DeviceTimeInfo deviceTimeInfo)
        {
            try
            {
                try
                {
                    ModbusMaster master = await _mxDeviceCommunication.GetModbusMaster();
                    await SyncDevice(master, _mxDeviceCommunication.ModbusAddress, deviceTimeInfo);
                }
                finally
                {
                    _mxDeviceCommunication.ReleaseModbusMaster();
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
            catch (System.IO.IOException ex)
            {
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
        }

        public string Name { get { return "TimeService"; } }

        /// <summary>
        /// Reads the time-zone registers without borrowing or releasing the master; the caller
        /// supplies it.
        /// </summary>
        internal async Task<TimeZoneInfo> GetTimeZoneShift(ModbusMaster master, byte slaveAddress)
        {
            var timeZoneConverter = new TimeZoneConverter(2);

            var readResult = await master.ReadHoldingRegistersAsync(slaveAddress, _timeZoneAddress, (ushort)(_timeZoneValueSize/2));

            return (TimeZoneInfo) timeZoneConverter.Convert(readResult.FromModbusUshorts());
        }

        private async Task SyncDevice(ModbusMaster master, byte slaveAddress, DeviceTimeInfo deviceTimeInfo)
        {
            //Обновляем часы (записываем вторую часть)
            await master.WriteMultipleRegistersAsync(slaveAddress, _triggerAddress, new ushort[] { 0x0000 });

            //Обновляем часы (записываем первую часть)
            await master.WriteMultipleRegistersAsync(slaveAddress, _triggerAddress, new ushort[] { 0x0000 });

            // Marking the time Unspecified makes ConvertTimeToUtc read it as wall time in the
            // given zone rather than rejecting a Local value. Three seconds are added first, so
            // 12:00:00 in a UTC+3 zone is written as 09:00:03 UTC.
            var timeInfo = DateTime.SpecifyKind(deviceTimeInfo.DateTime, DateTimeKind.Unspecified);
            var toConvert = TimeZoneInfo.ConvertTimeToUtc(timeInfo.AddSeconds(3), deviceTimeInfo.TimeZone);
            // The UTC time is encoded into _timeWriteValueSize bytes and sent as 16-bit registers.
            byte[] bufferTime = new DateTimeConveter(_timeWriteValueSize).ConvertBack(toConvert);
            await master.WriteMultipleRegistersAsync(slaveAddress, _timeWriteAddress, bufferTime.ToModbusUshorts());

            //Записываем часовой пояс
            byte[] bufferTimeZone = new TimeZoneConverter(_timeZoneValueSize).ConvertBack(deviceTimeInfo.TimeZone);
            await master.WriteMultipleRegistersAsync(slaveAddress, _timeZoneAddress, bufferTimeZone.ToModbusUshorts());

            //Ждем 1000 мс
            await Task.Delay(1000);

            //Обновляем часы
            await master.WriteMultipleRegistersAsync(slaveAddress, _triggerAddress, new ushort[] { 0x0001 });
        }

        private async Task<DeviceTimeInfo> GetDeviceTimeInfo(ModbusMaster master, byte slaveAddress)
        {
            var converter = new DateTimeConveter(_timeReadValueSize);
            // The register count is half the byte size, with at least one register: size 4 reads 2
            // registers, and size 1 reads 1.
            var count = (ushort)(_timeReadValueSize > 1 ? _timeReadValueSize/2 : 1);

            //Получаем текущее время
            var result = await master.ReadHoldingRegistersAsync(slaveAddress, _timeReadAddress, count);

            var convResult = (DateTime)converter.Convert(result.FromModbusUshorts());
            var tZConverter = new TimeZoneConverter(_timeZoneValueSize);
            var tZCount = (ushort)(_timeZoneValueSize > 1 ? _timeZoneValueSize / 2 : 1);

            //Получаем текущий часовой пояс
            var resultTz = await master.ReadHoldingRegistersAsync(slaveAddress, _timeZoneAddress, tZCount);

            var tzResult = (TimeZoneInfo) tZConverter.Convert(resultTz.FromModbusUshorts());

            // Device time is taken as UTC and shifted into the zone the device reports, the
            // reverse of SyncDevice.
            convResult = TimeZoneInfo.ConvertTimeFromUtc(convResult, tzResult);

            return new DeviceTimeInfo(convResult, tzResult);
        }
    }
}
