/*
 * Turns a device count of seconds since the protocol base date into a full date and time and back.
 * It relies on the inherited unsigned byte handling.
 */
using System;
using System.Runtime.Serialization;
using CommonMxCommunication.Helpers;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class DateTimeConveter : UnsignedModbusConverter
	{
		public DateTimeConveter(int dataLength) : base(dataLength)
		{
		}

		public override object Convert(byte[] rawValue)
		{
			var res = ConvertUnsigned(rawValue);
			return ProtocolDefaultValues.BaseProtocolDate.AddSeconds(res);
		}

		public override byte[] ConvertBack(object value)
		{
			var date = (DateTime)value;
			// The cast to ulong drops fractional seconds, so 10.9 seconds after the base date is
			// stored as 10.
			var seconds = (ulong)date.Subtract(ProtocolDefaultValues.BaseProtocolDate).TotalSeconds;
			return ConvertBackUnsigned(seconds);
		}

		public override string ValueType
		{
			get => $"{Properties.Resources.DateTimeValueType} {DataLength * 8}";
		}
	}
}
