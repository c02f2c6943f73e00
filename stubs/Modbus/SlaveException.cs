// Stand-in for the NModbus library surface used by CommonFileConfigurationCommunication, CommonMxCommunication and OPCNet: a slave's exception reply.
namespace Modbus
{
    using System;

    /// <summary>
    /// Raised when the slave answers a request with a Modbus exception reply.
    /// </summary>
    public class SlaveException : Exception
    {
        public SlaveException(byte slaveAddress, byte functionCode, byte slaveExceptionCode)
            : base(string.Format("Slave {0} answered function {1} with exception code {2}.", slaveAddress, functionCode, slaveExceptionCode))
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            SlaveExceptionCode = slaveExceptionCode;
        }

        public byte SlaveAddress { get; }

        public byte FunctionCode { get; }

        public byte SlaveExceptionCode { get; }
    }
}
