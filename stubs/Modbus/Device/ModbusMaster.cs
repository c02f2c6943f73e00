// Stand-in for the NModbus library surface used by CommonFileConfigurationCommunication, CommonMxCommunication and OPCNet: the Modbus master and its coil, input and register functions.
namespace Modbus.Device
{
    using System;
    using System.IO;
    using System.IO.Ports;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;

    using Modbus.IO;

    /// <summary>
    /// Modbus master; every call is one request and its reply over the Transport.
    /// </summary>
    public abstract class ModbusMaster
    {
        private protected ModbusMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        public ModbusTransport Transport { get; }

        /// <summary>
        /// Unlike NModbus, this stub does not check numberOfPoints. NModbus throws
        /// ArgumentException for a count outside 1 to 2000 here, and outside 1 to 125 in the
        /// register reads.
        /// </summary>
        public Task<bool[]> ReadCoilsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBitsAsync(1, slaveAddress, startAddress, numberOfPoints);
        }

        public Task<bool[]> ReadInputsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBitsAsync(2, slaveAddress, startAddress, numberOfPoints);
        }

        public Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegistersAsync(3, slaveAddress, startAddress, numberOfPoints);
        }

        public Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegistersAsync(4, slaveAddress, startAddress, numberOfPoints);
        }

        /// <summary>
        /// Unlike NModbus, this stub does not check data. NModbus rejects null or empty data, more
        /// than 1968 coils here, and more than 123 registers in WriteMultipleRegistersAsync.
        /// </summary>
        public async Task WriteMultipleCoilsAsync(byte slaveAddress, ushort startAddress, bool[] data)
        {
            var byteCount = (data.Length + 7) / 8;
            var request = new byte[6 + byteCount];
            request[0] = 15;
            SetUInt16(request, 1, startAddress);
            SetUInt16(request, 3, (ushort)data.Length);
            request[5] = (byte)byteCount;
            for (var i = 0; i < data.Length; i++)
            {
                if (data[i])
                {
                    request[6 + i / 8] |= (byte)(1 << (i % 8));
                }
            }

            await Transport.UnicastMessageAsync(slaveAddress, request, CancellationToken.None);
        }

        public async Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            var request = new byte[6 + data.Length * 2];
            request[0] = 16;
            SetUInt16(request, 1, startAddress);
            SetUInt16(request, 3, (ushort)data.Length);
            request[5] = (byte)(data.Length * 2);
            for (var i = 0; i < data.Length; i++)
            {
                SetUInt16(request, 6 + i * 2, data[i]);
            }

            await Transport.UnicastMessageAsync(slaveAddress, request, CancellationToken.None);
        }

        internal static void SetUInt16(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)value;
        }

        private async Task<bool[]> ReadBitsAsync(byte function, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            var response = await ReadAsync(function, slaveAddress, startAddress, numberOfPoints, (numberOfPoints + 7) / 8);
            var result = new bool[numberOfPoints];
            for (var i = 0; i < numberOfPoints; i++)
            {
                result[i] = (response[2 + i / 8] & (1 << (i % 8))) != 0;
            }

            return result;
        }

        private async Task<ushort[]> ReadRegistersAsync(byte function, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            var response = await ReadAsync(function, slaveAddress, startAddress, numberOfPoints, numberOfPoints * 2);
            var result = new ushort[numberOfPoints];
            for (var i = 0; i < numberOfPoints; i++)
            {
                result[i] = (ushort)((response[2 + i * 2] << 8) | response[3 + i * 2]);
            }

            return result;
        }

        private async Task<byte[]> ReadAsync(byte function, byte slaveAddress, ushort startAddress, ushort numberOfPoints, int byteCount)
        {
            var request = new byte[5];
            request[0] = function;
            SetUInt16(request, 1, startAddress);
            SetUInt16(request, 3, numberOfPoints);
            var response = await Transport.UnicastMessageAsync(slaveAddress, request, CancellationToken.None);
            if (response[1] != byteCount || response.Length != 2 + byteCount)
            {
                throw new IOException(string.Format("Modbus reply holds {0} data bytes, {1} expected.", response.Length - 2, byteCount));
            }

            return response;
        }
    }

    /// <summary>
    /// Modbus TCP master over a connected TcpClient.
    /// </summary>
    public class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            return new ModbusIpMaster(new ModbusIpTransport(tcpClient));
        }
    }

    /// <summary>
    /// Modbus RTU or ASCII master over an open SerialPort.
    /// </summary>
    public class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            return new ModbusSerialMaster(new ModbusRtuTransport(serialPort));
        }

        public static ModbusSerialMaster CreateAscii(SerialPort serialPort)
        {
            return new ModbusSerialMaster(new ModbusAsciiTransport(serialPort));
        }
    }
}
