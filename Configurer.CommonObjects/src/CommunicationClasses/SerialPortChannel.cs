using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Канал связи через последовательный порт
	/// </summary>
	public class SerialPortChannel : CommunicationChannel
	{
		public SerialPortChannel(string portName, int priority) : base(portName, Guid.NewGuid(), priority)
		{
			PortName = portName;
		}

		public string PortName { get; }

		/// <summary>
		/// One channel for each serial port of this machine.
		/// </summary>
		public static IEnumerable<SerialPortChannel> GetSerialPortChannels(int priority)
		{
			return SerialPort.GetPortNames().Distinct().OrderBy(name => name).Select(name => new SerialPortChannel(name, priority)).ToList();
		}
	}
}
