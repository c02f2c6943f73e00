namespace CommonMxCommunication.Interfaces
{
	/// <summary>
	/// Turns a value's bytes, as the device holds them, into the parameter's value and back.
	/// </summary>
	public interface IModbusValueConverter
	{
		object Convert(byte[] rawValue);

		byte[] ConvertBack(object value);

		/// <summary>
		/// A value read again from the device, keeping what the old value carries beside it.
		/// </summary>
		object Update(byte[] rawValue, object oldValue);

		/// <summary>
		/// Type and size as shown in the protocol table.
		/// </summary>
		string ValueType { get; }
	}
}
