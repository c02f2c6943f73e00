/*
 * Shows raw device bytes as hyphen-separated hex text, for example 01-A0. Writing back is not
 * supported.
 */
using System;
using System.Runtime.Serialization;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class StreamConveter : BaseSimpleTypeConverter
	{
		public override object Convert(byte[] rawValue)
		{
			return BitConverter.ToString(rawValue);
		}

		public override byte[] ConvertBack(object value)
		{
			throw new NotSupportedException();
		}

		public override string ValueType
		{
			get { return string.Empty; }
		}
	}
}
