/*
 * Holds the fields of one message and converts them to and from bytes. DataBlock and MessageFrame
 * serialize the current fields on every read. Initialize parses the address, flags, size and hash
 * from a received frame. Multi-byte values are written and read high byte first. The CRC is not
 * part of MessageFrame; the transport adds it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JallaDex.Types;
using JallaDex.Properties;

namespace JallaDex.Message
{
    internal class JalmenexMessageImpl
    {
        #region Constructors
        public JalmenexMessageImpl()
        {
        }

        public JalmenexMessageImpl(int address, AddressLengthType addressLength, ushort parameterHash, RemoteRequestFlagType remoteRequestFlag)
        {
            ParameterHash = parameterHash;
            Address = address;
            AddressLength = addressLength;
            RemoteRequestFlag = remoteRequestFlag;
        }

        #endregion Constructors

        #region Message props
        public int Address { get; set; }
        public AddressLengthType AddressLength { get; set; }
        public RemoteRequestFlagType RemoteRequestFlag { get; set; }
        public ushort ParameterHash { get; set; }
        public ushort? ParameterIndex { get; set; }
        /// <summary>
        /// Переписанный хэш параметра в пакете ответа о сетевой ошибке (для запроса 0x233).
        /// </summary>
        public ushort? RequestParameterHash { get; set; }

        /// <summary>
        /// Размер поля данных пакета. Вычисляется при иницилизации .
        /// </summary>
        public int DataFieldSize { get; set; }

        /// <summary>
        /// Временная метка датчика.
        /// </summary>
        public ushort? TimeStamp { get; set; }

        /// <summary>
        /// Код внутренней сетевой ошибки устройства.
        /// </summary>
        public byte? NetworkErrorCode { get; set; }

        /// <summary>
        /// The setter below ignores null, so assigning null keeps the previous value.
        /// </summary>
        public byte[] _data;
        /// <summary>
        /// Содержимое поля данных.
        /// </summary>
        public byte[] Data
        {
            get { return _data; }
            set
            {
                if (value != null)
                {
                    if (value.Length > Jalmenex.MaxDataFieldSize)
                        throw new ArgumentException(string.Format(Resources.FormatException_DataFieldOutOfRange, Jalmenex.MaxDataFieldSize));
                    _data = value;
                }
            }
        }

        /// <summary>
        /// Блок данных.
        /// </summary>
        public byte[] DataBlock
        {
            get
            {
                var dataList = new List<byte>();
                // DataBlock order is hash, data, index, error code, request hash, time stamp; each
                // optional part is added only when set.
                dataList.AddRange(BitConverter.GetBytes(ParameterHash).Reverse());
                if (Data != null)
                    dataList.AddRange(Data);
                if (ParameterIndex != null)
                {
                    dataList.AddRange(BitConverter.GetBytes(ParameterIndex.Value).Reverse());
                }
                if (NetworkErrorCode != null)
                {
                    dataList.Add(NetworkErrorCode.Value);
                }
                if (RequestParameterHash != null)
                    dataList.AddRange(BitConverter.GetBytes(RequestParameterHash.Value).Reverse());
                if (TimeStamp != null)
                    dataList.AddRange(BitConverter.GetBytes(TimeStamp.Value).Reverse());
                // 15 is the largest data field the 4-bit size field in the header can hold; the
                // two hash bytes are not part of that field.
                if (dataList.Count - 2 > Jalmenex.MaxDataFieldSize)
                {
                    throw new FormatException(string.Format(Resources.FormatException_DataFieldOutOfRange, Jalmenex.MaxDataFieldSize));
                }
                return dataList.ToArray();
            }
        }

        public byte[] MessageFrame
        {
            get
            {
                var dataBlock = DataBlock;
                using (var ms = new MemoryStream(2 + dataBlock.Length))
                {
                    // Header bits: 7..5 hold the low three address bits (11-bit mode only), bit 4
                    // is the read-request flag, bits 3..0 are DataFieldSize.
                    byte header = 0;
                    if (AddressLength == AddressLengthType.Bits8)
                    {
                        // An address above 255 loses its high bits in this cast.
                        ms.WriteByte((byte)Address);
                    }
                    else
                    {
                        // Example: address 683 (0x2AB) gives first byte 683 >> 3 = 85 (0x55). Then
                        // 683 & 7 = 3 is shifted to 0x60 in the header.
                        var highest8Bits = (byte)(Address >> 3);
                        ms.WriteByte(highest8Bits);
                        var lowest3Bits = (byte)((Address & 7) << 5);
                        header = (byte)(header | lowest3Bits);
                    }
                    if (RemoteRequestFlag == RemoteRequestFlagType.ReadRequest)
                        header |= 1 << 4;
                    // Only the low four bits of DataFieldSize are kept; 17 would be sent as 1.
                    header = (byte)(header | (DataFieldSize & 15));
                    ms.WriteByte(header);
                    ms.Write(dataBlock, 0, dataBlock.Length);
                    return ms.ToArray();
                }
            }
        }
        #endregion Message props

        #region Initialize
        public void Initialize(AddressLengthType addressLength, byte[] frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            if (frame.Length < Jalmenex.MinFrameSize)
                throw new FormatException(string.Format(Resources.FormatException_MinFrameSize, Jalmenex.MinFrameSize));

            if (addressLength == AddressLengthType.Bits8)
            {
                Address = frame[0];
            }
            else
            {
                // Reverses MessageFrame: bytes 0x55, 0x63 give (85 << 3) | 3 = 683, bit 4 clear (a
                // write or response) and DataFieldSize 3.
                Address = (frame[0] << 3) | (frame[1] >> 5);
            }
            AddressLength = addressLength;
            RemoteRequestFlag = (frame[1] & 16) == 0 ? RemoteRequestFlagType.WriteRequestOrResponse : RemoteRequestFlagType.ReadRequest;
            DataFieldSize = frame[1] & 15;
            ParameterHash = BitConverter.ToUInt16((frame.Skip(2).Take(2)).Reverse().ToArray(), 0);
            // The frame length must be exactly MinFrameSize + DataFieldSize; extra or missing
            // bytes are rejected.
            if (frame.Length - Jalmenex.MinFrameSize != DataFieldSize)
                throw new FormatException(Resources.FormatException_DataFieldSize);
        }
        #endregion initialize
    }
}
