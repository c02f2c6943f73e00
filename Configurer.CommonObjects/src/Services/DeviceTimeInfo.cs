/*
 * Pairs a date and time with a time zone; both are set only in the constructor.
 */
using System;

namespace Configurer.CommonObjects.Services
{
	public class DeviceTimeInfo
	{
		public DeviceTimeInfo(DateTime dateTime, TimeZoneInfo timeZone)
		{
			DateTime = dateTime;
			TimeZone = timeZone;
		}

		public DateTime DateTime { get; private set; }
		public TimeZoneInfo TimeZone { get; private set; }
	}
}
