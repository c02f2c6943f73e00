// Stand-in for the maker's Modbus configuration library: a parameter's place in a Modbus device and the
// exchange that reads or writes it. Values are turned into bytes by CommonMxCommunication's converters,
// which take the value least significant byte first.
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonMxCommunication.Interfaces;
using Configurer.CommonObjects.CommunicationClasses;
using Modbus.Device;
using Jalmenex.CommonConfiguration.Extensions;

namespace Jalmenex.Common.ModbusConfigurations.Communications
{
	[DataContract(IsReference = true)]
	public abstract class ModbusParameterCommunication : IParametersCommunication
	{
		/// <summary>
		/// dataLength counts cells: registers, or coils and inputs. By default a register carries its
		/// high byte first and the first register holds the highest word.
		/// </summary>
		protected ModbusParameterCommunication(ushort modbusAddress, ushort dataLength, IModbusValueConverter converter, bool isLittleEndian = false, bool isLittleEndianWords = false)
		{
			ModbusAddress = modbusAddress;
			DataLength = dataLength;
			Converter = converter;
			IsLittleEndian = isLittleEndian;
			IsLittleEndianWords = isLittleEndianWords;
		}

		[DataMember]
		public ushort? ModbusAddress { get; private set; }

		[DataMember]
		public ushort DataLength { get; private set; }

		[DataMember]
		public IModbusValueConverter Converter { get; private set; }

		/// <summary>
		/// The low byte of a register comes first.
		/// </summary>
		[DataMember]
		public bool IsLittleEndian { get; private set; }

		/// <summary>
		/// The first register holds the lowest word.
		/// </summary>
		[DataMember]
		public bool IsLittleEndianWords { get; private set; }

		public string DataType => Converter.ValueType;

		public abstract string ReadFunctionName { get; }

		/// <summary>
		/// Empty where the device's data cannot be written.
		/// </summary>
		public abstract string WriteFunctionName { get; }

		/// <summary>
		/// The value read; oldValue (the parameter's value) gives what the bytes alone do not, such as an
		/// enumeration's list.
		/// </summary>
		public async Task<object> ReadData(ModbusMaster master, byte slaveAddress, object oldValue)
		{
			var bytes = await ReadBytes(master, slaveAddress);
			return oldValue == null ? Converter.Convert(bytes) : Converter.Update(bytes, oldValue);
		}

		public Task WriteData(ModbusMaster master, byte slaveAddress, object value)
		{
			return WriteBytes(master, slaveAddress, Converter.ConvertBack(value));
		}

		/// <summary>
		/// The same value gives the same number in every run (it is built from the value's bytes).
		/// </summary>
		public int GetIdentityHashCode(object value)
		{
			return Converter.ConvertBack(value).Select(b => (int)b).CalculateCollectionHash();
		}

		protected abstract Task<byte[]> ReadBytes(ModbusMaster master, byte slaveAddress);

		protected virtual Task WriteBytes(ModbusMaster master, byte slaveAddress, byte[] bytes)
		{
			throw new NotSupportedException(GetType().Name);
		}

		protected byte[] FromRegisters(ushort[] registers)
		{
			var words = IsLittleEndianWords ? registers : registers.Reverse();
			return words.SelectMany(w => IsLittleEndian ? new[] { (byte)(w >> 8), (byte)w } : new[] { (byte)w, (byte)(w >> 8) }).ToArray();
		}

		protected ushort[] ToRegisters(byte[] bytes)
		{
			var padded = bytes.Concat(new byte[DataLength * 2]).Take(DataLength * 2).ToArray();
			var words = Enumerable.Range(0, DataLength)
				.Select(i => IsLittleEndian ? (ushort)(padded[2 * i] << 8 | padded[2 * i + 1]) : (ushort)(padded[2 * i + 1] << 8 | padded[2 * i]));
			return (IsLittleEndianWords ? words : words.Reverse()).ToArray();
		}

		protected static byte[] FromBits(bool[] bits)
		{
			var bytes = new byte[(bits.Length + 7) / 8];
			for (var i = 0; i < bits.Length; i++)
			{
				bytes[i / 8] |= (byte)(bits[i] ? 1 << (i % 8) : 0);
			}

			return bytes;
		}

		protected bool[] ToBits(byte[] bytes)
		{
			return Enumerable.Range(0, DataLength).Select(i => i / 8 < bytes.Length && (bytes[i / 8] & (1 << (i % 8))) != 0).ToArray();
		}

		/// <summary>
		/// Equal when they address the same data in the same way.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as ModbusParameterCommunication;
			return other != null && other.GetType() == GetType() && other.ModbusAddress == ModbusAddress && other.DataLength == DataLength
				&& other.IsLittleEndian == IsLittleEndian && other.IsLittleEndianWords == IsLittleEndianWords && other.DataType == DataType;
		}

		public override int GetHashCode()
		{
			return (ModbusAddress ?? 0) * 397 ^ DataLength;
		}

		public override string ToString()
		{
			return $"{GetType().Name} {ModbusAddress} x{DataLength}";
		}
	}

	[DataContract(IsReference = true)]
	public class ModbusHoldingRegistryCommunication : ModbusParameterCommunication
	{
		public ModbusHoldingRegistryCommunication(ushort modbusAddress, ushort dataLength, IModbusValueConverter converter, bool isLittleEndian = false, bool isLittleEndianWords = false)
			: base(modbusAddress, dataLength, converter, isLittleEndian, isLittleEndianWords)
		{
		}

		public override string ReadFunctionName => "0x03";

		public override string WriteFunctionName => "0x10";

		protected override async Task<byte[]> ReadBytes(ModbusMaster master, byte slaveAddress)
		{
			return FromRegisters(await master.ReadHoldingRegistersAsync(slaveAddress, ModbusAddress.Value, DataLength));
		}

		protected override Task WriteBytes(ModbusMaster master, byte slaveAddress, byte[] bytes)
		{
			return master.WriteMultipleRegistersAsync(slaveAddress, ModbusAddress.Value, ToRegisters(bytes));
		}
	}

	[DataContract(IsReference = true)]
	public class ModbusInputRegistersCommunication : ModbusParameterCommunication
	{
		public ModbusInputRegistersCommunication(ushort modbusAddress, ushort dataLength, IModbusValueConverter converter, bool isLittleEndian = false, bool isLittleEndianWords = false)
			: base(modbusAddress, dataLength, converter, isLittleEndian, isLittleEndianWords)
		{
		}

		public override string ReadFunctionName => "0x04";

		public override string WriteFunctionName => string.Empty;

		protected override async Task<byte[]> ReadBytes(ModbusMaster master, byte slaveAddress)
		{
			return FromRegisters(await master.ReadInputRegistersAsync(slaveAddress, ModbusAddress.Value, DataLength));
		}
	}

	[DataContract(IsReference = true)]
	public class ModbusCoilsCommunication : ModbusParameterCommunication
	{
		public ModbusCoilsCommunication(ushort modbusAddress, ushort dataLength, IModbusValueConverter converter)
			: base(modbusAddress, dataLength, converter)
		{
		}

		public override string ReadFunctionName => "0x01";

		public override string WriteFunctionName => "0x0F";

		protected override async Task<byte[]> ReadBytes(ModbusMaster master, byte slaveAddress)
		{
			return FromBits(await master.ReadCoilsAsync(slaveAddress, ModbusAddress.Value, DataLength));
		}

		protected override Task WriteBytes(ModbusMaster master, byte slaveAddress, byte[] bytes)
		{
			return master.WriteMultipleCoilsAsync(slaveAddress, ModbusAddress.Value, ToBits(bytes));
		}
	}

	[DataContract(IsReference = true)]
	public class ModbusDiscreteInputsCommunication : ModbusParameterCommunication
	{
		public ModbusDiscreteInputsCommunication(ushort modbusAddress, ushort dataLength, IModbusValueConverter converter)
			: base(modbusAddress, dataLength, converter)
		{
		}

		public override string ReadFunctionName => "0x02";

		public override string WriteFunctionName => string.Empty;

		protected override async Task<byte[]> ReadBytes(ModbusMaster master, byte slaveAddress)
		{
			return FromBits(await master.ReadInputsAsync(slaveAddress, ModbusAddress.Value, DataLength));
		}
	}
}
