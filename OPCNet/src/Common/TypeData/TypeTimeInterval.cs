/*
 * Unit of a configured time interval, with the short display name.
 */
using System.ComponentModel;

namespace OPCNet.Common.TypeData
{
	public enum TypeTimeInterval
	{
		[Description("ms")]
		Millisecond,
		[Description("s")]
		Second,
		[Description("min")]
		Minute,
		[Description("h")]
		Hour
	}
}
