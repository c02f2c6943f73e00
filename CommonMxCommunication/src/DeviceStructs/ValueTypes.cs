using Configurer.CommonObjects.ConfigurationClasses;

namespace CommonMxCommunication.DeviceStructs
{
	/// <summary>
	/// Value type of a node, as the low four bits of its property give it.
	/// </summary>
	public enum ValueTypes
	{
		Unsigned = 0,
		Signed = 1,
		Float = 2,
		FixPointFloat = 3,
		/// <summary>
		/// Its size is counted in bits.
		/// </summary>
		Enum = 4,
		String = 5,
		/// <summary>
		/// Seconds from ProtocolDefaultValues.BaseProtocolDate.
		/// </summary>
		DateTime = 6,
		Date = 7,
		/// <summary>
		/// Seconds.
		/// </summary>
		Time = 8,
		Stream = 9
	}

	public static class ValueTypesExtensions
	{
		/// <summary>
		/// The element type of a parameter holding a value of this type.
		/// </summary>
		public static ElementType ToElementType(this ValueTypes type)
		{
			switch (type)
			{
				case ValueTypes.Unsigned:
					return ElementType.Unsigned;
				case ValueTypes.Signed:
					return ElementType.Signed;
				case ValueTypes.Float:
					return ElementType.Float;
				case ValueTypes.FixPointFloat:
					return ElementType.Fixpoint;
				case ValueTypes.Enum:
					return ElementType.Enum;
				case ValueTypes.String:
					return ElementType.String;
				case ValueTypes.DateTime:
				case ValueTypes.Date:
					return ElementType.DateTime;
				case ValueTypes.Time:
					return ElementType.Time;
				default:
					return ElementType.Raw;
			}
		}
	}
}
