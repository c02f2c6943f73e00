using System.Runtime.CompilerServices;
using System.Text;

namespace CommonMxCommunication.Helpers
{
	/// <summary>
	/// The device's texts use code pages 1251 and 850, which .NET offers only once their provider is registered;
	/// this is done before any code of this library runs.
	/// </summary>
	internal static class CodePages
	{
#pragma warning disable CA2255 // the library registers what its own code needs, whoever calls it first
		[ModuleInitializer]
		internal static void Register()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}
#pragma warning restore CA2255
	}
}
