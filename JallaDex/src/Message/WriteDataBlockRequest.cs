/*
 * Models a request that writes a data block to a named parameter on a slave device, carrying the
 * hash of the name. The data field counts the data bytes, plus two index bytes when an array index
 * is given, and is capped at the protocol maximum. InitializeUnique rebuilds Data and the index
 * from a received frame. ValidateResponse checks that a reply is a write response echoing this
 * request's flag, hash and index.
 */
namespace JallaDex.Message
{
    using System;
    using System.IO;
    using System.Linq;
    using JallaDex.Types;
    using JallaDex.Utility;

    using Properties;

    using static System.String;

    public class WriteDataBlockRequest : AbstractJalmenexMessageWithData, IJalmenexMessageRequest
    {
        private string _parameterName;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public WriteDataBlockRequest() { }

        /// <summary>
        /// Конструктор для запроса на запись блока параметров с параметрами:
        /// Адрес, Длина адреса, Имя параметра, Массив данных, Индекс массива, если требуется.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="addressLength"></param>
        /// <param name="parameterName">Имя параметра</param>
        /// <param name="data">Массив из 15 байт для записи в slave-устройство</param>
        /// <param name="parameterIndex">Представляет запрос на запись параметра в массив</param>
        public WriteDataBlockRequest(int address, AddressLengthType addressLength, string parameterName, byte[] data, ushort? parameterIndex = null)
            : base(address, addressLength, parameterName.GetParmameterNameHash(), RemoteRequestFlagType.WriteRequestOrResponse)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            if (parameterIndex.HasValue)
            {
                // The index takes two bytes of the data field, so the size starts at 2.
                DataFieldSize = 2;
                ParameterIndex = parameterIndex;
            }

            // With an index, 13 data bytes give 15 and pass, while 14 give 16 and throw.
            if ((data.Length + DataFieldSize) > Jalmenex.MaxDataFieldSize)
                throw new ArgumentException(Format(Resources.FormatException_DataFieldOutOfRange, Jalmenex.MaxDataFieldSize));

            _parameterName = parameterName;
            Data = data;
            // An indexed 10-byte write ends with DataFieldSize 12.
            DataFieldSize += data.Length;
        }

        public override int MinimumFrameSize { get { return Jalmenex.MinFrameSize; } }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public string ParameterName
        {
            get { return _parameterName; }
            set
            {
                _parameterName = value;
                // Keeps ParameterHash in step with the name.
                ParameterHash = value.GetParmameterNameHash();
            }
        }

        public override string ToString()
        {
            return Format(Resources.ToStringWriteDataBlockRequest, Format("{0}{1}", ParameterName, ParameterIndex.HasValue ? " [" + ParameterIndex.Value + "]" : Empty), Data.Length);
        }

        /// <summary>
        /// Проверяет ответ на соответствие требованиям запроса.
        /// Используется, например, если есть ошибки при пересылке кадров между адаптерами
        /// </summary>
        /// <param name="response">Ответ от slave-устройства</param>
        public void ValidateResponse(IJalmenexMessage response)
        {
            // A null or other message type throws ArgumentException, not IOException.
            var resp = response as WriteDataBlockResponse;
            if (resp == null)
                throw new ArgumentException("Argument should be of type WriteDataBlockResponse.", "response");

            if (resp.RemoteRequestFlag != RemoteRequestFlagType.WriteRequestOrResponse)
                throw new IOException(Resources.IOException_ResponseRemouteRequestFlagInvalid);

            if (resp.ParameterHash != ParameterHash)
                throw new IOException(Format(Resources.IOException_ResponseUnexpectedParameterHash, ParameterHash, resp.ParameterHash));

            // This is a nullable comparison, so an indexed request with an unindexed reply also
            // throws.
            if (resp.ParameterIndex != ParameterIndex)
                throw new IOException(Format(Resources.IOException_ResponseUnexpectedParameterIndex, ParameterIndex, resp.ParameterIndex));
        }

        protected override void InitializeUnique(bool indexed, byte[] frame)
        {
            // DataFieldSize must already be set, and a size of 12 needs a frame of at least 18
            // bytes.
            if (frame.Length < MinimumFrameSize + DataFieldSize)
                throw new FormatException(Resources.FormatException_InsufficientlFrameSize);

            if (indexed)
            {
                const int headerSize = 4;
                // The index is the field's last two bytes, reversed before BitConverter so the
                // first is most significant on a little-endian host; for size 12 these are bytes
                // 14 and 15.
                ParameterIndex = BitConverter.ToUInt16(frame.Skip(headerSize + DataFieldSize - 2).Take(2).Reverse().ToArray(), 0);
                // Data excludes the index, so it is bytes 4 to 13 in that example.
                Data = frame.Skip(headerSize).Take(DataFieldSize - 2).ToArray();
                return;
            }
            // Without an index, the whole field after the four-byte header is data.
            Data = frame.Skip(4).Take(DataFieldSize).ToArray();
        }
    }
}
