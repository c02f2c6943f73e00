using System.IO.Ports;
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Настройки связи с устройством через последовательный порт
	/// </summary>
	[DataContract]
	public class SerialPortDeviceCommunicationSettings
	{
		public SerialPortDeviceCommunicationSettings(string address, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort)
		{
			Address = address;
			BaudRate = baudRate;
			Parity = parity;
			DataBits = dataBits;
			StopBits = stopBits;
			SerialPort = serialPort;
		}

		/// <summary>
		/// Device address on the line, as text in invariant culture.
		/// </summary>
		[DataMember]
		public string Address { get; private set; }

		[DataMember]
		public int BaudRate { get; private set; }

		[DataMember]
		public Parity Parity { get; private set; }

		[DataMember]
		public int DataBits { get; private set; }

		[DataMember]
		public StopBits StopBits { get; private set; }

		/// <summary>
		/// Port name, e.g. COM3.
		/// </summary>
		[DataMember]
		public string SerialPort { get; private set; }
	}
}
