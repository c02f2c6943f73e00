using System.IO.Ports;
using System.Runtime.Serialization;
using JallaDex.Types;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Настройки связи по протоколу Jalmenex через последовательный порт
	/// </summary>
	[DataContract]
	public class OwenSerialPortDeviceCommunicationSettings : SerialPortDeviceCommunicationSettings
	{
		public OwenSerialPortDeviceCommunicationSettings(string address, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort, AddressLengthType addressLengthType)
			: base(address, baudRate, parity, dataBits, stopBits, serialPort)
		{
			AddressLengthType = addressLengthType;
		}

		/// <summary>
		/// Whether the device address takes 8 or 11 bits.
		/// </summary>
		[DataMember]
		public AddressLengthType AddressLengthType { get; private set; }
	}
}
