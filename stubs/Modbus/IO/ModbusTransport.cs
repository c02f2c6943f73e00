// Stand-in for the NModbus library surface used by CommonFileConfigurationCommunication, CommonMxCommunication and OPCNet: the request/reply transports (MBAP over TCP, RTU or ASCII over a serial port).
namespace Modbus.IO
{
    using System;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Sends one request to a slave and waits for its reply. Timeouts are in milliseconds.
    /// </summary>
    public abstract class ModbusTransport
    {
        public int ReadTimeout { get; set; } = 1000;

        public int WriteTimeout { get; set; } = 1000;

        /// <summary>
        /// Returns the reply PDU (function code first); an exception reply raises SlaveException,
        /// no reply in time raises TimeoutException, a broken frame or link raises IOException.
        /// </summary>
        internal async Task<byte[]> UnicastMessageAsync(byte slaveAddress, byte[] request, CancellationToken cancellationToken)
        {
            var response = await Task.Run(() => Exchange(slaveAddress, request), cancellationToken);
            if (response.Length < 2)
            {
                throw new IOException("Modbus reply too short.");
            }

            if (response[0] == (request[0] | 0x80))
            {
                throw new SlaveException(slaveAddress, request[0], response[1]);
            }

            if (response[0] != request[0])
            {
                throw new IOException(string.Format("Modbus reply has function {0}, request had {1}.", response[0], request[0]));
            }

            return response;
        }

        protected abstract byte[] Exchange(byte slaveAddress, byte[] request);
    }

    /// <summary>
    /// Modbus TCP: each PDU goes behind an MBAP header whose transaction id pairs request and reply.
    /// </summary>
    internal sealed class ModbusIpTransport : ModbusTransport
    {
        private readonly TcpClient _tcpClient;

        private ushort _transactionId;

        public ModbusIpTransport(TcpClient tcpClient)
        {
            _tcpClient = tcpClient;
        }

        protected override byte[] Exchange(byte slaveAddress, byte[] request)
        {
            var stream = _tcpClient.GetStream();
            stream.ReadTimeout = ReadTimeout;
            stream.WriteTimeout = WriteTimeout;
            _transactionId++;
            var frame = new byte[7 + request.Length];
            frame[0] = (byte)(_transactionId >> 8);
            frame[1] = (byte)_transactionId;
            frame[4] = (byte)((request.Length + 1) >> 8);
            frame[5] = (byte)(request.Length + 1);
            frame[6] = slaveAddress;
            request.CopyTo(frame, 7);
            try
            {
                stream.Write(frame, 0, frame.Length);
                while (true)
                {
                    var header = ReadExactly(stream, 7);
                    var length = (header[4] << 8) | header[5];
                    if (length < 2)
                    {
                        throw new IOException("Modbus TCP reply has no PDU.");
                    }

                    var pdu = ReadExactly(stream, length - 1);
                    // A late reply to an earlier, timed-out request is skipped.
                    if (header[0] == frame[0] && header[1] == frame[1])
                    {
                        return pdu;
                    }
                }
            }
            catch (IOException ex) when (ex.InnerException is SocketException { SocketErrorCode: SocketError.TimedOut })
            {
                throw new TimeoutException("No Modbus TCP reply in time.", ex);
            }
        }

        internal static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("Modbus TCP connection closed.");
                }

                read += n;
            }

            return buffer;
        }
    }

    /// <summary>
    /// A serial line framing over a port that the caller opened: the framing writes the request and reads the reply,
    /// which must come from the slave that was asked.
    /// </summary>
    internal abstract class ModbusSerialTransport : ModbusTransport
    {
        private readonly SerialPort _serialPort;

        protected ModbusSerialTransport(SerialPort serialPort)
        {
            _serialPort = serialPort;
        }

        protected override byte[] Exchange(byte slaveAddress, byte[] request)
        {
            _serialPort.ReadTimeout = ReadTimeout;
            _serialPort.WriteTimeout = WriteTimeout;
            var frame = Frame(slaveAddress, request);
            _serialPort.DiscardInBuffer();
            _serialPort.Write(frame, 0, frame.Length);
            var reply = ReadReply(_serialPort);
            if (reply[0] != slaveAddress)
            {
                throw new IOException(string.Format("Modbus reply from slave {0}, request went to {1}.", reply[0], slaveAddress));
            }

            return reply.AsSpan(1).ToArray();
        }

        /// <summary>
        /// The whole frame of the request to the slave.
        /// </summary>
        protected abstract byte[] Frame(byte slaveAddress, byte[] request);

        /// <summary>
        /// Reads the reply frame, checks it and returns the slave address and the PDU.
        /// </summary>
        protected abstract byte[] ReadReply(SerialPort serialPort);

        internal static void Read(SerialPort port, byte[] buffer, int offset, int count)
        {
            for (var read = 0; read < count;)
            {
                read += port.Read(buffer, offset + read, count - read);
            }
        }
    }

    /// <summary>
    /// Modbus RTU: slave address, PDU and CRC16 (low byte first).
    /// </summary>
    internal sealed class ModbusRtuTransport : ModbusSerialTransport
    {
        public ModbusRtuTransport(SerialPort serialPort) : base(serialPort)
        {
        }

        protected override byte[] Frame(byte slaveAddress, byte[] request)
        {
            return Encode(slaveAddress, request);
        }

        protected override byte[] ReadReply(SerialPort serialPort)
        {
            // Address, function and the byte after it tell how long the rest of the reply is.
            var head = new byte[3];
            Read(serialPort, head, 0, 3);
            int rest;
            if ((head[1] & 0x80) != 0)
            {
                rest = 2;
            }
            else if (head[1] == 15 || head[1] == 16)
            {
                rest = 5;
            }
            else
            {
                rest = head[2] + 2;
            }

            var reply = new byte[3 + rest];
            head.CopyTo(reply, 0);
            Read(serialPort, reply, 3, rest);
            var replyCrc = Crc16(reply, reply.Length - 2);
            if (reply[reply.Length - 2] != (byte)replyCrc || reply[reply.Length - 1] != (byte)(replyCrc >> 8))
            {
                throw new IOException("Modbus RTU reply has a wrong CRC.");
            }

            return reply.AsSpan(0, reply.Length - 2).ToArray();
        }

        internal static byte[] Encode(byte slaveAddress, byte[] pdu)
        {
            var frame = new byte[pdu.Length + 3];
            frame[0] = slaveAddress;
            pdu.CopyTo(frame, 1);
            var crc = Crc16(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
            return frame;
        }

        internal static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (var i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return crc;
        }
    }

    /// <summary>
    /// Modbus ASCII: ':', then slave address, PDU and LRC (the two's complement of their byte sum) in uppercase
    /// hex digits, then CR LF.
    /// </summary>
    internal sealed class ModbusAsciiTransport : ModbusSerialTransport
    {
        public ModbusAsciiTransport(SerialPort serialPort) : base(serialPort)
        {
        }

        protected override byte[] Frame(byte slaveAddress, byte[] request)
        {
            return Encode(slaveAddress, request);
        }

        protected override byte[] ReadReply(SerialPort serialPort)
        {
            return ReadMessage(serialPort);
        }

        internal static byte[] Encode(byte slaveAddress, byte[] pdu)
        {
            var message = new byte[pdu.Length + 2];
            message[0] = slaveAddress;
            pdu.CopyTo(message, 1);
            message[message.Length - 1] = (byte)-message.Sum(b => b);
            return Encoding.ASCII.GetBytes(":" + Convert.ToHexString(message) + "\r\n");
        }

        /// <summary>
        /// Reads one frame and returns its slave address and PDU. What comes before a ':' is skipped, so a ':' starts
        /// the frame anew; a frame that is not hex digit pairs ended by CR LF, or has a wrong LRC, raises IOException.
        /// </summary>
        internal static byte[] ReadMessage(SerialPort serialPort)
        {
            var text = new StringBuilder();
            while (serialPort.ReadByte() != ':')
            {
            }

            for (int c; (c = serialPort.ReadByte()) != '\n';)
            {
                if (c == ':')
                {
                    text.Clear();
                }
                else
                {
                    text.Append((char)c);
                }
            }

            var hex = text.ToString().TrimEnd('\r');
            if (hex.Length != text.Length - 1 || hex.Length < 6 || hex.Length % 2 != 0 || !hex.All(char.IsAsciiHexDigitUpper))
            {
                throw new IOException("Malformed Modbus ASCII frame.");
            }

            var message = Convert.FromHexString(hex);
            if ((byte)message.Sum(b => b) != 0)
            {
                throw new IOException("Modbus ASCII frame has a wrong LRC.");
            }

            return message.AsSpan(0, message.Length - 1).ToArray();
        }
    }
}
