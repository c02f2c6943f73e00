/*
 * Turns an unsigned little-endian count of seconds into a TimeSpan and back. Writing drops
 * fractional seconds, so 90.7 seconds is stored as 90.
 */
using System;
using System.Runtime.Serialization;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class TimeConverter : UnsignedModbusConverter
	{
		public TimeConverter(int dataLength): base(dataLength){}

		public override object Convert(byte[] rawValue)
		{
			var res = ConvertUnsigned(rawValue);
			return TimeSpan.FromSeconds(res);
		}

		public override byte[] ConvertBack(object value)
		{
			var timeSpan = (TimeSpan)value;
			var seconds = (ulong) timeSpan.TotalSeconds;
			return ConvertBackUnsigned(seconds);
		}

		public override string ValueType
		{
			get { return $"{Properties.Resources.TimeValueType} {DataLength*8}"; }
		}
	}
}
