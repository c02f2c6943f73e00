namespace JallaDex.Message
{
    using System;
    using System.IO;
    using System.Linq;
    using static System.String;
    using JallaDex.Types;
    using JallaDex.Utility;
    using Properties;

    /// <summary>
    /// Read request for one named parameter, optionally one array element; it carries no data
    /// block, only the optional two-byte index.
    /// </summary>
    public class ReadDataBlockRequest : AbstractJalmenexMessage, IJalmenexMessageRequest
    {
        private string _parameterName;

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public ReadDataBlockRequest() { }

        /// <summary>
        /// Конструктор для создания запроса блока параметров c параметрами:
        /// адрес, длина адреса,  имя параметра, который необходимо послать, индекс массива, если требуется.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="addressLength"></param>
        /// <param name="parameterName">Имя параметра</param>
        /// <param name="parameterIndex">Представляет запрос на чтение параметра из массива</param>
        public ReadDataBlockRequest(int address, AddressLengthType addressLength, string parameterName, ushort? parameterIndex = null)
            : base(address, addressLength, parameterName.GetParmameterNameHash(), RemoteRequestFlagType.ReadRequest)
        {
            if (parameterIndex.HasValue)
            {
                // An indexed read sends just the two index bytes as its data field, so the size is
                // 2 rather than 0.
                DataFieldSize = 2;
                ParameterIndex = parameterIndex;
            }

            _parameterName = parameterName;
        }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public string ParameterName
        {
            get { return _parameterName; }
            set
            {
                // The hash is what goes on the wire, so it must be recomputed whenever the name
                // changes, or the frame would address the old parameter.
                _parameterName = value;
                ParameterHash = value.GetParmameterNameHash();
            }
        }

        /// <summary>
        /// Индекс первого элемента в блоке данных,
        /// на который накладывается запись/чтение.
        /// </summary>
        public ushort? ParameterIndex
        {
            get { return MessageImpl.ParameterIndex; }
            set { MessageImpl.ParameterIndex = value; }
        }

        public override string ToString()
        {
            return Format(Resources.ToStringReadDataBlockRequest
                , Format("{0}{1}", ParameterName, ParameterIndex.HasValue ? " [" + ParameterIndex.Value + "]" : Empty));
        }

        /// <summary>
        /// Проверяет ответ на соответствие требованиям запроса.
        /// Используется, например, при возможные ошибки при пересылке кадров между адаптерами
        /// </summary>
        /// <param name="response">Ответ от slave-устройства</param>
        public void ValidateResponse(IJalmenexMessage response)
        {
            var resp = response as ReadDataBlockResponse;
            if (resp == null)
                throw new ArgumentException("Argument should be of type ReadDataBlockResponse.", "response");

            // A device answers a read with the write/response flag, so a reply still carrying the
            // read flag is rejected.
            if (resp.RemoteRequestFlag != RemoteRequestFlagType.WriteRequestOrResponse)
                throw new IOException(Resources.IOException_ResponseRemouteRequestFlagInvalid);

            if (resp.ParameterHash != ParameterHash)
                throw new IOException(Format(Resources.IOException_ResponseUnexpectedParameterHash, ParameterHash, resp.ParameterHash));

            // Nullable comparison: an unindexed request accepts only a reply with no index, and an
            // indexed one only the same index.
            if (resp.ParameterIndex != ParameterIndex)
                throw new IOException(Format(Resources.IOException_ResponseUnexpectedParameterIndex, ParameterIndex, resp.ParameterIndex));
        }

        protected override void InitializeUnique(bool indexed, byte[] frame)
        {
            // Only an indexed read has a data field, and it is exactly the two index bytes.
            if (DataFieldSize == 2)
            {
                // The field starts after the four header bytes.
                const int headerSize = 4;
                // The index is sent high byte first; reversing the two bytes lets BitConverter
                // read it on a little-endian machine, e.g. bytes 0x01 0x02 give index 258.
                ParameterIndex = BitConverter.ToUInt16(frame.Skip(headerSize).Take(2).Reverse().ToArray(), 0);
            }
        }

        public override int MinimumFrameSize { get { return Jalmenex.MinFrameSize; } }
    }
}
