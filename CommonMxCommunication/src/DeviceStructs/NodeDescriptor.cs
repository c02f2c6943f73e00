/*
 * Wraps a descriptor's raw bytes, which Node parses into modificators. The debugger shows them as
 * code page 1251 text.
 */
using System.Diagnostics;

namespace CommonMxCommunication.DeviceStructs
{
	[DebuggerDisplay("{System.Text.Encoding.GetEncoding(1251).GetString(Data)}")]
	public struct NodeDescriptor
	{
		public byte[] Data { get; private set; }

		public NodeDescriptor(byte[] data) : this()
		{
			Data = data;
		}
	}
}
