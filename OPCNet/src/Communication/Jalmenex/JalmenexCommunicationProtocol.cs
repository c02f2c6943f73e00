/*
 * Turns tag reads and writes into JalmenexRead and JalmenexWrite calls on a JallaDex master that
 * Open creates and Close disposes. Read and Write convert between byte fields and the tag's value
 * type. The shared Exchange chooses the address length, timeouts and parameter index, and turns
 * errors reported by the device into CommunicationException.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using JallaDex;
using JallaDex.Exceptions;
using JallaDex.Types;
using OPCNet.Common.TypeData;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Model.Configuration.Additional;
using OPCNet.Model.Runtime;

namespace OPCNet.Communication.Jalmenex
{
	/// <summary>
	/// Обмен по протоколу Jalmenex на последовательном порту ("COM&lt;n&gt;") через мастер JallaDex. Тег - параметр
	/// прибора (имя и индекс); поле данных: Float - IEEE 754, целые - старшим байтом вперёд, String - ASCII.
	/// Повторы и паузы между запросами задаёт менеджер опроса, не мастер.
	/// </summary>
	public class JalmenexCommunicationProtocol : ICommunicationProtocol
	{
		/// <summary>
		/// Shared by all instances; maps a tag's configured data type to the CLR type it is read
		/// and written as.
		/// </summary>
		private static readonly JalmenexTypeValues TypeValues = new JalmenexTypeValues();

		private readonly IPackageLogging _logging;
		private readonly string _port;
		private readonly int _baudRate;
		private readonly Parity _parity;
		private readonly int _dataBits;
		private readonly StopBits _stopBits;
		/// <summary>
		/// Null while the port is closed; Exchange refuses to run without it.
		/// </summary>
		private JalmenexProtocolMaster _master;

		public JalmenexCommunicationProtocol(IPackageLogging logging, string port, int baudRate, Parity parity, int dataBits, StopBits stopBits)
		{
			_logging = logging ?? throw new ArgumentNullException(nameof(logging));
			_port = port;
			_baudRate = baudRate;
			_parity = parity;
			_dataBits = dataBits;
			_stopBits = stopBits;
		}

		public void Open()
		{
			// Disposing any previous master first means that a second Open leaves only one port
			// open.
			Close();
			var master = new JalmenexProtocolMaster();
			// Only the digits of the port name are used as the port number, so "COM12" gives 12. A
			// name with no digits makes int.Parse throw.
			master.OpenSerialPort(int.Parse(new string(_port.Where(char.IsDigit).ToArray())), _baudRate, _parity, _dataBits, _stopBits, new JalmenexPackageLogger(_logging));
			master.Transport.Retries = 0;
			master.Transport.WaitToNextRequestMilliseconds = 0;
			_master = master;
		}

		public void Close()
		{
			_master?.Dispose();
			_master = null;
		}

		public void Dispose()
		{
			Close();
		}

		public object Read(ICommunicationDevice device, TagObject tag)
		{
			var type = TypeValues.GetValueType(tag.Config.TypeDataValue);
			var data = Exchange(device, tag, (master, address, length, name, index) => master.JalmenexRead(address, length, name, index));
			if (type == typeof(string))
			{
				// String fields are ASCII, with the trailing NUL padding removed.
				return Encoding.ASCII.GetString(data).TrimEnd('\0');
			}
			// Other fields are folded into one number, high byte first: bytes 01 02 give 258.
			var raw = data.Aggregate(0L, (r, b) => r << 8 | b);
			// A 2-byte float field 41 20 becomes 0x41200000 after the shift, which is 10.0f. A
			// 4-byte field is used without a shift.
			if (type == typeof(float))
			{
				// Поле короче 4 байт - старшие байты числа.
				return BitConverter.Int32BitsToSingle((int) (raw << (8 * (4 - data.Length))));
			}
			// A short keeps the low 16 bits of the field; every other type is returned as an int
			// with the low 32 bits.
			return type == typeof(short) ? (object) (short) raw : (int) raw;
		}

		public void Write(ICommunicationDevice device, TagObject tag, object value)
		{
			var type = TypeValues.GetValueType(tag.Config.TypeDataValue);
			// The value is converted to the tag's type first, so the string "5" can be written to
			// an integer tag. A conversion that fails throws before anything is sent.
			value = Convert.ChangeType(value, type);
			byte[] data;
			if (type == typeof(string))
			{
				data = Encoding.ASCII.GetBytes((string) value);
			}
			else
			{
				// A float sends its IEEE 754 bits; every other non-string type sends its Int32
				// value.
				var raw = type == typeof(float) ? BitConverter.SingleToInt32Bits((float) value) : Convert.ToInt32(value);
				var length = type == typeof(short) ? 2 : 4;
				// High byte first: a short of 258 gives 01 02, and an int of 258 gives 00 00 01
				// 02.
				data = Enumerable.Range(0, length).Select(i => (byte) (raw >> (8 * (length - 1 - i)))).ToArray();
			}
			// The lambda returns the sent data only to fit Exchange's signature.
			Exchange(device, tag, (master, address, length, name, index) =>
			{
				master.JalmenexWrite(address, length, name, data, index);
				return data;
			});
		}

		private byte[] Exchange(ICommunicationDevice device, TagObject tag, Func<JalmenexProtocolMaster, int, AddressLengthType, string, ushort?, byte[]> exchange)
		{
			var master = _master ?? throw new InvalidOperationException("Jalmenex port is not open");
			var tagParams = (TagJalmenexParams) tag.Config.TagParams;
			// Devices without Jalmenex parameters, or set to the short address, use 8-bit
			// addresses.
			var length = (device.Config.DeviceParams as DeviceJalmenexParams)?.LengthAddress == TypeJalmenexLengthNetworkAddress.LongAddress
				? AddressLengthType.Bits11
				: AddressLengthType.Bits8;
			// Timeouts are set before every request because one master serves all devices of the
			// line, and each device has its own timeout.
			master.Transport.ReadTimeout = master.Transport.WriteTimeout = device.Config.TimeOut;
			try
			{
				// A negative index in the tag configuration means the request carries no index.
				return exchange(master, device.Config.Address, length, tagParams.ParameterName, tagParams.Index >= 0 ? (ushort?) tagParams.Index : null);
			}
			catch (SlaveNetworkException e)
			{
				// An error reported by the device is logged and rethrown as CommunicationException
				// with its network error code. The polling manager then neither retries it nor
				// closes the line. Other exceptions pass through unchanged.
				_logging.LogError(e.Message);
				throw new CommunicationException(e.NetworkErrorCode, e.Message, e);
			}
		}
	}
}
