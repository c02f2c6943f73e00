/*
 * Adds a Data property stored in the shared impl; the impl rejects arrays longer than
 * MaxDataFieldSize and ignores null.
 */
using JallaDex.Types;

namespace JallaDex.Message
{
    public abstract class AbstractJalmenexMessageWithData : AbstractJalmenexMessage
    {
        internal AbstractJalmenexMessageWithData() { }

        internal AbstractJalmenexMessageWithData(int address, AddressLengthType addressLength, ushort parameterHash, RemoteRequestFlagType remoteRequestFlag)
            : base(address, addressLength, parameterHash, remoteRequestFlag)
        { }

        /// <summary>
        /// Содержимое поля данных.
        /// </summary>
        public byte[] Data
        {
            get { return MessageImpl.Data; }
            set { MessageImpl.Data = value; }
        }
    }
}
