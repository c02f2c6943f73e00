/*
 * Lists the node protocols with their display names and groups them into protocol families.
 */
using System.ComponentModel;

namespace OPCNet.Common.TypeData
{
	/// <summary>
	/// Протокол, по которому узел опрашивает свои устройства.
	/// </summary>
	public enum TypeCommunicationProtocol
	{
		[Description("Modbus RTU")]
		ModbusRtu,
		[Description("Modbus ASCII")]
		ModbusAscii,
		[Description("Modbus TCP")]
		ModbusTcp,
		[Description("Jalmenex")]
		Jalmenex,
		[Description("Jalmenex Cloud")]
		JalmenexCloud
	}

	public static class TypeCommunicationProtocolExtensions
	{
		public static TypeFamilyProtocol ToFamily(this TypeCommunicationProtocol protocol)
		{
			// Only the two Jalmenex values have families of their own. Every other value, the
			// three Modbus variants included, maps to the Modbus family.
			switch (protocol)
			{
				case TypeCommunicationProtocol.Jalmenex:
					return TypeFamilyProtocol.Jalmenex;
				case TypeCommunicationProtocol.JalmenexCloud:
					return TypeFamilyProtocol.JalmenexCloud;
				default:
					return TypeFamilyProtocol.Modbus;
			}
		}
	}
}
