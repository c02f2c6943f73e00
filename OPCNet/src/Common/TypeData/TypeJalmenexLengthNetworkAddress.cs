/*
 * Width of a device's network address on a Jalmenex line.
 */
using System.ComponentModel;

namespace OPCNet.Common.TypeData
{
	public enum TypeJalmenexLengthNetworkAddress
	{
		[Description("8 bit")]
		ShortAddress,
		[Description("11 bit")]
		LongAddress
	}
}
