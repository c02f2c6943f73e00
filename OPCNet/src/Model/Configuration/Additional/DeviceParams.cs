/*
 * Per-device settings that depend on the protocol family. The base class reports its family and
 * the protocols it allows, and Create builds the matching subclass with default values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using OPCNet.Common.TypeData;

namespace OPCNet.Model.Configuration.Additional
{
	/// <summary>
	/// Параметры устройства, свои у каждого семейства протоколов.
	/// </summary>
	public abstract class DeviceParams
	{
		/// <summary>
		/// Family and Protocols are fixed by the subclass, so they are left out of the JSON.
		/// </summary>
		[JsonIgnore]
		public abstract TypeFamilyProtocol Family { get; }

		[JsonIgnore]
		public abstract IEnumerable<TypeCommunicationProtocol> Protocols { get; }

		/// <summary>
		/// Every family except the two Jalmenex ones, Modbus included, gets Modbus parameters.
		/// </summary>
		public static DeviceParams Create(TypeFamilyProtocol family)
		{
			switch (family)
			{
				case TypeFamilyProtocol.Jalmenex:
					return new DeviceJalmenexParams();
				case TypeFamilyProtocol.JalmenexCloud:
					return new DeviceJalmenexCloudParams();
				default:
					return new DeviceModbusParams();
			}
		}
	}

	public class DeviceModbusParams : DeviceParams
	{
		public override TypeFamilyProtocol Family => TypeFamilyProtocol.Modbus;

		/// <summary>
		/// Each read returns a new array of the three Modbus variants this family accepts.
		/// </summary>
		public override IEnumerable<TypeCommunicationProtocol> Protocols => new[] { TypeCommunicationProtocol.ModbusRtu, TypeCommunicationProtocol.ModbusAscii, TypeCommunicationProtocol.ModbusTcp };

		/// <summary>
		/// 32-битные значения: младшее слово в первом регистре.
		/// </summary>
		public bool ReverseWordOrder { get; set; }
	}

	public class DeviceJalmenexParams : DeviceParams
	{
		public override TypeFamilyProtocol Family => TypeFamilyProtocol.Jalmenex;

		public override IEnumerable<TypeCommunicationProtocol> Protocols => new[] { TypeCommunicationProtocol.Jalmenex };

		/// <summary>
		/// New devices start with a short network address.
		/// </summary>
		public TypeJalmenexLengthNetworkAddress LengthAddress { get; set; } = TypeJalmenexLengthNetworkAddress.ShortAddress;
	}

	public class DeviceJalmenexCloudParams : DeviceParams
	{
		public override TypeFamilyProtocol Family => TypeFamilyProtocol.JalmenexCloud;

		public override IEnumerable<TypeCommunicationProtocol> Protocols => new[] { TypeCommunicationProtocol.JalmenexCloud };

		/// <summary>
		/// Идентификатор устройства в облаке.
		/// </summary>
		public int ExtId { get; set; }
	}
}
