/*
 * Pairs each data type name of JalmenexCloud tags with the CLR type its values take.
 */
namespace OPCNet.Communication.JalmenexCloud
{
	public class JalmenexCloudTypeValues : TypeValues
	{
		public JalmenexCloudTypeValues()
			: base(("Float", typeof(float)), ("Int32", typeof(int)), ("Bool", typeof(bool)), ("String", typeof(string)))
		{
		}
	}
}
