// Stand-in data: a sample MX device folder (identity and value registers, program, status and archive files), its
// files encrypted with CommonMxCommunication's own CryptoHelper.
namespace ModbusDevice
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using CommonMxCommunication.Helpers;

    /// <summary>
    /// The device "MX210", factory number 1234567, protocol version 1. Its program holds the tree
    /// Settings (Setpoint float at register 100, writable, 0..100 °C; Mode unsigned hex at 102; Address IP at 104;
    /// Name string of 16 bytes at 110, writable), Clock (time read and written at 200, apply at 202, time zone
    /// minutes at 203) and Archive. The nodes are numbered by their place in the node area: Setpoint 6, Mode 10.
    /// </summary>
    public static class MxSample
    {
        public static readonly DateTime Time = new DateTime(2024, 1, 15, 8, 30, 0);

        private static readonly DateTime BaseDate = new DateTime(2000, 1, 1);

        private static readonly Encoding Cp1251;

        static MxSample()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Cp1251 = Encoding.GetEncoding(1251);
        }

        /// <summary>
        /// Writes the folder; its files are encrypted with the password (none when empty).
        /// </summary>
        public static void Write(string folder, string password)
        {
            Directory.CreateDirectory(folder);
            var registers = new List<string>
            {
                Text(0xF000, "MX210"),
                Text(0xF010, "1.0.7"),
                Text(0xF084, "1234567"),
                Text(0xF030, "1"),
                Holding(100, BitConverter.GetBytes(21.5f)),
                Holding(102, BitConverter.GetBytes((ushort)0xA5)),
                Holding(104, new byte[] { 10, 0, 168, 192 }),
                Holding(110, Encoding.ASCII.GetBytes("Boiler").Concat(new byte[10]).ToArray()),
                Holding(200, BitConverter.GetBytes(Seconds(Time))),
                Holding(202, new byte[4])
            };
            File.WriteAllLines(Path.Combine(folder, "registers.txt"), registers);

            Save(folder, 0xFFF0, Program(), password);
            Save(folder, 0x0001, Encoding.UTF8.GetBytes(string.Join("\n",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                "Device name;MX210 Котельная;1",
                "Software version;1.0.7;1",
                "Time;" + Seconds(Time).ToString("X8") + ";1",
                "6;41AC0000;1",
                "A;00A5;0")), password);
            Save(folder, 0x4000, new byte[8], password);
            Save(folder, 0x1000, Encoding.ASCII.GetBytes(Seconds(Time).ToString("X8") + ";6;41AC0000;1\n"), password);
            Save(folder, 0x1001, Encoding.ASCII.GetBytes(Seconds(Time.AddMinutes(1)).ToString("X8") + ";6;41B00000;0\n"), password);
        }

        private static uint Seconds(DateTime time)
        {
            return (uint)(time - BaseDate).TotalSeconds;
        }

        private static string Text(int register, string text)
        {
            return Holding(register, Cp1251.GetBytes(text).Concat(new byte[32 - text.Length]).ToArray());
        }

        /// <summary>
        /// The bytes as registers, the first register holding the first two bytes, low byte first.
        /// </summary>
        private static string Holding(int register, byte[] bytes)
        {
            var values = Enumerable.Range(0, bytes.Length / 2).Select(i => bytes[2 * i] | (bytes[2 * i + 1] << 8));
            return string.Format("holding {0} {1}", register, string.Join(" ", values));
        }

        private static void Save(string folder, int fileNumber, byte[] plain, string password)
        {
            File.WriteAllBytes(Path.Combine(folder, fileNumber.ToString("X4") + ".bin"), CryptoHelper.Encrypt(plain, password));
        }

        /// <summary>
        /// Plain program: 12-byte head with the CRC of the rest at 8, the container count at 16, then the
        /// containers (id, size, body): 2 the storage container, 400 and 4352 telling Modbus TCP.
        /// </summary>
        private static byte[] Program()
        {
            var storage = StorageContainer();
            var body = new List<byte>();
            body.AddRange(new byte[4]);
            body.AddRange(BitConverter.GetBytes(3));
            body.AddRange(storage);
            foreach (var id in new[] { 400, 4352 })
            {
                body.AddRange(BitConverter.GetBytes(id));
                body.AddRange(BitConverter.GetBytes(8));
            }

            var crc = CrcGenerator.Compute(0xEDB88320u, uint.MaxValue, body.ToArray());
            return new byte[8].Concat(BitConverter.GetBytes(crc)).Concat(body).ToArray();
        }

        /// <summary>
        /// Storage container: id and size, empty property, string and stream areas before the header at 40, the
        /// 68-byte header (version 1 at 2 and 3, node offset at 12, string offset at 16, every size one byte),
        /// then the property, node, descriptor and string areas, each led by its 16-bit length.
        /// </summary>
        private static byte[] StorageContainer()
        {
            // Properties: type in the low nibble, size in the high one (bit 0x10 of the second byte: readable);
            // folders carry their kind (30 clock, 32 archive).
            var properties = new byte[][]
            {
                new byte[] { 1, 0, 0, 0 }, new byte[] { 30, 0, 0, 0 }, new byte[] { 32, 0, 0, 0 },
                new byte[] { 0x42, 0x10, 0, 0 }, new byte[] { 0x20, 0x10, 0, 0 }, new byte[] { 0x05, 0x11, 0, 0 },
                new byte[] { 0x40, 0x10, 0, 0 }, new byte[] { 0x46, 0x10, 0, 0 }, new byte[] { 0x21, 0x10, 0, 0 }
            };
            var descriptors = new List<byte[]>();
            var nodes = new List<byte>();

            // A node: property (0x80 marks a folder), value, descriptor; 0xFF closes it.
            void Open(int property, string name, params byte[] modificators)
            {
                descriptors.Add(new byte[] { 0x81, (byte)name.Length }.Concat(Encoding.ASCII.GetBytes(name)).Concat(modificators).ToArray());
                nodes.AddRange(new[] { (byte)property, (byte)0, (byte)(descriptors.Count - 1) });
            }

            void Close() => nodes.Add(0xFF);

            void Value(int property, string name, int register, bool writable, params byte[] modificators)
            {
                Open(property, name, new byte[] { 0x00, (byte)(writable ? 0x04 : 0x02), 0x03, (byte)register, (byte)(register >> 8) }.Concat(modificators).ToArray());
                Close();
            }

            Open(0x80, "MX210");
            Open(0x80, "Settings");
            Value(3, "Setpoint", 100, true, new byte[] { 0x0A, 0, 0, 0x07 }.Concat(BitConverter.GetBytes(0f)).Concat(new byte[] { 0x08 }).Concat(BitConverter.GetBytes(100f)).ToArray());
            Value(4, "Mode", 102, false, 0x09, 1);
            Value(5, "Name", 110, true);
            Value(6, "Address", 104, false, 0x09, 4);
            Close();
            Open(0x81, "Clock");
            Value(7, "Time", 200, false);
            Value(7, "Time setting", 200, false);
            Value(4, "Apply", 202, false);
            Value(8, "Time zone", 203, false);
            Close();
            Open(0x82, "Archive");
            Close();
            Close();

            var strings = Cp1251.GetBytes("°C\0");
            var propertyArea = properties.SelectMany(p => p).ToArray();
            var descriptorArea = descriptors.SelectMany(d => new[] { (byte)d.Length }.Concat(d)).ToArray();
            var nodeOffset = 68 + 2 + propertyArea.Length;
            var stringOffset = nodeOffset + 2 + nodes.Count + 2 + descriptorArea.Length;

            var header = new byte[68];
            header[2] = 1;
            header[3] = 1;
            BitConverter.GetBytes(nodeOffset).CopyTo(header, 12);
            BitConverter.GetBytes(stringOffset).CopyTo(header, 16);

            var container = new List<byte>(new byte[40]);
            container.AddRange(header);
            foreach (var area in new[] { propertyArea, nodes.ToArray(), descriptorArea, strings })
            {
                container.AddRange(BitConverter.GetBytes((short)area.Length));
                container.AddRange(area);
            }

            var result = container.ToArray();
            BitConverter.GetBytes(2).CopyTo(result, 0);
            BitConverter.GetBytes(result.Length).CopyTo(result, 4);
            return result;
        }
    }
}
