/*
 * Decodes 2-, 3-, 4- or 8-byte device floats as decimal and encodes them back. The 2- and 3-byte
 * forms are the top bytes of a 32-bit single, and any other length throws.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using CommonMxCommunication.DeviceStructs;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class FloatModbusConveter : BaseSimpleTypeConverter
	{
		[DataMember]
		private readonly int _dataLength;

		public FloatModbusConveter(int dataLength)
		{
			_dataLength = dataLength;
		}

		public override object Convert(byte[] rawValue)
		{
			switch (_dataLength)
			{
				case 2:
					// The device bytes fill the top of the single and the low bytes are zero. For
					// example, two bytes become the upper half of the 4-byte pattern.
					return (decimal)BitConverter.ToSingle(new byte[] { 0, 0, rawValue[0], rawValue[1] }, 0);
				case 3:
					return (decimal)BitConverter.ToSingle(new byte[] { 0, rawValue[0], rawValue[1], rawValue[2] }, 0);
				case 4:
					return (decimal)BitConverter.ToSingle(rawValue, 0);
				case 8:
					return (decimal)BitConverter.ToDouble(rawValue, 0);
				default:
					throw new ArgumentOutOfRangeException(ValueTypes.Float.ToString());
			}
		}

		public override byte[] ConvertBack(object value)
		{
			if (_dataLength < 5)
			{
				// Skip drops the low bytes and keeps the top bytes that Convert reads. On a
				// little-endian machine, length 2 keeps bytes 2 and 3 of the single.
				return BitConverter.GetBytes((float)(decimal)value).Skip(4 - _dataLength).ToArray();
			}
			else
			{
				return BitConverter.GetBytes((double)(decimal)value).ToArray();
			}
		}

		public override string ValueType
		{
			get { return $"{Properties.Resources.FloatValueType} {_dataLength * 8}"; }
		}
	}
}
