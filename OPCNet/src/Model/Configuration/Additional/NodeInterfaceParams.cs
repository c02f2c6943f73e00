/*
 * Connection settings for a node's line, with one subclass for each kind of link. Create picks the
 * subclass for a protocol, and IsApplicable reports whether an existing instance fits a given
 * protocol.
 */
using System.IO.Ports;
using System.Net;
using Newtonsoft.Json;
using OPCNet.Common.TypeData;
using OPCNet.Model.Base;

namespace OPCNet.Model.Configuration.Additional
{
	/// <summary>
	/// Параметры линии узла связи.
	/// </summary>
	public abstract class NodeInterfaceParams
	{
		public abstract bool IsApplicable(TypeCommunicationProtocol protocol);

		/// <summary>
		/// ModbusTcp and JalmenexCloud get their own settings, and every other protocol falls back
		/// to a serial port.
		/// </summary>
		public static NodeInterfaceParams Create(TypeCommunicationProtocol protocol)
		{
			switch (protocol)
			{
				case TypeCommunicationProtocol.ModbusTcp:
					return new NodeInterfaceModbusTcpParams();
				case TypeCommunicationProtocol.JalmenexCloud:
					return new NodeInterfaceJalmenexCloudParams();
				default:
					return new NodeInterfaceSerialParams();
			}
		}
	}

	/// <summary>
	/// Последовательный порт (Modbus RTU, Modbus ASCII, Jalmenex).
	/// </summary>
	public class NodeInterfaceSerialParams : NodeInterfaceParams
	{
		/// <summary>
		/// Defaults are COM1, 9600 baud, 8 data bits, no parity and one stop bit.
		/// </summary>
		public string Port { get; set; } = "COM1";

		public uint BaudRate { get; set; } = 9600;

		public Parity Parity { get; set; } = Parity.None;

		public uint DataBits { get; set; } = 8;

		public StopBits StopBits { get; set; } = StopBits.One;

		public override bool IsApplicable(TypeCommunicationProtocol protocol)
		{
			// This matches Create exactly, so Create(p).IsApplicable(p) is true for every protocol
			// p.
			return protocol != TypeCommunicationProtocol.ModbusTcp && protocol != TypeCommunicationProtocol.JalmenexCloud;
		}
	}

	/// <summary>
	/// Modbus TCP: адрес и порт соединения (у каждого устройства узла - свои, см. DeviceElement).
	/// </summary>
	public class NodeInterfaceModbusTcpParams : NodeInterfaceParams
	{
		/// <summary>
		/// Saved and loaded as a string through IpAddressJsonConverter, and defaults to loopback.
		/// </summary>
		[JsonConverter(typeof(IpAddressJsonConverter))]
		public IPAddress Address { get; set; } = IPAddress.Loopback;

		/// <summary>
		/// 502 is the standard Modbus TCP port.
		/// </summary>
		public int Port { get; set; } = 502;

		public override bool IsApplicable(TypeCommunicationProtocol protocol)
		{
			return protocol == TypeCommunicationProtocol.ModbusTcp;
		}
	}

	/// <summary>
	/// Учётная запись облачного сервиса.
	/// </summary>
	public class NodeInterfaceJalmenexCloudParams : NodeInterfaceParams
	{
		/// <summary>
		/// Login and Psw stay null until they are set.
		/// </summary>
		public string Login { get; set; }

		public string Psw { get; set; }

		public override bool IsApplicable(TypeCommunicationProtocol protocol)
		{
			return protocol == TypeCommunicationProtocol.JalmenexCloud;
		}
	}
}
