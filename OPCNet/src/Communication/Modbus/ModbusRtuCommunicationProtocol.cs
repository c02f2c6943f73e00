/*
 * Owns a serial port that the constructor creates with the node's settings but that only
 * CreateMaster opens. The same port object is therefore reopened on every Open.
 */
using System.IO.Ports;
using Modbus.Device;
using OPCNet.Communication.Logging.Interfaces;

namespace OPCNet.Communication.Modbus
{
	/// <summary>
	/// Modbus RTU на последовательном порту.
	/// </summary>
	public class ModbusRtuCommunicationProtocol : ModbusCommunicationProtocol
	{
		/// <summary>
		/// Protected so that the ASCII subclass can build its master on the same port.
		/// </summary>
		protected readonly SerialPort Port;

		public ModbusRtuCommunicationProtocol(IPackageLogging logging, string port, int baudRate, Parity parity, int dataBits, StopBits stopBits)
			: base(logging)
		{
			Port = new SerialPort(port, baudRate, parity, dataBits, stopBits);
		}

		protected override ModbusMaster CreateMaster()
		{
			Port.Open();
			return ModbusSerialMaster.CreateRtu(Port);
		}

		protected override void CloseConnection()
		{
			// Checks IsOpen, so Close works before the first Open and after a failed one.
			if (Port.IsOpen) Port.Close();
		}
	}
}
