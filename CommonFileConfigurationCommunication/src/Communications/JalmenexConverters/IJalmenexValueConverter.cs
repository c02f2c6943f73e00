namespace CommonFileConfigurationCommunication.Communications.JalmenexConverters
{
	/// <summary>
	/// Turns a parameter's value into the bytes of its Jalmenex data field (most significant byte
	/// first) and back.
	/// </summary>
	public interface IJalmenexValueConverter
	{
		/// <summary>
		/// Type name as shown in the protocol table.
		/// </summary>
		string JalmenexType { get; }

		/// <summary>
		/// Bytes in the data field, or -1 where it varies.
		/// </summary>
		int DataLength { get; }

		byte[] Convert(object value);

		/// <summary>
		/// The value of the bytes read; oldValue is the parameter's value before.
		/// </summary>
		object ConvertBack(byte[] data, object oldValue);
	}
}
