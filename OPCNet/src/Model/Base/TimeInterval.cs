/*
 * Keeps a duration as a count plus the unit the user chose, so it survives JSON unchanged, and
 * converts to TimeSpan on demand.
 */
using System;
using Newtonsoft.Json;
using OPCNet.Common.TypeData;

namespace OPCNet.Model.Base
{
	/// <summary>
	/// Промежуток времени: число и единица, в которой его задал пользователь.
	/// </summary>
	public class TimeInterval
	{
		public TimeInterval(int numberInterval, TypeTimeInterval typeInterval)
		{
			NumberInterval = numberInterval;
			TypeInterval = typeInterval;
		}

		/// <summary>
		/// JsonProperty lets Json.NET fill the private setters when loading.
		/// </summary>
		[JsonProperty]
		public int NumberInterval { get; private set; }

		[JsonProperty]
		public TypeTimeInterval TypeInterval { get; private set; }

		public TimeSpan ToTimeSpan()
		{
			switch (TypeInterval)
			{
				case TypeTimeInterval.Second:
					return TimeSpan.FromSeconds(NumberInterval);
				// For example, 2 with Minute gives 120 seconds.
				case TypeTimeInterval.Minute:
					return TimeSpan.FromMinutes(NumberInterval);
				case TypeTimeInterval.Hour:
					return TimeSpan.FromHours(NumberInterval);
				// Any unit not listed above counts as milliseconds, so 250 gives 0.25 s.
				default:
					return TimeSpan.FromMilliseconds(NumberInterval);
			}
		}

		public override string ToString()
		{
			return $"{NumberInterval} {TypeInterval}";
		}
	}
}
