using System.ComponentModel;

namespace OPCNet.Common.TypeData
{
	/// <summary>
	/// Семейство протоколов: устройства и теги одного семейства имеют одинаковые параметры.
	/// </summary>
	public enum TypeFamilyProtocol
	{
		[Description("Modbus")]
		Modbus,
		[Description("Jalmenex")]
		Jalmenex,
		[Description("Jalmenex Cloud")]
		JalmenexCloud
	}
}
