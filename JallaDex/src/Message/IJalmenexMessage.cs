/*
 * Describes a protocol message: its addressing, request flag, parameter hash, optional index, data
 * block and frames, and how it is filled from a received frame.
 */
namespace JallaDex.Message
{
    using JallaDex.Types;

    public interface IJalmenexMessage
    {
        int Address { get; set; }
        AddressLengthType AddressLength { get; set; }

        RemoteRequestFlagType RemoteRequestFlag { get; set; }

        ushort ParameterHash { get; set; }

        int DataFieldSize { get; set; }

        ushort? ParameterIndex { get; set; }

        byte[] DataBlock { get; }

        byte[] MessageFrame { get; }

        byte[] TransportFrame { get; set; }

        /// <summary>
        /// Fills the message from a frame, using the given address length and index flag.
        /// </summary>
        void Initialize(AddressLengthType addressLength, bool indexed, byte[] frame);
    }
}
