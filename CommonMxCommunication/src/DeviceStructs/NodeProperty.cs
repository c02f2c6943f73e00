/*
 * Overlays the raw property bytes to read a node's value type, size and flags with bit masks.
 * Several fields share offsets, so each getter is a different view of the same first three bytes.
 */
using System.Runtime.InteropServices;
using CommonMxCommunication.ExtensionMethods;

namespace CommonMxCommunication.DeviceStructs
{
	[StructLayout(LayoutKind.Explicit)]
	public struct NodeProperty
	{
		[FieldOffset(0)]
		private readonly byte _typeAndSize;
		[FieldOffset(1)]
		private readonly byte _sizePackedAndEmpty;
		[FieldOffset(0)]
		private readonly short _typeSizePackedAndEmpty;
		[FieldOffset(0)]
		private readonly byte _complexType;
		[FieldOffset(1)]
		private readonly byte _complexTypeAndProperties;
		[FieldOffset(2)]
		private readonly byte _valueAddresAndAlwaysOne;

		/// <summary>
		/// The type is the low four bits of the first byte.
		/// </summary>
		public ValueTypes ValueType { get { return (ValueTypes) (_typeAndSize & 15); }}

		public bool IsPacked
		{
			get { return ((byte) (_sizePackedAndEmpty >> 3)) == 1; }
		}

	    public bool IsWriteOnly
	    {
            get { return (_complexTypeAndProperties & 0x10) != 0x10; }
	    }

		public int ComplexType{get { return _typeSizePackedAndEmpty.ValueFromRange(0, 11); }}

		public int FullValue
		{
			// Puts the third byte above the first two read unsigned, giving a 24-bit value.
			get { return (ushort)_typeSizePackedAndEmpty + (_valueAddresAndAlwaysOne << 16); }
		}

		public long ValueSize
		{
			get
			{
				// Adds bits 4-7 of the first byte to bits 0-2 of the second byte shifted up four.
				// For example, bytes 0x35 and 0x02 give 3 + 32 = 35.
				int upperByte = _typeAndSize >> 4;
				int lower = (_sizePackedAndEmpty & 7)<<4;
				return upperByte + lower;
			}
		}
	}
}
