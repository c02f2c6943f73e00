/*
 * Forms the base of every message type. All header and data fields live in one
 * JalmenexMessageImpl, which builds the outgoing frame and parses the common header. Initialize
 * checks the frame against the subclass's MinimumFrameSize, lets the impl read the shared header,
 * then calls InitializeUnique for the type's own fields. TransportFrame holds the on-wire bytes
 * and is set by the transport.
 */
using JallaDex.Types;
using JallaDex.Properties;


namespace JallaDex.Message
{
    /// <summary>
    /// Public face of a message that delegates every field to one JalmenexMessageImpl.
    /// </summary>
    public abstract class AbstractJalmenexMessage
    {
        internal AbstractJalmenexMessage() { _messageImpl = new JalmenexMessageImpl(); }

        internal AbstractJalmenexMessage(int address, AddressLengthType addressLength, ushort parameterHash, RemoteRequestFlagType remoteRequestFlag)
        {
            _messageImpl = new JalmenexMessageImpl(address, addressLength, parameterHash, remoteRequestFlag);
        }

        public ushort ParameterHash { get { return MessageImpl.ParameterHash; } set { MessageImpl.ParameterHash = value; } }
        public ushort? ParameterIndex { get { return MessageImpl.ParameterIndex; } set { MessageImpl.ParameterIndex = value; } }
        public int Address { get { return MessageImpl.Address; } set { MessageImpl.Address = value; } }
        public AddressLengthType AddressLength { get { return MessageImpl.AddressLength; } set { MessageImpl.AddressLength = value; } }
        public RemoteRequestFlagType RemoteRequestFlag { get { return MessageImpl.RemoteRequestFlag; } set { MessageImpl.RemoteRequestFlag = value; } }

        public int DataFieldSize { get { return _messageImpl.DataFieldSize; } set { _messageImpl.DataFieldSize = value; } }
        /// <summary>
        /// The frame is rebuilt from the current fields on each read, so later field changes show
        /// up in it.
        /// </summary>
        public byte[] MessageFrame { get { return _messageImpl.MessageFrame; } }
        public virtual byte[] DataBlock { get { return _messageImpl.DataBlock; } }

        internal JalmenexMessageImpl MessageImpl { get { return _messageImpl; } }

        public abstract int MinimumFrameSize { get; }
        protected abstract void InitializeUnique(bool indexed, byte[] frame);

        /// <summary>
        /// The common header is parsed first, so InitializeUnique can already use DataFieldSize and
        /// ParameterHash.
        /// </summary>
        public void Initialize(AddressLengthType addressLength, bool indexed, byte[] frame)
        {
            if (frame == null)
                throw new System.ArgumentNullException("frame");
            if (frame.Length < MinimumFrameSize)
                throw new System.FormatException(string.Format(Resources.FormatException_MinFrameSize, MinimumFrameSize));
            _messageImpl.Initialize(addressLength, frame);
            InitializeUnique(indexed, frame);
        }

        private readonly JalmenexMessageImpl _messageImpl;

        /// <summary>
        /// Кадр для передачи по транспорту.
        /// </summary>
        public byte[] TransportFrame { get; set; }
    }
}
