// Stand-in for the NModbus library surface used by CommonMxCommunication: whole-file read and write over the file record functions (20, 21).
namespace Modbus.Extensions.Enron
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    using Modbus.Device;

    /// <summary>
    /// A file is addressed by its file number; its records are its registers, record n holding bytes 2n and 2n+1.
    /// The caller hands in and gets back the file bytes as they are stored (the MX files are already encrypted).
    /// </summary>
    public static class FileRecordExtensions
    {
        private const byte ReadFileRecord = 20;
        private const byte WriteFileRecord = 21;
        private const byte ReferenceType = 6;

        /// <summary>
        /// Most registers one read reply holds within the 253-byte PDU.
        /// </summary>
        private const int ReadChunk = 124;

        /// <summary>
        /// Most registers one write request holds within the 253-byte PDU.
        /// </summary>
        private const int WriteChunk = 122;

        /// <summary>
        /// Reads the whole file: chunk after chunk until the slave returns fewer records than asked, which marks
        /// the end of the file. A file the slave does not have gives its exception reply as SlaveException.
        /// </summary>
        public static async Task<byte[]> ReadFileRecordAsync(this ModbusMaster master, byte slaveAddress, ushort fileNumber, CancellationToken cancellationToken = default)
        {
            var file = new List<byte>();
            for (var record = 0; record <= ushort.MaxValue; record += ReadChunk)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var count = Math.Min(ReadChunk, ushort.MaxValue + 1 - record);
                var request = new byte[9];
                request[0] = ReadFileRecord;
                request[1] = 7;
                request[2] = ReferenceType;
                ModbusMaster.SetUInt16(request, 3, fileNumber);
                ModbusMaster.SetUInt16(request, 5, record);
                ModbusMaster.SetUInt16(request, 7, count);
                var response = await master.Transport.UnicastMessageAsync(slaveAddress, request, cancellationToken);

                // Function, data length, sub-response length, reference type, then the records.
                var dataLength = response.Length - 4;
                if (response.Length < 4 || response[1] != response.Length - 2 || response[2] != dataLength + 1 || response[3] != ReferenceType
                    || dataLength % 2 != 0 || dataLength > count * 2)
                {
                    throw new IOException("Malformed Modbus read file record reply.");
                }

                file.AddRange(response.AsSpan(4).ToArray());
                if (dataLength < count * 2)
                {
                    break;
                }
            }

            return file.ToArray();
        }

        /// <summary>
        /// Writes the whole file from record 0 on in chunks (an odd length is padded with a zero byte), reporting
        /// after each chunk the percentage written. The slave starts the file anew with the write of record 0.
        /// </summary>
        public static async Task WriteCryptedFileAsync(this ModbusMaster master, byte slaveAddress, ushort fileNumber, byte[] data, CancellationToken cancellationToken = default, Action<int> progress = null)
        {
            var registers = (data.Length + 1) / 2;
            if (registers > ushort.MaxValue + 1)
            {
                throw new ArgumentException("The file is longer than the file records can address.", nameof(data));
            }

            for (var record = 0; record < registers; record += WriteChunk)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var count = Math.Min(WriteChunk, registers - record);
                var request = new byte[9 + count * 2];
                request[0] = WriteFileRecord;
                request[1] = (byte)(7 + count * 2);
                request[2] = ReferenceType;
                ModbusMaster.SetUInt16(request, 3, fileNumber);
                ModbusMaster.SetUInt16(request, 5, record);
                ModbusMaster.SetUInt16(request, 7, count);
                Array.Copy(data, record * 2, request, 9, Math.Min(count * 2, data.Length - record * 2));
                var response = await master.Transport.UnicastMessageAsync(slaveAddress, request, cancellationToken);

                // The reply echoes the request.
                if (!response.AsSpan().SequenceEqual(request))
                {
                    throw new IOException("Modbus write file record reply does not echo the request.");
                }

                progress?.Invoke((record + count) * 100 / registers);
            }
        }
    }
}
