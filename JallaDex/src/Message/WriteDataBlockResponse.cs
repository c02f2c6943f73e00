/*
 * Models a slave's reply to a write, with the same layout as the write request: a parameter-name
 * hash, data bytes and an optional two-byte array index, inside a data field capped at the
 * protocol maximum. It is the type a write request's ValidateResponse accepts. InitializeUnique
 * splits a received frame back into Data and the index.
 */
namespace JallaDex.Message
{
    using System;
    using System.Linq;
    using JallaDex.Types;
    using JallaDex.Utility;

    using Properties;

    public class WriteDataBlockResponse : AbstractJalmenexMessageWithData, IJalmenexMessage
    {
        private string _parameterName;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public WriteDataBlockResponse() { }

        /// <summary>
        /// Конструктор для создания блока параметров ответа на запись:
        /// Адрес, Длина адреса, Имя параметра, Массив данных, Индекс массива, если требуется.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="addressLength"></param>
        /// <param name="parameterName">Имя параметра</param>
        /// <param name="data">Массив из 15 байт для записи в slave-устройство</param>
        /// <param name="parameterIndex">Представляет ответ на запись параметра в массив</param>
        public WriteDataBlockResponse(int address, AddressLengthType addressLength, string parameterName, byte[] data, ushort? parameterIndex = null)
            : base(address,
                    addressLength,
                    parameterName.GetParmameterNameHash(), 
                    RemoteRequestFlagType.WriteRequestOrResponse)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            if (parameterIndex.HasValue)
            {
                // Two index bytes count toward the field before the data is added.
                DataFieldSize = 2;
                ParameterIndex = parameterIndex;
            }

            // Unlike the request, overflow here throws FormatException; for example, an indexed
            // 14-byte block gives 16 and fails.
            if ((data.Length + DataFieldSize) > Jalmenex.MaxDataFieldSize)
                throw new FormatException(String.Format(Resources.FormatException_DataFieldOutOfRange, Jalmenex.MaxDataFieldSize));

            _parameterName = parameterName;
            Data = data;
            // An indexed 5-byte block ends with DataFieldSize 7.
            DataFieldSize += data.Length;
        }
        /// <summary>
        /// Имя параметра
        /// </summary>
        public string ParameterName
        {
            get { return _parameterName; }
            set
            {
                _parameterName = value;
                // Recomputes ParameterHash so it matches the new name.
                ParameterHash = value.GetParmameterNameHash();
            }
        }

        /// <summary>
        /// Minimal size of message frame 
        /// </summary>
        public override int MinimumFrameSize { get { return Jalmenex.MinFrameSize; } }

        public override string ToString()
        {
            // Shows the name, the index in brackets when present, and the data byte count.
            return String.Format(Resources.ToStringWriteDataBlockResponse,
                String.Format("{0}{1}", ParameterName, ParameterIndex.HasValue ? " [" + ParameterIndex.Value + "]" : String.Empty),
                Data.Length);
        }

        protected override void InitializeUnique(bool indexed, byte[] frame)
        {
            // DataFieldSize must already be known, and a size of 7 requires a frame of at least 13
            // bytes.
            if (frame.Length < MinimumFrameSize + DataFieldSize)
                throw new FormatException(Resources.FormatException_InsufficientlFrameSize);

            if (indexed)
            {
                const int headerSize = 4;

                // The index comes from the field's last two bytes, with their order reversed
                // before BitConverter; for size 7 these are bytes 9 and 10.
                ParameterIndex = BitConverter.ToUInt16(
                       frame.Skip(headerSize + DataFieldSize - 2).Take(2).Reverse().ToArray(), 0);
                // Data is bytes 4 to 8, which is the field without the index.
                Data = frame.Skip(headerSize).Take(DataFieldSize - 2).ToArray();
                return;
            }

            // Without an index, every field byte after the four-byte header is data.
            Data = frame.Skip(4).Take(DataFieldSize).ToArray();
        }
    }
}
