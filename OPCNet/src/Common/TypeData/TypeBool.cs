/*
 * A yes/no choice whose Description gives the text shown.
 */
using System.ComponentModel;

namespace OPCNet.Common.TypeData
{
	public enum TypeBool
	{
		[Description("No")]
		False = 0,
		[Description("Yes")]
		True = 1
	}
}
