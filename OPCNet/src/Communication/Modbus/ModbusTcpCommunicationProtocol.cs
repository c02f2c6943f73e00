/*
 * Connects to one IP address and port in CreateMaster and wraps the TCP connection in an IP
 * master; CloseConnection drops it.
 */
using System.Net;
using System.Net.Sockets;
using Modbus.Device;
using OPCNet.Communication.Logging.Interfaces;

namespace OPCNet.Communication.Modbus
{
	/// <summary>
	/// Modbus TCP: одно соединение с адресом и портом.
	/// </summary>
	public class ModbusTcpCommunicationProtocol : ModbusCommunicationProtocol
	{
		private readonly IPAddress _address;
		private readonly int _port;
		private TcpClient _client;

		public ModbusTcpCommunicationProtocol(IPackageLogging logging, IPAddress address, int port)
			: base(logging)
		{
			_address = address;
			_port = port;
		}

		protected override ModbusMaster CreateMaster()
		{
			// A new TcpClient is made on every open, because a closed one cannot connect again.
			// Connect blocks, and throws when the device cannot be reached.
			_client = new TcpClient();
			_client.Connect(_address, _port);
			return ModbusIpMaster.CreateIp(_client);
		}

		protected override void CloseConnection()
		{
			// Null-safe, so Close works before the first Open.
			_client?.Close();
			_client = null;
		}
	}
}
