/*
 * Turns a signed device offset in minutes into the first system time zone with that base UTC
 * offset, or UTC when none matches. Writing stores the zone's base offset in minutes, for example
 * +180 for UTC+3, and ignores daylight saving.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class TimeZoneConverter : SignedModbusConverter
	{
		public TimeZoneConverter(int dataLength): base(dataLength){}

		public override object Convert(byte[] rawValue)
		{
			var minutes = ConvertSigned(rawValue);
			return TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(tz => tz.BaseUtcOffset == TimeSpan.FromMinutes(minutes))?? TimeZoneInfo.Utc;
		}

		public override byte[] ConvertBack(object value)
		{
			long minutesOffset = System.Convert.ToInt64(((TimeZoneInfo)value).BaseUtcOffset.TotalMinutes);
			return ConvertBackSigned(minutesOffset);
		}
	}
}
