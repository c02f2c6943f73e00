// Stand-in for an MX device over Modbus TCP or a Modbus RTU or ASCII device on a serial line: a Modbus slave serving registers and files from a folder.
namespace ModbusDevice
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using Modbus.IO;

    /// <summary>
    /// ModbusDevice tcp &lt;port&gt; &lt;folder&gt; | serial &lt;portName&gt; &lt;folder&gt; | ascii &lt;portName&gt; &lt;folder&gt;
    /// | mx &lt;folder&gt; [password] (serial is RTU; the last writes the sample MX device folder, see MxSample).
    /// The folder holds registers.txt (lines "unit N", or "coil|discrete|holding|input ADDRESS VALUE..." giving
    /// consecutive addresses; numbers decimal or 0x hex; '#' starts a comment) and files XXXX.bin named by the
    /// file number in four hex digits. Writes are kept: registers as lines appended to registers.txt, files in place.
    /// </summary>
    public static class Program
    {
        private static readonly Dictionary<string, Dictionary<int, ushort>> Tables = new Dictionary<string, Dictionary<int, ushort>>
        {
            { "coil", new Dictionary<int, ushort>() },
            { "discrete", new Dictionary<int, ushort>() },
            { "holding", new Dictionary<int, ushort>() },
            { "input", new Dictionary<int, ushort>() }
        };

        private static readonly object Sync = new object();

        private static string _folder;

        /// <summary>
        /// The only unit id answered; with no "unit" line every unit id is answered.
        /// </summary>
        private static int? _unit;

        public static int Main(string[] args)
        {
            if (args.Length >= 2 && args.Length <= 3 && args[0] == "mx")
            {
                MxSample.Write(args[1], args.Length == 3 ? args[2] : string.Empty);
                return 0;
            }

            if (args.Length != 3 || (args[0] != "tcp" && args[0] != "serial" && args[0] != "ascii"))
            {
                Console.Error.WriteLine("usage: ModbusDevice tcp <port> <folder> | serial <portName> <folder> | ascii <portName> <folder> | mx <folder> [password]");
                return 2;
            }

            _folder = args[2];
            var registersPath = Path.Combine(_folder, "registers.txt");
            if (File.Exists(registersPath))
            {
                foreach (var line in File.ReadAllLines(registersPath))
                {
                    var parts = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 2 && parts[0] == "unit")
                    {
                        _unit = ParseNumber(parts[1]);
                    }
                    else if (parts.Length >= 3)
                    {
                        var start = ParseNumber(parts[1]);
                        for (var i = 2; i < parts.Length; i++)
                        {
                            Tables[parts[0]][start + i - 2] = (ushort)ParseNumber(parts[i]);
                        }
                    }
                }
            }

            if (args[0] == "tcp")
            {
                ServeTcp(int.Parse(args[1]));
            }
            else
            {
                ServeSerial(args[1], args[0] == "ascii");
            }

            return 0;
        }

        private static int ParseNumber(string text)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.Parse(text.Substring(2), NumberStyles.HexNumber)
                : int.Parse(text, CultureInfo.InvariantCulture);
        }

        private static void ServeTcp(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on {0}", listener.LocalEndpoint);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => ServeTcpClient(client)) { IsBackground = true }.Start();
            }
        }

        private static void ServeTcpClient(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        var header = ModbusIpTransport.ReadExactly(stream, 7);
                        var pdu = ModbusIpTransport.ReadExactly(stream, ((header[4] << 8) | header[5]) - 1);
                        var reply = Handle(header[6], pdu);
                        if (reply == null)
                        {
                            continue;
                        }

                        var frame = new byte[7 + reply.Length];
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((reply.Length + 1) >> 8);
                        frame[5] = (byte)(reply.Length + 1);
                        frame[6] = header[6];
                        reply.CopyTo(frame, 7);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// RTU or ASCII: each request read is answered in the same framing.
        /// </summary>
        private static void ServeSerial(string portName, bool ascii)
        {
            // The port keeps the SerialPort defaults of 9600 baud, 8 data bits, no parity and one
            // stop bit, while the Modbus serial line standard makes even parity the default for
            // both RTU and ASCII.
            using (var port = new SerialPort(portName))
            {
                port.Open();
                Console.WriteLine("listening on {0}", portName);
                while (true)
                {
                    port.ReadTimeout = SerialPort.InfiniteTimeout;
                    byte[] request;
                    try
                    {
                        request = ascii ? ModbusAsciiTransport.ReadMessage(port) : ReadRtuRequest(port);
                    }
                    catch (IOException) when (ascii)
                    {
                        // A malformed ASCII frame is dropped.
                        continue;
                    }

                    var reply = request == null ? null : Handle(request[0], request.Skip(1).ToArray());
                    if (reply == null)
                    {
                        continue;
                    }

                    var frame = ascii ? ModbusAsciiTransport.Encode(request[0], reply) : ModbusRtuTransport.Encode(request[0], reply);
                    port.Write(frame, 0, frame.Length);
                }
            }
        }

        /// <summary>
        /// RTU: the function code tells the request's length; a frame with a wrong CRC or an unknown
        /// function is dropped (null) with whatever follows it on the line. Returns the unit id and PDU.
        /// </summary>
        private static byte[] ReadRtuRequest(SerialPort port)
        {
            var buffer = new byte[260];
            var length = 2;
            ModbusRtuTransport.Read(port, buffer, 0, 1);
            // The rest of the frame is read with a 100 ms timeout, and its length is taken from
            // the function code; standard Modbus RTU instead ends a frame after 3.5 character
            // times of silence. A timeout drops the frame here.
            port.ReadTimeout = 100;
            try
            {
                ModbusRtuTransport.Read(port, buffer, 1, 1);
                switch (buffer[1])
                {
                    case 1: case 2: case 3: case 4: case 5: case 6:
                        length = 8;
                        break;
                    case 15: case 16:
                        ModbusRtuTransport.Read(port, buffer, 2, 5);
                        length = 7 + 2 + buffer[6];
                        break;
                    case 20: case 21:
                        ModbusRtuTransport.Read(port, buffer, 2, 1);
                        length = 3 + 2 + buffer[2];
                        break;
                    default:
                        Thread.Sleep(100);
                        port.DiscardInBuffer();
                        return null;
                }

                var have = buffer[1] == 15 || buffer[1] == 16 ? 7 : buffer[1] >= 20 ? 3 : 2;
                ModbusRtuTransport.Read(port, buffer, have, length - have);
            }
            catch (TimeoutException)
            {
                return null;
            }

            var crc = ModbusRtuTransport.Crc16(buffer, length - 2);
            if (buffer[length - 2] != (byte)crc || buffer[length - 1] != (byte)(crc >> 8))
            {
                Thread.Sleep(100);
                port.DiscardInBuffer();
                return null;
            }

            return buffer.Take(length - 2).ToArray();
        }

        /// <summary>
        /// Answers one request PDU with a reply PDU, or null for another unit id (no reply).
        /// </summary>
        private static byte[] Handle(byte unit, byte[] pdu)
        {
            if (_unit.HasValue && _unit.Value != unit)
            {
                return null;
            }

            lock (Sync)
            {
                try
                {
                    return Answer(pdu);
                }
                catch (ModbusError error)
                {
                    return new[] { (byte)(pdu[0] | 0x80), error.Code };
                }
                catch (Exception ex) when (ex is IndexOutOfRangeException || ex is ArgumentException)
                {
                    return new[] { (byte)(pdu[0] | 0x80), (byte)3 };
                }
            }
        }

        private static byte[] Answer(byte[] pdu)
        {
            switch (pdu[0])
            {
                // Read quantities are not checked against zero or against the standard's limits of
                // 2000 coils or inputs and 125 registers, which a Modbus device answers with
                // exception 3. Here any quantity whose addresses are all given is answered, and a
                // quantity of zero gives a reply with no data.
                case 1:
                case 2:
                {
                    var values = Get(pdu[0] == 1 ? "coil" : "discrete", Word(pdu, 1), Word(pdu, 3));
                    var reply = new byte[2 + (values.Length + 7) / 8];
                    reply[0] = pdu[0];
                    reply[1] = (byte)(reply.Length - 2);
                    for (var i = 0; i < values.Length; i++)
                    {
                        reply[2 + i / 8] |= (byte)(values[i] != 0 ? 1 << (i % 8) : 0);
                    }

                    return reply;
                }
                case 3:
                case 4:
                {
                    var values = Get(pdu[0] == 3 ? "holding" : "input", Word(pdu, 1), Word(pdu, 3));
                    var reply = new byte[2 + values.Length * 2];
                    reply[0] = pdu[0];
                    reply[1] = (byte)(values.Length * 2);
                    for (var i = 0; i < values.Length; i++)
                    {
                        reply[2 + i * 2] = (byte)(values[i] >> 8);
                        reply[3 + i * 2] = (byte)values[i];
                    }

                    return reply;
                }
                case 15:
                case 16:
                {
                    var start = Word(pdu, 1);
                    // Write quantities are not held to the standard's limits of 1968 coils or 123
                    // registers. The byte count in pdu[5] is not compared with the quantity
                    // either. Only a PDU too short for the quantity fails, and Handle turns that
                    // into exception 3.
                    var values = Enumerable.Range(0, Word(pdu, 3))
                        .Select(i => pdu[0] == 15 ? (ushort)((pdu[6 + i / 8] >> (i % 8)) & 1) : (ushort)Word(pdu, 6 + i * 2))
                        .ToArray();
                    var table = pdu[0] == 15 ? "coil" : "holding";
                    Get(table, start, values.Length);
                    for (var i = 0; i < values.Length; i++)
                    {
                        Tables[table][start + i] = values[i];
                    }

                    File.AppendAllText(Path.Combine(_folder, "registers.txt"), string.Format("{0} {1} {2}{3}", table, start, string.Join(" ", values), Environment.NewLine));
                    return pdu.Take(5).ToArray();
                }
                case 20:
                {
                    var reply = new List<byte> { 20, 0 };
                    for (var offset = 2; offset < 2 + pdu[1]; offset += 7)
                    {
                        var path = FilePath(pdu, offset);
                        if (!File.Exists(path))
                        {
                            throw new ModbusError(2);
                        }

                        var file = File.ReadAllBytes(path);
                        // Any record number is taken here and in function 21, and so is file
                        // number 0. The standard allows only records 0 to 9999 (0x270F) and files
                        // 1 to 0xFFFF, and answers any other number with exception 2.
                        var start = Word(pdu, offset + 3) * 2;
                        if (start > file.Length)
                        {
                            throw new ModbusError(2);
                        }

                        // A record past the end of the file is not sent, so a short reply marks the end.
                        var data = file.Skip(start).Take(Word(pdu, offset + 5) * 2).ToList();
                        if (data.Count % 2 != 0)
                        {
                            data.Add(0);
                        }

                        reply.Add((byte)(data.Count + 1));
                        reply.Add(6);
                        reply.AddRange(data);
                    }

                    reply[1] = (byte)(reply.Count - 2);
                    return reply.ToArray();
                }
                case 21:
                {
                    for (var offset = 2; offset < 2 + pdu[1];)
                    {
                        var start = Word(pdu, offset + 3) * 2;
                        var length = Word(pdu, offset + 5) * 2;
                        var path = FilePath(pdu, offset);
                        // Writing record 0 starts the file anew; later records go on from what is there.
                        var file = start == 0 || !File.Exists(path) ? new byte[0] : File.ReadAllBytes(path);
                        if (start > file.Length)
                        {
                            throw new ModbusError(2);
                        }

                        using (var stream = new FileStream(path, start == 0 ? FileMode.Create : FileMode.Open))
                        {
                            stream.Position = start;
                            stream.Write(pdu, offset + 7, length);
                        }

                        offset += 7 + length;
                    }

                    return pdu;
                }
                default:
                    throw new ModbusError(1);
            }
        }

        private static string FilePath(byte[] pdu, int offset)
        {
            if (pdu[offset] != 6)
            {
                throw new ModbusError(2);
            }

            return Path.Combine(_folder, Word(pdu, offset + 1).ToString("X4") + ".bin");
        }

        private static int Word(byte[] pdu, int offset)
        {
            return (pdu[offset] << 8) | pdu[offset + 1];
        }

        /// <summary>
        /// Values of consecutive addresses; an address the folder does not give is an illegal data address.
        /// </summary>
        private static ushort[] Get(string table, int start, int count)
        {
            var values = new ushort[count];
            for (var i = 0; i < count; i++)
            {
                if (!Tables[table].TryGetValue(start + i, out values[i]))
                {
                    throw new ModbusError(2);
                }
            }

            return values;
        }

        private sealed class ModbusError : Exception
        {
            public ModbusError(byte code)
            {
                Code = code;
            }

            public byte Code { get; }
        }
    }
}
