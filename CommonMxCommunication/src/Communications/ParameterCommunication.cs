using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.ExtensionMethods;
using CommonMxCommunication.Interfaces;
using Configurer.CommonObjects.CommunicationClasses;
using Modbus.Device;

namespace CommonMxCommunication.Communications
{
    /// <summary>
    /// Where a parameter's value lies in the MX device: holding registers from ModbusRegistry on, read with
    /// function 3 and written with function 16, the first register holding the lowest bytes. A parameter with no
    /// register is held only in the device's program.
    /// </summary>
    [DataContract]
    public class ParameterCommunication : IParametersCommunication
    {
        /// <summary>
        /// The node's place in the device's program, by which the device names the parameter.
        /// </summary>
        [DataMember]
        public int Index { get; private set; }

        [DataMember]
        public ushort? ModbusRegistry { get; private set; }

        /// <summary>
        /// Length of the value in bytes.
        /// </summary>
        [DataMember]
        public int ValueLength { get; private set; }

        [DataMember]
        public ValueTypes Type { get; private set; }

        [DataMember]
        public IModbusValueConverter Converter { get; private set; }

        /// <summary>
        /// valueLength is the node's value size: bytes, but bits for an enum.
        /// </summary>
        public ParameterCommunication(int index, ushort? modbusRegistry, int valueLength, ValueTypes type, IModbusValueConverter converter)
        {
            Index = index;
            ModbusRegistry = modbusRegistry;
            ValueLength = type == ValueTypes.Enum ? (valueLength + 7) / 8 : valueLength;
            Type = type;
            Converter = converter;
        }

        public int WordsLength => (ValueLength + 1) / 2;

        public string DataType => Converter?.ValueType ?? Type.ToString();

        /// <summary>
        /// The value in the device, built on the old value; with no register the old value stays.
        /// </summary>
        public async Task<object> ReadRegistry(ModbusMaster master, byte slaveAddress, object oldValue)
        {
            if (ModbusRegistry == null)
            {
                return oldValue;
            }

            var registers = await master.ReadHoldingRegistersAsync(slaveAddress, ModbusRegistry.Value, (ushort)WordsLength);
            return Converter.Update(registers.FromModbusUshorts().Take(ValueLength).ToArray(), oldValue);
        }

        public async Task WriteRegistry(ModbusMaster master, byte slaveAddress, object value)
        {
            if (ModbusRegistry == null)
            {
                throw new NotSupportedException();
            }

            await master.WriteMultipleRegistersAsync(slaveAddress, ModbusRegistry.Value, Converter.ConvertBack(value).ToModbusUshorts());
        }

        public override bool Equals(object obj)
        {
            return obj is ParameterCommunication other && other.Index == Index && other.ModbusRegistry == ModbusRegistry
                   && other.ValueLength == ValueLength && other.Type == Type;
        }

        public override int GetHashCode()
        {
            return (Index * 397) ^ (ModbusRegistry ?? -1);
        }

        public override string ToString()
        {
            return $"{ModbusRegistry} {DataType}";
        }
    }
}
