/*
 * Says whether a tag can only be read or can also be written.
 */
using System.ComponentModel;

namespace OPCNet.Common.TypeData
{
	public enum TypeAccessPermissions
	{
		[Description("Read")]
		Read,
		[Description("Read/write")]
		ReadWrite
	}
}
