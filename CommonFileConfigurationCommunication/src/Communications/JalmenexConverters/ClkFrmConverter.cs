using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
	/// <summary>
	/// The device clock frame: seconds, minutes, hours, day, month and year within the century, one
	/// binary-coded decimal byte each.
	/// </summary>
	[DataContract]
	public class ClkFrmConverter : IJalmenexValueConverter
	{
		public string JalmenexType => "clk_frm";

		public int DataLength => 6;

		public byte[] Convert(object value)
		{
			var time = (DateTime)value;
			return new[] { time.Second, time.Minute, time.Hour, time.Day, time.Month, time.Year % 100 }
				.Select(part => (byte)(part / 10 << 4 | part % 10)).ToArray();
		}

		public object ConvertBack(byte[] data, object oldValue)
		{
			var parts = data.Select(b => (b >> 4) * 10 + (b & 15)).ToArray();
			return new DateTime(2000 + parts[5], parts[4], parts[3], parts[2], parts[1], parts[0]);
		}
	}
}
