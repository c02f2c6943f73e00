/*
 * Holds the decoded storage header fields. From one packed byte it derives the sizes, in bytes, of
 * a node's value pointer, property field and descriptor field.
 */
using System.Collections.Specialized;

namespace CommonMxCommunication.DeviceStructs
{
	public struct StorageContainerHeader
	{
		public ushort Crc16;
		public byte ConfigurationAge;
		public byte ConfigurationVersion;
		public uint ConfigurationBodySize;
		public HeaderGeneralOptions GeneralOptions;
		public uint NodeOffset;
		public uint StringOffset;
		public byte AddressSizeBitField;

		public int NodeValueSize
		{
			get
			{
				BitVector32 addressSizeBitsVector=new BitVector32(AddressSizeBitField);
				BitVector32.Section nodeValueSizeBits = BitVector32.CreateSection(0x3);
				// Bits 0-1 give a size of 1 to 4 bytes; for example, 0b10 gives 3.
				return addressSizeBitsVector[nodeValueSizeBits]+1;
			}
		}
		public int PropertySize
		{
			get
			{
				BitVector32 addressSizeBitsVector = new BitVector32(AddressSizeBitField);
				BitVector32.Section nodeValueSizeBits = BitVector32.CreateSection(0x3);
				// The section after a 0x3 mask is bit 2, which gives a size of 1 or 2 bytes.
				BitVector32.Section nodePropertySizeBitsVector = BitVector32.CreateSection(0x1, nodeValueSizeBits);
				return addressSizeBitsVector[nodePropertySizeBitsVector]+1;
			}
		}
		public int DescriptorSize
		{
			get
			{
				BitVector32 addressSizeBitsVector = new BitVector32(AddressSizeBitField);
				// A section with a maximum of 0x4 takes bits 0-2, so the descriptor bit after it
				// is bit 3, which gives a size of 1 or 2 bytes.
				BitVector32.Section nodeValueSizeBits = BitVector32.CreateSection(0x4);
				BitVector32.Section nodeDescriptorSizeBitsVector = BitVector32.CreateSection(0x1,nodeValueSizeBits);
				return addressSizeBitsVector[nodeDescriptorSizeBitsVector]+1;
			}
		}
	}
}
