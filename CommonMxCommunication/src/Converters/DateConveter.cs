/*
 * Turns a device count of seconds since the protocol base date into a calendar date and back. It
 * relies on the unsigned little-endian byte handling it inherits.
 */
using System;
using System.Runtime.Serialization;
using CommonMxCommunication.Helpers;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class DateConveter : UnsignedModbusConverter
	{
		public DateConveter(int dataLength) : base(dataLength)
		{
		}

		public override object Convert(byte[] rawValue)
		{
			var res = ConvertUnsigned(rawValue);
			var date = ProtocolDefaultValues.BaseProtocolDate.AddSeconds(res);
			// Drops the time of day, so writing back a date read here stores midnight of that day.
			date = date.Date;
			return date;
		}

		public override byte[] ConvertBack(object value)
		{
			var date = (DateTime)value;
			var seconds = (ulong)date.Subtract(ProtocolDefaultValues.BaseProtocolDate).TotalSeconds;
			return ConvertBackUnsigned(seconds);
		}

		public override string ValueType
		{
			get => $"{Properties.Resources.DateValueType} {DataLength * 8}";
		}
	}
}
