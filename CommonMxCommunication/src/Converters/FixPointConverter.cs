/*
 * Reads a signed device integer and pairs it with a decimal point position, producing a FixPoint.
 * The position comes from the node's point-position modificator and is 0 when that modificator is
 * absent. Writing back stores only the integer part.
 */
using System.Linq;
using System.Runtime.Serialization;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;
using Configurer.CommonObjects.ValueTypes;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class FixPointConverter : IModbusValueConverter
	{
		[DataMember]
		private int _dataLength;
		[DataMember]
		internal readonly int PointPosition;

		public FixPointConverter(int dataLength, Node node)
		{
			_dataLength = dataLength;
			var pointPositionModificator = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.FixPointPosition);
			var converter=new SignedModbusConverter(1);
			// The position is read as one sign-extended byte, so it can be negative.
			PointPosition = pointPositionModificator.Value != null ? System.Convert.ToInt32(converter.Convert(pointPositionModificator.Value)) : 0;
		}

		public object Convert(byte[] rawValue)
		{
			return new FixPoint((long)new SignedModbusConverter(_dataLength).Convert(rawValue), PointPosition);
		}

		public byte[] ConvertBack(object value)
		{
			var intValue = (FixPoint)value;
			return new SignedModbusConverter(_dataLength).ConvertBack(intValue.Value);
		}

		public object Update(byte[] rawValue, object oldValue)
		{
			var fixPointValue = (FixPoint) oldValue;
			// Uses the old value's point position instead of PointPosition, so a refresh keeps
			// whatever position the existing value carries.
			return new FixPoint((long)new SignedModbusConverter(_dataLength).Convert(rawValue), fixPointValue.PointPosition);
		}

		public string ValueType
		{
			get { return $"{Properties.Resources.FixPointValueType} {_dataLength * 8}"; }
		}
	}
}
