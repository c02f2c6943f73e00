/*
 * Builds the polling manager for one node from its configuration. It is given both logs, the
 * protocol factory, the node's devices and the shared write queue.
 */
using System.Collections.Generic;
using OPCNet.Communication;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Logging;
using OPCNet.Model.Configuration;

namespace OPCNet.Common.Interfaces
{
	public interface IFactoryDevicesPollingManager
	{
		IDevicesPollingManager GetInstance(ILoggingComm loggingComm, ILoggingSys loggingSys,
			IFactoryCommunicationProtocol factoryCommunicationProtocol, ICollection<ICommunicationDevice> devices, IOpcRequestQueue wrapper,
			NodeElement nodeCfg);
	}
}
