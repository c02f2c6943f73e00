using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
	/// <summary>
	/// Whole numbers of 1 to 8 bytes: long when signed, ulong when not.
	/// </summary>
	[DataContract]
	public class JalmenexIntegerConverter : IJalmenexValueConverter
	{
		[DataMember]
		private readonly bool _isSigned;

		public JalmenexIntegerConverter(int dataLength, bool isSigned)
		{
			DataLength = dataLength;
			_isSigned = isSigned;
		}

		public string JalmenexType => $"{(_isSigned ? "int" : "uint")}{DataLength * 8}";

		[DataMember]
		public int DataLength { get; private set; }

		public byte[] Convert(object value)
		{
			var bytes = BitConverter.GetBytes(_isSigned ? (ulong)(long)value : (ulong)value);
			return bytes.Take(DataLength).Reverse().ToArray();
		}

		public object ConvertBack(byte[] data, object oldValue)
		{
			var number = data.Aggregate(0UL, (result, b) => result << 8 | b);
			if (!_isSigned)
			{
				return number;
			}

			// The top bit of the field is the sign.
			var shift = 64 - data.Length * 8;
			return shift >= 64 ? 0L : (long)(number << shift) >> shift;
		}
	}
}
