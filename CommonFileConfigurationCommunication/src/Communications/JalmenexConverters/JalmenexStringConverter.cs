using System.Runtime.Serialization;
using System.Text;

namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
	/// <summary>
	/// ASCII text of varying length; zero bytes at its end are dropped.
	/// </summary>
	[DataContract]
	public class JalmenexStringConverter : IJalmenexValueConverter
	{
		public string JalmenexType => "string";

		public int DataLength => -1;

		public byte[] Convert(object value)
		{
			return Encoding.ASCII.GetBytes((string)value);
		}

		public object ConvertBack(byte[] data, object oldValue)
		{
			return Encoding.ASCII.GetString(data).TrimEnd('\0');
		}
	}
}
