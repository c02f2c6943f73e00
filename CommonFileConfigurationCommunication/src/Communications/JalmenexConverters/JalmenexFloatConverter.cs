using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
	/// <summary>
	/// IEEE single precision floats, as decimal values; a 3-byte field holds the first three bytes of one.
	/// </summary>
	[DataContract]
	public class JalmenexFloatConverter : IJalmenexValueConverter
	{
		public JalmenexFloatConverter(int dataLength)
		{
			DataLength = dataLength;
		}

		public string JalmenexType => $"float{DataLength * 8}";

		[DataMember]
		public int DataLength { get; private set; }

		public byte[] Convert(object value)
		{
			return BitConverter.GetBytes((float)(decimal)value).Reverse().Take(DataLength).ToArray();
		}

		public object ConvertBack(byte[] data, object oldValue)
		{
			var bytes = data.Concat(new byte[4]).Take(4).Reverse().ToArray();
			return (decimal)BitConverter.ToSingle(bytes, 0);
		}
	}
}
