/*
 * Treats null, empty and whitespace-only strings as missing.
 */
namespace OPCNet.Common
{
	public static class HelperValidateText
	{
		public static bool IsStringMissing(this string value)
		{
			return string.IsNullOrEmpty(value) || value.Trim() == string.Empty;
		}
	}
}
