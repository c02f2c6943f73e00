/*
 * Holds one parsed descriptor entry: a header code, its payload length and the payload bytes. The
 * static tests tell Node how to find the payload length. GetElementType maps a header to the kind
 * of value its payload carries, passing through the node's own type for default, minimum and
 * maximum values. Unknown headers throw.
 */
using System;
using Configurer.CommonObjects.ConfigurationClasses;

namespace CommonMxCommunication.DeviceStructs
{
	public struct NodeModificator
	{
		public int Size { get; set; }
		public int Header { get; private set; }
		public byte[] Value { get; set; }

		public NodeModificator(int size, int header, byte[] value)
			: this()
		{
			Size = size;
			Header = header;
			Value = value;
		}

		public ElementType GetElementType(ElementType type)
		{
			switch (Header)
			{
				case ModificatorsValues.NodeNameDeafult:
				case ModificatorsValues.NodeNameEn:
				case ModificatorsValues.NodeNameRu:
				case ModificatorsValues.NodeNameEmbedView:
					return ElementType.String;
				case ModificatorsValues.DefaultValue:
				case ModificatorsValues.MaxValue:
				case ModificatorsValues.MinValue:
					return type;
				case ModificatorsValues.JalmenexHashName:
					return ElementType.String;
				case ModificatorsValues.FixPointPosition:
					return ElementType.Integer;
				case ModificatorsValues.AccessRights:
				case ModificatorsValues.ParameterIndex:
				case ModificatorsValues.ModbusRegister:
				case ModificatorsValues.Password:
				case ModificatorsValues.DesiredView:
				case ModificatorsValues.StringValueNumber:
				case ModificatorsValues.CodesysChannel:
				case ModificatorsValues.ConfigAccessRights:
					return ElementType.Integer;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public static bool IsDynamicSize(byte header)
		{
			// A set top bit means the length is stored in the byte right after the header.
			return (header & 0x80) == 0x80;
		}

		public static bool IsPropertyBasedSize(byte header)
		{
			// Default, minimum and maximum payloads are as long as the node's value, which Node
			// works out from the property.
			return ((header == ModificatorsValues.DefaultValue) || (header == ModificatorsValues.MinValue) || (header == ModificatorsValues.MaxValue));
		}
	}
}
