/*
 * Reads and writes two's-complement little-endian integers of DataLength bytes, sign-extending
 * them to a long. Subclasses reuse ConvertSigned and ConvertBackSigned.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class SignedModbusConverter : BaseSimpleTypeConverter
	{
		[DataMember]
		protected readonly int DataLength;
		public SignedModbusConverter(int dataLength)
		{
			DataLength = dataLength;
		}

		protected long ConvertSigned(byte[] rawValue)
		{
			// The sign is the top bit of the last of the first DataLength bytes. For example,
			// length 2 with bytes 0xFE 0xFF fills the upper six bytes with 0xFF and gives -2.
			var isMinus = (rawValue.Take(DataLength).Last() & 0x80) == 0x80;
			var val = new byte[8];
			if (isMinus)
			{
				for (var i = 7; i >= DataLength; i--)
				{
					val[i] = 0xFF;
				}
			}
			for (var i = 0; i < DataLength; i++)
			{
				val[i] = rawValue[i];
			}
			return BitConverter.ToInt64(val, 0);
		}

		public override object Convert(byte[] rawValue)
		{
			return ConvertSigned(rawValue);
		}

		protected byte[] ConvertBackSigned(long value)
		{
			// Keeps the low DataLength bytes, so bits beyond that width are cut off.
			return BitConverter.GetBytes(value).Take(DataLength).ToArray();
		}

		public override byte[] ConvertBack(object value)
		{
			return ConvertBackSigned((long)value);
		}

		public override string ValueType
		{
			get { return $"{Properties.Resources.SignedValueType} {DataLength * 8}"; }
		}
	}
}
