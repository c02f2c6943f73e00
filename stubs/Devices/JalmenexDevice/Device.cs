// Stand-in for a device that speaks the Jalmenex protocol: answers reads and writes of its parameters.
using System;
using System.IO;
using System.Linq;
using System.Text;
using JallaDex.Message;
using JallaDex.Types;
using JallaDex.Utility;

namespace JalmenexDevice
{
    public class Device
    {
        public const byte UnknownName = 1;
        public const byte WrongDataSize = 2;
        public const byte WrongIndex = 3;

        private readonly int _address;
        private readonly AddressLengthType _addressLength;
        private readonly ParameterTable _table;
        private readonly object _sync = new object();

        public Device(int address, AddressLengthType addressLength, ParameterTable table)
        {
            _address = address;
            _addressLength = addressLength;
            _table = table;
        }

        /// <summary>
        /// Answers each frame read from the stream until the stream ends.
        /// </summary>
        public void Serve(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '#')
                    line.Clear();
                else if (b != '\r')
                    line.Append((char)b);
                else
                {
                    var reply = Answer(line.ToString());
                    line.Clear();
                    if (reply != null)
                        stream.Write(reply, 0, reply.Length);
                }
            }
        }

        /// <summary>
        /// Reply to one frame (without its markers), or null where a device keeps silent: a broken
        /// frame, a wrong CRC or another device's address.
        /// </summary>
        public byte[] Answer(string asciiFrame)
        {
            byte[] frame;
            try
            {
                frame = JalmenexUtility.AsciiToBytes(asciiFrame);
            }
            catch (FormatException)
            {
                return null;
            }
            if (frame.Length < 6 || JalmenexUtility.JalmenexCrc16(frame.Take(frame.Length - 2).ToArray()) != (frame[frame.Length - 2] << 8 | frame[frame.Length - 1]))
                return null;
            var address = _addressLength == AddressLengthType.Bits8 ? frame[0] : frame[0] << 3 | frame[1] >> 5;
            if (address != _address || (_addressLength == AddressLengthType.Bits8 && (frame[1] & 0xE0) != 0))
                return null;
            var read = (frame[1] & 16) != 0;
            var size = frame[1] & 15;
            var hash = (ushort)(frame[2] << 8 | frame[3]);
            lock (_sync)
            {
                var values = _table.ByHash(hash).ToList();
                if (values.Count == 0)
                    return Error(hash, UnknownName);
                var indexed = values[0].Index.HasValue;
                var field = frame.Skip(4).Take(size).ToArray();
                ushort? index = indexed && field.Length >= 2 ? (ushort)(field[field.Length - 2] << 8 | field[field.Length - 1]) : (ushort?)null;
                var value = values.FirstOrDefault(v => v.Index == index);
                if (value == null)
                    return Error(hash, WrongIndex);
                if (read)
                    return Frame(new ReadDataBlockResponse(_address, _addressLength, value.Name, value.Data, index), value.BadCrc);
                var data = indexed ? field.Take(field.Length - 2).ToArray() : field;
                if (data.Length != value.Data.Length)
                    return Error(hash, WrongDataSize);
                value.Data = data;
                return Frame(new WriteDataBlockResponse(_address, _addressLength, value.Name, data, index), value.BadCrc);
            }
        }

        private byte[] Error(ushort requestHash, byte code)
        {
            var response = new SlaveNetworkExceptionResponse(_address, _addressLength, string.Empty, code) { RequestParameterHash = requestHash };
            return Frame(response, false);
        }

        private static byte[] Frame(IJalmenexMessage message, bool badCrc)
        {
            var messageFrame = message.MessageFrame;
            var crc = JalmenexUtility.JalmenexCrc16(messageFrame);
            if (badCrc)
                crc ^= 0xFFFF;
            var ascii = Encoding.ASCII.GetString(JalmenexUtility.GetAsciiBytes(messageFrame)) + Encoding.ASCII.GetString(JalmenexUtility.GetAsciiBytes(crc));
            return Encoding.ASCII.GetBytes("#" + ascii + "\r");
        }
    }
}
