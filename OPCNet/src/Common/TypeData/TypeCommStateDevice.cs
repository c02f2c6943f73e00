/*
 * The communication state of a device, as set by the polling loop.
 */
using System.ComponentModel;

namespace OPCNet.Common.TypeData
{
	public enum TypeCommStateDevice
	{
		[Description("Not polled")]
		NotPolled,
		[Description("OK")]
		Ok,
		[Description("Error")]
		Error,
		[Description("Disabled")]
		Disabled
	}
}
