/*
 * Reads unsigned little-endian integers and writes them back at DataLength bytes. The date, time
 * and enum conversions build on it.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class UnsignedModbusConverter : BaseSimpleTypeConverter
	{
		[DataMember]
		protected readonly int DataLength;
		public UnsignedModbusConverter(int dataLength)
		{
			DataLength = dataLength;
		}

		protected ulong ConvertUnsigned(byte[] rawValue)
		{
			int shiftValue=0;
			ulong value=0;
			// Each byte lands 8 bits above the one before it, so 0x34 0x12 gives 0x1234. Reading
			// uses every byte it is given, not DataLength.
			foreach (var val in rawValue)
			{
				ulong longVal = val;
				value = value | (longVal << shiftValue);
				shiftValue += 8;
			}
			return value;
		}

		public override object Convert(byte[] rawValue)
		{
			return ConvertUnsigned(rawValue);
		}

		protected byte[] ConvertBackUnsigned(ulong value)
		{
			// Keeps the low DataLength bytes of the 8-byte form, so 0x1234 with length 1 is
			// written as 0x34.
			return BitConverter.GetBytes(value).Take(DataLength).ToArray();
		}

		public override byte[] ConvertBack(object value)
		{
			return ConvertBackUnsigned((ulong) value);
		}

		public override string ValueType
		{
			get { return $"{Properties.Resources.UnsignedValueType} {DataLength * 8}"; }
		}
	}
}
