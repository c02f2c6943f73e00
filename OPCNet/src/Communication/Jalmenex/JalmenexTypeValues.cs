namespace OPCNet.Communication.Jalmenex
{
	/// <summary>
	/// Поле данных параметра: Float - 4 байта IEEE 754, целые - старшим байтом вперёд, String - ASCII.
	/// </summary>
	public class JalmenexTypeValues : TypeValues
	{
		public JalmenexTypeValues()
			: base(("Float", typeof(float)), ("Int16", typeof(short)), ("Int32", typeof(int)), ("String", typeof(string)))
		{
		}
	}
}
