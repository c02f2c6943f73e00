namespace OPCNet.Communication.Modbus
{
	/// <summary>
	/// Bool - бит (coil, discrete input) или регистр не равный 0; 32-битные типы занимают два регистра.
	/// </summary>
	public class ModbusTypeValues : TypeValues
	{
		public ModbusTypeValues()
			: base(("Bool", typeof(bool)), ("Int16", typeof(short)), ("UInt16", typeof(ushort)), ("Int32", typeof(int)), ("UInt32", typeof(uint)), ("Float", typeof(float)))
		{
		}
	}
}
