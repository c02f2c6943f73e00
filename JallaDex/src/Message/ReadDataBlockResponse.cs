/*
 * Represents a reply that carries a parameter's data, optionally followed by an element index. The
 * constructor builds an outgoing reply from a parameter name and computes DataFieldSize from the
 * data and index. InitializeUnique splits a received frame's data field into data and index.
 */
using System;
using System.Linq;
using JallaDex.Properties;
using JallaDex.Types;
using JallaDex.Utility;

namespace JallaDex.Message
{
    public class ReadDataBlockResponse : AbstractJalmenexMessageWithData, IJalmenexMessage
    {
        private string _parameterName;

        public ReadDataBlockResponse()
        { }

        /// <summary>
        /// DataFieldSize counts the two index bytes plus the data. An index with 5 data bytes gives
        /// 7, and the total may not exceed MaxDataFieldSize.
        /// </summary>
        public ReadDataBlockResponse(int address, AddressLengthType addressLength, string parameterName, byte[] data, ushort? parameterIndex = null)
            : base(address, addressLength, JalmenexUtility.GetParmameterNameHash(parameterName), RemoteRequestFlagType.WriteRequestOrResponse)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            _parameterName = parameterName;
            if (parameterIndex != null)
            {
                DataFieldSize += 2;
                ParameterIndex = parameterIndex;
            }
            if ((data.Length + DataFieldSize) > Jalmenex.MaxDataFieldSize)
                throw new ArgumentException(string.Format(Resources.FormatException_DataFieldOutOfRange, Jalmenex.MaxDataFieldSize));
            DataFieldSize += data.Length;
            Data = data;
        }

        /// <summary>
        ///     Индекс параметра (для параметров не поддержающих массивные операции).
        /// </summary>
        public ushort? ParameterIndex
        {
            get { return MessageImpl.ParameterIndex; }
            set { MessageImpl.ParameterIndex = value; }
        }

        public string ParameterName
        {
            get { return _parameterName; }
            set
            {
                _parameterName = value;
                // Setting the name also recomputes the hash; a parsed reply has only the hash, so
                // its name stays null.
                ParameterHash = JalmenexUtility.GetParmameterNameHash(value);
            }
        }

        public override int MinimumFrameSize => Jalmenex.MinFrameSize;

        public override string ToString()
        {
            return string.Format(Resources.ToStringReadDataBlockResponse, string.Format("{0}{1}", ParameterName, ParameterIndex != null ? string.Concat(" [", ParameterIndex.Value, "]") : string.Empty), Data.Length);
        }

        protected override void InitializeUnique(bool indexed, byte[] frame)
        {
            // The frame must hold at least MinimumFrameSize + DataFieldSize bytes.
            if (frame.Length < MinimumFrameSize + DataFieldSize)
                throw new FormatException(Resources.FormatException_InsufficientlFrameSize);
            if (indexed)
            {
                // When indexed, the last two bytes of the data field hold the index. With
                // DataFieldSize 5, data is bytes 4..6 and the index is bytes 7..8.
                ParameterIndex = BitConverter.ToUInt16((frame.Skip(4 + DataFieldSize - 2).Take(2)).Reverse().ToArray(), 0);
                Data = frame.Skip(4).Take(DataFieldSize - 2).ToArray();
            }
            else
                Data = frame.Skip(4).Take(DataFieldSize).ToArray();
        }
    }
}
