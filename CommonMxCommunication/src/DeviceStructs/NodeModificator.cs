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

		/// <summary>
		/// Maps a header to its element type; headers 0x06 to 0x08 keep the caller's type, and
		/// unknown headers throw.
		/// </summary>
		public ElementType GetElementType(ElementType type)
		{
			switch (Header)
			{
				case 0x80:
				case 0x81:
				case 0x82:
				case 0x90:
					return ElementType.String;
				case 0x06:
				case 0x08:
				case 0x07:
					return type;
				case 0x01:
					return ElementType.String;
				case 0x05:
					return ElementType.Integer;
				case 0x00:
				case 0x02:
				case 0x03:
				case 0x04:
				case 0x09:
				case 0x0a:
				case 0x0b:
				case 0x0c:
					return ElementType.Integer;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Any header with the high bit set is read as carrying a length byte.
		/// </summary>
		public static bool IsDynamicSize(byte header)
		{
			return (header & 0x80) == 0x80;
		}

		/// <summary>
		/// These headers take their payload length from the node's property.
		/// </summary>
		public static bool IsPropertyBasedSize(byte header)
		{
			return ((header == 0x06) || (header == 0x07) || (header == 0x08));
		}
	}
}
