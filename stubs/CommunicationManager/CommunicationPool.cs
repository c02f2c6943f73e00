// Stand-in for the maker's communication manager: serial ports shared by the devices on one line.
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace CommunicationManager
{
	/// <summary>
	/// One serial port of the pool; Transport is the open port while a caller holds the connection.
	/// </summary>
	public class SerialPortConnection
	{
		internal readonly SemaphoreSlim Lock = new SemaphoreSlim(1, 1);

		internal SerialPortConnection(string portName)
		{
			PortName = portName;
		}

		public string PortName { get; }

		public SerialPort Transport { get; internal set; }
	}

	/// <summary>
	/// Devices on one line share its port: one exchange at a time, each with its own line settings.
	/// </summary>
	public static class CommunicationPool
	{
		private static readonly Dictionary<string, SerialPortConnection> Connections = new Dictionary<string, SerialPortConnection>();

		/// <summary>
		/// Waits until no other caller holds the port, then opens it with these settings.
		/// </summary>
		public static SerialPortConnection GetSerialPortConnection(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
		{
			SerialPortConnection connection;
			lock (Connections)
			{
				if (!Connections.TryGetValue(portName, out connection))
				{
					connection = new SerialPortConnection(portName);
					Connections.Add(portName, connection);
				}
			}

			connection.Lock.Wait();
			try
			{
				var port = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
				port.Open();
				connection.Transport = port;
				return connection;
			}
			catch
			{
				connection.Lock.Release();
				throw;
			}
		}

		/// <summary>
		/// Closes the port, so that another caller, or another program, can take it.
		/// </summary>
		public static void ReleaseConnection(SerialPortConnection connection)
		{
			connection.Transport?.Close();
			connection.Transport = null;
			connection.Lock.Release();
		}
	}
}
