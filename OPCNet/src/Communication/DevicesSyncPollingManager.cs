/*
 * Builds the node's single protocol once, in the constructor, from the node's interface
 * parameters, and hands it with all devices to the base class as one line. The same instance is
 * returned on every Start, so a restart reopens that protocol instead of creating a new one.
 */
using System.Collections.Generic;
using System.Linq;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Logging;
using OPCNet.Model.Configuration.Additional;

namespace OPCNet.Communication
{
	/// <summary>
	/// Одна линия узла: устройства опрашиваются одно за другим через один протокол.
	/// </summary>
	public class DevicesSyncPollingManager : DevicesPollingManager
	{
		public DevicesSyncPollingManager(ILoggingComm loggingComm, ILoggingSys loggingSys, IFactoryCommunicationProtocol factoryCommunicationProtocol,
			ICollection<ICommunicationDevice> devices, IOpcRequestQueue wrapper, TypeCommunicationProtocol typeProtocol, string nodeName, NodeInterfaceParams interfaceParams)
			: base(loggingComm, loggingSys, factoryCommunicationProtocol, devices, wrapper, typeProtocol, nodeName)
		{
			Protocol = factoryCommunicationProtocol.GetInstance(PackageLogging, typeProtocol, interfaceParams);
		}

		protected override IEnumerable<(ICommunicationProtocol Protocol, IList<ICommunicationDevice> Devices)> GetLines()
		{
			// ToList copies the device collection at Start, so devices added later are polled only
			// after the next Start.
			yield return (Protocol, Devices.ToList());
		}
	}
}
