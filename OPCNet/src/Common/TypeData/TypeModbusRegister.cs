using System.ComponentModel;

namespace OPCNet.Common.TypeData
{
	/// <summary>
	/// Область памяти Modbus, в которой лежит значение тега.
	/// </summary>
	public enum TypeModbusRegister
	{
		[Description("Coil")]
		Coil,
		[Description("Discrete input")]
		DiscreteInput,
		[Description("Holding register")]
		HoldingRegister,
		[Description("Input register")]
		InputRegister
	}
}
