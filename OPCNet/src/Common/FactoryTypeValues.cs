/*
 * Picks the ITypeValues implementation for a protocol family, building a new object on every call,
 * so callers never share one instance.
 */
using System;
using OPCNet.Common.TypeData;
using OPCNet.Communication;
using OPCNet.Communication.Modbus;
using OPCNet.Communication.Jalmenex;
using OPCNet.Communication.JalmenexCloud;
using OPCNet.UIService.Common;

namespace OPCNet.Common
{
	public static class FactoryTypeValues
	{
		/// <summary>
		/// Modbus, Jalmenex and JalmenexCloud are handled. Any other family value throws
		/// ArgumentException.
		/// </summary>
		public static ITypeValues GetInstance(TypeFamilyProtocol familyProtocol)
		{
			switch (familyProtocol)
			{
				case TypeFamilyProtocol.Modbus:
					return new ModbusTypeValues();

				case TypeFamilyProtocol.Jalmenex:
					return new JalmenexTypeValues();

				case TypeFamilyProtocol.JalmenexCloud:
					return new JalmenexCloudTypeValues();

				default:
					// The message joins the parameter name with the family's display string, so
					// the unsupported value appears in the exception text.
					throw new ArgumentException($"Unsupported format of {nameof(familyProtocol)}:" + familyProtocol.ToDisplayString());
			}
		}
	}
}
