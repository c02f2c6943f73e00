/*
 * Splits a node's devices into one line per device, each with its own protocol, so that every
 * device gets its own polling thread and connection. GetLines runs anew on each Start, so a
 * restart creates fresh protocol instances.
 */
using System.Collections.Generic;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Logging;
using OPCNet.Model.Configuration.Additional;

namespace OPCNet.Communication
{
	/// <summary>
	/// Modbus TCP: у каждого устройства своё соединение (его IP-адрес и порт) и свой поток опроса.
	/// </summary>
	public class DevicesMultiThreadPollingManager : DevicesPollingManager
	{
		public DevicesMultiThreadPollingManager(ILoggingComm loggingComm, ILoggingSys loggingSys, IFactoryCommunicationProtocol factoryCommunicationProtocol,
			ICollection<ICommunicationDevice> devices, IOpcRequestQueue wrapper, TypeCommunicationProtocol typeProtocol, string nodeName, NodeInterfaceParams interfaceParams)
			: base(loggingComm, loggingSys, factoryCommunicationProtocol, devices, wrapper, typeProtocol, nodeName)
		{
		}

		protected override IEnumerable<(ICommunicationProtocol Protocol, IList<ICommunicationDevice> Devices)> GetLines()
		{
			foreach (var device in Devices)
			{
				// The connection parameters come from the device's own configuration, not from the
				// node's interface parameters.
				var address = new NodeInterfaceModbusTcpParams { Address = device.Config.AddressIp, Port = device.Config.PortIp };
				yield return (FactoryCommunicationProtocol.GetInstance(PackageLogging, TypeProtocol, address), new List<ICommunicationDevice> { device });
			}
		}
	}
}
