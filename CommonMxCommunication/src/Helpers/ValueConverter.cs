using System;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Factories;

namespace CommonMxCommunication.Helpers
{
	public static class ValueConverter
	{
		/// <summary>
		/// The value that raw bytes of this type give for the node; missing bytes read as an empty value.
		/// </summary>
		public static object Convert(byte[] rawValue, ValueTypes type, Node node)
		{
			return ConverterFactory.GetConverter(type.ToElementType(), node).Convert(rawValue ?? new byte[0]);
		}

		/// <summary>
		/// Limits of a value of dataSize bytes (at most 8).
		/// </summary>
		public static long GetSignedMaxValue(int dataSize)
		{
			return (long)(GetUnsignedMaxValue(dataSize) >> 1);
		}

		public static long GetSignedMinValue(int dataSize)
		{
			return -GetSignedMaxValue(dataSize) - 1;
		}

		public static ulong GetUnsignedMaxValue(int dataSize)
		{
			return dataSize >= 8 ? ulong.MaxValue : (1UL << (dataSize * 8)) - 1;
		}
	}
}
