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

		/// <summary>
		/// Data lengths of values the device gives outside its parameter tree.
		/// </summary>
		public static class DesiredTypeView
		{
			/// <summary>
			/// Seconds counted from the base date in two words.
			/// </summary>
			public const int ReferenseToFirstWord = 4;
		}
	}
}
