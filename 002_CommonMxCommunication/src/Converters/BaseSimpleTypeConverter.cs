using System.Runtime.Serialization;
using CommonMxCommunication.Interfaces;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public abstract class BaseSimpleTypeConverter : IModbusValueConverter
	{
		/// <summary>
		/// Simple types carry no state from the old value, so an update is just a fresh conversion.
		/// </summary>
		public object Update(byte[] rawValue, object oldValue)
		{
			return Convert(rawValue);
		}

		public abstract object Convert(byte[] rawValue);
		public abstract byte[] ConvertBack(object value);

		public abstract string ValueType { get; }
	}
}
