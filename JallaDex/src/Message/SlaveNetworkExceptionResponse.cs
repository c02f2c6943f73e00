/*
 * Represents the reply a device sends instead of a normal one to report a network error. It is
 * recognised by the NErrHash parameter hash and carries an error code byte. It may also carry the
 * hash of the parameter the request named. The transport turns it into a SlaveNetworkException,
 * and ToString supplies the error text.
 */
using System;
using System.Linq;
using JallaDex.Properties;
using JallaDex.Types;
using JallaDex.Utility;

namespace JallaDex.Message
{
    public class SlaveNetworkExceptionResponse : AbstractJalmenexMessage, IJalmenexMessage
    {
        private string _parameterName;

        public override int MinimumFrameSize => 7;

        public SlaveNetworkExceptionResponse()
        {
        }

        public SlaveNetworkExceptionResponse(int address, AddressLengthType addressLength, string parameterName, byte errorCode)
            : base(address, addressLength, Jalmenex.NErrHash, RemoteRequestFlagType.WriteRequestOrResponse)
        {
            NetworkErrorCode = errorCode;
            _parameterName = parameterName;
            RequestParameterHash = JalmenexUtility.GetParmameterNameHash(parameterName);
            // The data field holds the error code byte plus the two request hash bytes.
            DataFieldSize = 3;
        }

        /// <summary>
        /// Код внутренней сетевой ошибки устройства.
        /// </summary>
        public byte NetworkErrorCode
        {
            // Reading this before a code is set throws, since the nullable has no value.
            get { return MessageImpl.NetworkErrorCode.Value; }
            set { MessageImpl.NetworkErrorCode = value; }
        }

        /// <summary>
        /// Переписанный хэш параметра в пакете ответа о сетевой ошибке (для запроса 0x233).
        /// </summary>
        public ushort? RequestParameterHash
        {
            get { return MessageImpl.RequestParameterHash; }
            set { MessageImpl.RequestParameterHash = value; }
        }

        public override string ToString()
        {
            // The key is built from the decimal code, for example code 5 gives IoError_5; a
            // missing or empty text falls back to IoError_Unknown.
            var result = Extensions.GetResource(string.Format("IoError_{0}", NetworkErrorCode));
            if (String.IsNullOrEmpty(result))
                result = Resources.IoError_Unknown;
            return result;
        }

        protected override void InitializeUnique(bool indexed, byte[] frame)
        {
            if (ParameterHash != Jalmenex.NErrHash)
                throw new FormatException(Resources.FormatException_NErrHashInvalid);
            NetworkErrorCode = frame[4];
            // The request hash is read only when the frame is exactly two bytes longer than
            // MinimumFrameSize; otherwise it stays null.
            if (frame.Length == MinimumFrameSize + 2)
                RequestParameterHash = BitConverter.ToUInt16((frame.Skip(5).Take(2)).Reverse().ToArray(), 0);
        }

    }
}
