/*
 * Drives request-response exchanges with devices over a serial port or a TCP gateway. Opening
 * either link first closes any previous one, then opens the stream and wraps it in a transport
 * with the protocol's default retries, pause and read timeout. Reads and writes build a request
 * message and pass it through that transport, expecting a response of a given type. Failures are
 * logged to one debug log shared by all masters, unless DisableLogging is set, and then rethrown.
 * Dispose and CloseSerialPort release the transport of either kind.
 */
namespace JallaDex
{
    using System;
    using System.IO.Ports;
    using JallaDex.IO;
    using JallaDex.Log;
    using JallaDex.Message;
    using JallaDex.Types;

    /// <summary>
    /// Master of the Jalmenex protocol over a serial port or a TCP gateway; every exchange goes
    /// through one JalmenexTransport.
    /// </summary>
    public class JalmenexProtocolMaster : IJalmenexProtocolMaster
    {
        /// <summary>
        /// One debug log for all masters: building it sets up an NLog file target.
        /// </summary>
        private static readonly Lazy<IDebugLogging> SharedDebugLogging = new Lazy<IDebugLogging>(LogUtility.CreateLogger);

        /// <summary>
        /// This suppresses only the shared debug log of failed exchanges; the package logger passed
        /// on opening is not affected.
        /// </summary>
        public bool DisableLogging { get; set; }

        public JalmenexTransport Transport { get; private set; }

        public IPackageLogger PackageLogger { get; private set; }

        public void OpenSerialPort(int portNumber, int baudRate, Parity parity, int dataBits, StopBits stopBits, IPackageLogger logging = null)
        {
            Open(new SerialPortAdapter(portNumber, baudRate, parity, dataBits, stopBits), logging);
        }

        /// <summary>
        /// Opens a connection to a TCP gateway that passes the frames on to the RS485 line.
        /// </summary>
        public void OpenTcpPort(string address, int port, int connectionTimeout, IPackageLogger logging = null)
        {
            Open(new TcpPortAdapter(address, port, connectionTimeout), logging);
        }

        /// <summary>
        /// Closes whichever link is open, TCP included; with nothing open it does nothing.
        /// </summary>
        public void CloseSerialPort()
        {
            Transport?.Dispose();
            Transport = null;
        }

        public void JalmenexWrite(int address, AddressLengthType addressLength, string parameterName, byte[] dataField, ushort? parameterIndex = null)
        {
            var request = new WriteDataBlockRequest(address, addressLength, parameterName, dataField, parameterIndex);
            Exchange<WriteDataBlockResponse>(request);
        }

        public byte[] JalmenexRead(int address, AddressLengthType addressLength, string parameterName, ushort? parameterIndex = null)
        {
            var request = new ReadDataBlockRequest(address, addressLength, parameterName, parameterIndex);
            // Returns only the data block of the response.
            return Exchange<ReadDataBlockResponse>(request).Data;
        }

        public void Dispose()
        {
            CloseSerialPort();
        }

        private void Open(IStreamResource streamResource, IPackageLogger logging)
        {
            // Closing first means a second Open never leaves the earlier port held.
            CloseSerialPort();
            // If opening throws, the old transport is already gone and Transport stays null.
            streamResource.Open();
            PackageLogger = logging;
            Transport = new JalmenexTransport(streamResource, logging)
            {
                Retries = Jalmenex.DefaultRetries,
                WaitToNextRequestMilliseconds = Jalmenex.DefaultWaitToNextRequestMilliseconds,
                ReadTimeout = Jalmenex.DefaultReadTimeout
            };
        }

        private T Exchange<T>(IJalmenexMessage request) where T : IJalmenexMessage, new()
        {
            try
            {
                // Before any Open, Transport is null and this throws a NullReferenceException,
                // which is logged and rethrown like any other failure.
                return Transport.UnicastMessage<T>(request);
            }
            catch (Exception ex)
            {
                if (!DisableLogging)
                    SharedDebugLogging.Value.Error(ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
    }
}
