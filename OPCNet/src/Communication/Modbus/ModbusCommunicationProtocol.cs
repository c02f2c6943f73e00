/*
 * Turns one tag read or write into a single Modbus call on a master that a subclass creates over
 * its own connection in Open and releases in Close. Target collects what a request needs, Read and
 * Write pick the function by memory area, and the register helpers convert between tag values and
 * 16-bit registers. Every call goes through Exchange. Exchange logs a request built by hand, waits
 * synchronously for the async call, and turns exception replies from the device into
 * CommunicationException.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Modbus;
using Modbus.Device;
using OPCNet.Common.TypeData;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Model.Configuration.Additional;
using OPCNet.Model.Runtime;

namespace OPCNet.Communication.Modbus
{
	/// <summary>
	/// Обмен по Modbus. Тег - значение в области памяти (TagModbusParams.Register) с адреса тега: Bool - один бит
	/// или регистр (не 0 - true), 16-битные типы - один регистр, 32-битные - два, старшим словом вперёд
	/// (DeviceModbusParams.ReverseWordOrder - младшим). В журнал пакетов идут адрес устройства и PDU запроса и данные ответа.
	/// </summary>
	public abstract class ModbusCommunicationProtocol : ICommunicationProtocol
	{
		/// <summary>
		/// Shared by all instances; maps a tag's configured data type to its CLR type.
		/// </summary>
		private static readonly ModbusTypeValues TypeValues = new ModbusTypeValues();

		private readonly IPackageLogging _logging;
		/// <summary>
		/// Null while the connection is closed; Target refuses to work without it.
		/// </summary>
		private ModbusMaster _master;

		protected ModbusCommunicationProtocol(IPackageLogging logging)
		{
			_logging = logging ?? throw new ArgumentNullException(nameof(logging));
		}

		/// <summary>
		/// Открывает соединение и даёт мастер Modbus поверх него.
		/// </summary>
		protected abstract ModbusMaster CreateMaster();

		protected abstract void CloseConnection();

		public void Open()
		{
			Close();
			_master = CreateMaster();
		}

		public void Close()
		{
			// The master is cleared first, so Target reports the line as closed even if
			// CloseConnection throws.
			_master = null;
			CloseConnection();
		}

		public void Dispose()
		{
			Close();
		}

		public object Read(ICommunicationDevice device, TagObject tag)
		{
			var (register, type, unit, address, master) = Target(device, tag);
			switch (register)
			{
				case TypeModbusRegister.Coil:
					// Bit areas are read one bit at a time, and the bool is then converted to the
					// tag's type: true on an int tag gives 1.
					return Convert.ChangeType(ReadBit(unit, 1, address, () => master.ReadCoilsAsync(unit, address, 1)), type);
				case TypeModbusRegister.DiscreteInput:
					return Convert.ChangeType(ReadBit(unit, 2, address, () => master.ReadInputsAsync(unit, address, 1)), type);
				case TypeModbusRegister.InputRegister:
					// The function code given to Request only labels the logged request; the
					// master makes the call itself. The register count follows the tag type.
					return FromRegisters(device, type, Exchange(Request(unit, 4, address, RegisterCount(type)), () => master.ReadInputRegistersAsync(unit, address, RegisterCount(type))));
				default:
					// Holding registers, and any other area, use function 3.
					return FromRegisters(device, type, Exchange(Request(unit, 3, address, RegisterCount(type)), () => master.ReadHoldingRegistersAsync(unit, address, RegisterCount(type))));
			}
		}

		public void Write(ICommunicationDevice device, TagObject tag, object value)
		{
			var (register, type, unit, address, master) = Target(device, tag);
			switch (register)
			{
				case TypeModbusRegister.Coil:
					var bit = Convert.ToBoolean(value);
					// A coil is written with function 15 and a one-element array. The logged
					// request ends with one byte, 1 or 0.
					Exchange(Request(unit, 15, address, 1).Concat(new[] { (byte) (bit ? 1 : 0) }).ToArray(),
						async () => { await master.WriteMultipleCoilsAsync(unit, address, new[] { bit }); return new ushort[0]; });
					break;
				case TypeModbusRegister.HoldingRegister:
					// The value is converted to the tag type before it is split, so the number of
					// registers follows the tag type.
					var registers = ToRegisters(device, type, Convert.ChangeType(value, type));
					Exchange(Request(unit, 16, address, (ushort) registers.Length).Concat(Bytes(registers)).ToArray(),
						async () => { await master.WriteMultipleRegistersAsync(unit, address, registers); return new ushort[0]; });
					break;
				default:
					// Discrete inputs and input registers cannot be written, so this fails before
					// any request is sent.
					throw new InvalidOperationException($"Modbus {register} can't be written");
			}
		}

		/// <summary>
		/// Область памяти и тип тега, адрес устройства и тега, мастер со временем ожидания устройства.
		/// </summary>
		private (TypeModbusRegister Register, Type Type, byte Unit, ushort Address, ModbusMaster Master) Target(ICommunicationDevice device, TagObject tag)
		{
			// Timeouts are set on every call, because on a serial line one master serves several
			// devices with different timeouts.
			var master = _master ?? throw new InvalidOperationException("Modbus connection is not open");
			master.Transport.ReadTimeout = master.Transport.WriteTimeout = device.Config.TimeOut;
			var tagParams = (TagModbusParams) tag.Config.TagParams;
			// The casts keep only the low bits, so a device address of 300 becomes unit 44.
			return (tagParams.Register, TypeValues.GetValueType(tag.Config.TypeDataValue), (byte) device.Config.Address, (ushort) tagParams.Address, master);
		}

		private static ushort RegisterCount(Type type)
		{
			// 32-bit types take two registers; all others take one.
			return (ushort) (type == typeof(int) || type == typeof(uint) || type == typeof(float) ? 2 : 1);
		}

		private static byte[] Request(byte unit, byte function, ushort address, ushort count)
		{
			// Unit, function, then address and count with the high byte first. Unit 1, function 3,
			// address 16 and count 2 give 01 03 00 10 00 02. Used only for the log.
			return new[] { unit, function, (byte) (address >> 8), (byte) address, (byte) (count >> 8), (byte) count };
		}

		private static byte[] Bytes(ushort[] registers)
		{
			// Each register becomes two bytes, high byte first: 0x4120 gives 41 20.
			return registers.SelectMany(r => new[] { (byte) (r >> 8), (byte) r }).ToArray();
		}

		private bool ReadBit(byte unit, byte function, ushort address, Func<Task<bool[]>> call)
		{
			// The bit is passed out through the closure because Exchange works with registers. In
			// the log, the reply appears as one register, 0 or 1.
			var result = false;
			Exchange(Request(unit, function, address, 1), async () =>
			{
				result = (await call())[0];
				return new[] { (ushort) (result ? 1 : 0) };
			});
			return result;
		}

		private ushort[] Exchange(byte[] request, Func<Task<ushort[]>> call)
		{
			_logging.LogSend(request);
			try
			{
				// GetAwaiter().GetResult() blocks the polling thread and rethrows the original
				// exception rather than an AggregateException.
				var reply = call().GetAwaiter().GetResult();
				_logging.LogReceive(Bytes(reply));
				return reply;
			}
			catch (SlaveException e)
			{
				// An exception reply from the device becomes CommunicationException with the
				// device's code, so the polling manager neither retries it nor closes the line.
				_logging.LogError(e.Message);
				throw new CommunicationException(e.SlaveExceptionCode, e.Message, e);
			}
			catch (Exception e) when (e is IOException || e is TimeoutException)
			{
				// Port and timeout failures are logged and rethrown unchanged, so the manager
				// retries them and then reopens the line. Other exceptions pass through with no
				// log entry.
				_logging.LogError(e.Message);
				throw;
			}
		}

		private static object FromRegisters(ICommunicationDevice device, Type type, ushort[] registers)
		{
			if (registers.Length == 1)
			{
				// With one register, a bool is true for any non-zero value, a short reinterprets
				// the bits (0xFFFF gives -1), and any other type gets the raw ushort.
				return type == typeof(bool) ? registers[0] != 0 : type == typeof(short) ? (object) (short) registers[0] : registers[0];
			}
			var reverse = (device.Config.DeviceParams as DeviceModbusParams)?.ReverseWordOrder == true;
			// By default the high word comes first: [0x4120, 0x0000] gives 0x41200000, which is
			// 10.0f. With ReverseWordOrder the device sends [0x0000, 0x4120] for the same value.
			var raw = reverse ? (uint) (registers[1] << 16 | registers[0]) : (uint) (registers[0] << 16 | registers[1]);
			// An int reinterprets the bits (0xFFFFFFFF gives -1), while a uint keeps them.
			return type == typeof(float) ? BitConverter.Int32BitsToSingle((int) raw) : type == typeof(int) ? (object) (int) raw : raw;
		}

		private static ushort[] ToRegisters(ICommunicationDevice device, Type type, object value)
		{
			if (RegisterCount(type) == 1)
			{
				// One register keeps the low 16 bits of the value: -1 becomes 0xFFFF and 70000
				// becomes 4464. A bool becomes 1 or 0.
				return new[] { type == typeof(bool) ? (ushort) ((bool) value ? 1 : 0) : unchecked((ushort) Convert.ToInt32(value)) };
			}
			// ToInt64 lets both negative ints and uints above int.MaxValue through before the low
			// 32 bits are taken, so -1 gives 0xFFFFFFFF.
			var raw = type == typeof(float) ? (uint) BitConverter.SingleToInt32Bits((float) value) : unchecked((uint) Convert.ToInt64(value));
			var registers = new[] { (ushort) (raw >> 16), (ushort) raw };
			// The words are built high word first and swapped only when ReverseWordOrder is set,
			// mirroring FromRegisters.
			return (device.Config.DeviceParams as DeviceModbusParams)?.ReverseWordOrder == true ? registers.Reverse().ToArray() : registers;
		}
	}
}
