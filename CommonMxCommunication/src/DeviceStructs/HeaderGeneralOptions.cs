using System;

namespace CommonMxCommunication.DeviceStructs
{
	/// <summary>
	/// General option bits of a storage container header; the reader keeps them without using any.
	/// </summary>
	[Flags]
	public enum HeaderGeneralOptions : uint
	{
		None = 0
	}
}
