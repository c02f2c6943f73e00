/*
 * Reuses the RTU class's serial port and its closing, and replaces only the creation of the
 * master, so that Modbus ASCII runs with the same port settings.
 */
using System.IO.Ports;
using Modbus.Device;
using OPCNet.Communication.Logging.Interfaces;

namespace OPCNet.Communication.Modbus
{
	/// <summary>
	/// Modbus ASCII на последовательном порту.
	/// </summary>
	public class ModbusAsciiCommunicationProtocol : ModbusRtuCommunicationProtocol
	{
		public ModbusAsciiCommunicationProtocol(IPackageLogging logging, string port, int baudRate, Parity parity, int dataBits, StopBits stopBits)
			: base(logging, port, baudRate, parity, dataBits, stopBits)
		{
		}

		protected override ModbusMaster CreateMaster()
		{
			// The port is opened before the master is built on it; the inherited CloseConnection
			// closes it again.
			Port.Open();
			return ModbusSerialMaster.CreateAscii(Port);
		}
	}
}
