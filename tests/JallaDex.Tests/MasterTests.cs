/*
 * Drives JalmenexProtocolMaster against a JalmenexDevice Device that is loaded from a small
 * parameter file. The device is served over a loopback TCP connection or over a serial pair. The
 * tests cover reads, writes and read-back, indexed parameters at an 11-bit address, the device's
 * error reply, CRC refusal, a timed-out connect and the serial path. Each test gets a new
 * instance, and so a fresh file and a fresh master.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JallaDex;
using JallaDex.Exceptions;
using JallaDex.Types;
using JalmenexDevice;
using Xunit;

namespace JallaDex.Tests
{
    public class MasterTests : IDisposable
    {
        private readonly string _parameters = Path.GetTempFileName();
        /// <summary>
        /// Logging is turned off in the master. Dispose closes the master after each test.
        /// </summary>
        private readonly JalmenexProtocolMaster _master = new JalmenexProtocolMaster { DisableLogging = true };

        public MasterTests()
        {
            // Each line holds a parameter name, with an optional ":index", then its data in hex.
            // The 30 hex digits of "name" give 15 bytes, the field length the name test writes.
            // The "bad" entry is the one the CRC test reads.
            File.WriteAllLines(_parameters, new[] { "r.oUt 0102", "SP 41C80000", "Ain:0 0011", "Ain:1 0022", "bad 0000 badcrc", "name 000000000000000000000000000000" });
        }

        public void Dispose()
        {
            _master.Dispose();
            File.Delete(_parameters);
        }

        /// <summary>
        /// Port 0 lets the OS pick a free port, which is returned. The background thread accepts a
        /// single client, serves it until the stream fails, then stops the listener. The
        /// IOException from the master closing the connection is swallowed.
        /// </summary>
        private int StartTcpDevice(int address, AddressLengthType addressLength)
        {
            var device = new Device(address, addressLength, ParameterTable.Load(_parameters));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                    try { device.Serve(client.GetStream()); } catch (IOException) { }
                listener.Stop();
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// Reads "r.oUt" as the bytes from the file, then writes "SP" and a 15-byte name and reads
        /// each back.
        /// </summary>
        [Fact]
        public void ReadsWritesAndReadsBackOverTcp()
        {
            _master.OpenTcpPort("127.0.0.1", StartTcpDevice(16, AddressLengthType.Bits8), 1000);

            Assert.Equal(new byte[] { 1, 2 }, _master.JalmenexRead(16, AddressLengthType.Bits8, "r.oUt"));
            _master.JalmenexWrite(16, AddressLengthType.Bits8, "SP", new byte[] { 0x42, 0, 0, 0 });
            Assert.Equal(new byte[] { 0x42, 0, 0, 0 }, _master.JalmenexRead(16, AddressLengthType.Bits8, "SP"));
            // The data field holds up to 15 bytes.
            var name = System.Text.Encoding.ASCII.GetBytes("JALMENEX DEVICE");
            _master.JalmenexWrite(16, AddressLengthType.Bits8, "name", name);
            Assert.Equal(name, _master.JalmenexRead(16, AddressLengthType.Bits8, "name"));
        }

        /// <summary>
        /// Address 1500 does not fit in 8 bits (maximum 255) but fits in 11 (maximum 2047). Indexes
        /// 0 and 1 select the "Ain:0" and "Ain:1" lines.
        /// </summary>
        [Fact]
        public void ReadsIndexedParameterAtElevenBitAddress()
        {
            _master.OpenTcpPort("127.0.0.1", StartTcpDevice(1500, AddressLengthType.Bits11), 1000);

            Assert.Equal(new byte[] { 0, 0x22 }, _master.JalmenexRead(1500, AddressLengthType.Bits11, "Ain", 1));
            _master.JalmenexWrite(1500, AddressLengthType.Bits11, "Ain", new byte[] { 0, 0x33 }, 0);
            Assert.Equal(new byte[] { 0, 0x33 }, _master.JalmenexRead(1500, AddressLengthType.Bits11, "Ain", 0));
        }

        [Fact]
        public void UnknownNameGivesDeviceErrorCode()
        {
            _master.OpenTcpPort("127.0.0.1", StartTcpDevice(16, AddressLengthType.Bits8), 1000);

            // The exception must carry the device's error code, the hash of the requested name,
            // and the device address.
            var error = Assert.Throws<SlaveNetworkException>(() => _master.JalmenexRead(16, AddressLengthType.Bits8, "nonE"));
            Assert.Equal(Device.UnknownName, error.NetworkErrorCode);
            Assert.Equal(JallaDex.Utility.JalmenexUtility.GetParmameterNameHash("nonE"), error.ParameterHash);
            Assert.Equal(16, error.Address);
        }

        [Fact]
        public void ReplyWithBadCrcIsRefusedAfterRetries()
        {
            _master.OpenTcpPort("127.0.0.1", StartTcpDevice(16, AddressLengthType.Bits8), 1000);

            // The master must give up with an IOException whose message mentions CRC.
            var error = Assert.Throws<IOException>(() => _master.JalmenexRead(16, AddressLengthType.Bits8, "bad"));
            Assert.Contains("CRC", error.Message.ToUpper());
        }

        [Fact]
        public void ConnectThatTimesOutLeavesNoConnectionBehind()
        {
            // A listener whose queue is full drops new connects, so the master's connect times out.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // A backlog of 1, filled by the two clients below, is meant to make the master's
            // connect time out after 300 ms.
            listener.Start(1);
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            using var first = new TcpClient("127.0.0.1", port);
            using var second = new TcpClient("127.0.0.1", port);
            _master.OpenTcpPort("127.0.0.1", port, 300);

            // Once the queue has room, a connect still pending would be taken at its next try.
            listener.AcceptTcpClient().Dispose();
            listener.AcceptTcpClient().Dispose();
            Thread.Sleep(2500);
            Assert.False(listener.Pending());
            listener.Stop();
        }

        [Fact]
        public void ReadsAndWritesOverSerialPair()
        {
            // The pair number is 40 plus the process id modulo 50, so it lies between 40 and 89.
            // For example, process 1234 gives 74. The master opens the same number below.
            using var pair = new SerialPair(40 + Environment.ProcessId % 50, Environment.CurrentDirectory);
            {
                var port = new SerialPort(pair.DeviceEnd, 9600, Parity.None, 8, StopBits.One);
                port.Open();
                var device = new Device(16, AddressLengthType.Bits8, ParameterTable.Load(_parameters));
                // The device serves the pair's other end on a background thread, and all
                // exceptions there are swallowed.
                new Thread(() => { try { device.Serve(port.BaseStream); } catch (Exception) { } }) { IsBackground = true }.Start();

                _master.OpenSerialPort(40 + Environment.ProcessId % 50, 9600, Parity.None, 8, StopBits.One);
                _master.JalmenexWrite(16, AddressLengthType.Bits8, "r.oUt", new byte[] { 7, 8 });
                Assert.Equal(new byte[] { 7, 8 }, _master.JalmenexRead(16, AddressLengthType.Bits8, "r.oUt"));
                _master.CloseSerialPort();
                port.Close();
            }
        }
    }
}
