using Newtonsoft.Json;
using OPCNet.Common.TypeData;

namespace OPCNet.Model.Configuration.Additional
{
	/// <summary>
	/// Где тег лежит в устройстве; свои у каждого семейства протоколов.
	/// </summary>
	public abstract class TagParams
	{
		[JsonIgnore]
		public abstract TypeFamilyProtocol Family { get; }

		public static TagParams Create(TypeFamilyProtocol family)
		{
			switch (family)
			{
				case TypeFamilyProtocol.Jalmenex:
					return new TagJalmenexParams();
				case TypeFamilyProtocol.JalmenexCloud:
					return new TagJalmenexCloudParams();
				default:
					return new TagModbusParams();
			}
		}
	}

	public class TagModbusParams : TagParams
	{
		public override TypeFamilyProtocol Family => TypeFamilyProtocol.Modbus;

		public TypeModbusRegister Register { get; set; } = TypeModbusRegister.HoldingRegister;

		public int Address { get; set; }
	}

	public class TagJalmenexParams : TagParams
	{
		public override TypeFamilyProtocol Family => TypeFamilyProtocol.Jalmenex;

		/// <summary>
		/// Имя параметра прибора и его индекс (-1: без индекса).
		/// </summary>
		public string ParameterName { get; set; }

		public int Index { get; set; } = -1;
	}

	public class TagJalmenexCloudParams : TagParams
	{
		public override TypeFamilyProtocol Family => TypeFamilyProtocol.JalmenexCloud;

		/// <summary>
		/// Идентификатор параметра в облаке.
		/// </summary>
		public int ExtId { get; set; }
	}
}
