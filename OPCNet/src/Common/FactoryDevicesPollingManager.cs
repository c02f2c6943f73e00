/*
 * Chooses how a node's devices are polled. A Modbus TCP node gets a
 * DevicesMultiThreadPollingManager, and every other protocol gets a DevicesSyncPollingManager.
 * Both are built from the same arguments plus the node's protocol type, full name and interface
 * parameters.
 */
using System;
using System.Collections.Generic;
using OPCNet.Communication;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Logging;
using OPCNet.Model.Configuration;

namespace OPCNet.Common
{
	/// <summary>
	/// Фабрика для получения экземпляра класса, 
	/// </summary>
	public class FactoryDevicesPollingManager : IFactoryDevicesPollingManager
	{
		public IDevicesPollingManager GetInstance(ILoggingComm loggingComm, ILoggingSys loggingSys,
			IFactoryCommunicationProtocol factoryCommunicationProtocol, ICollection<ICommunicationDevice> devices, IOpcRequestQueue wrapper,
			NodeElement nodeCfg)
		{
			// A null nodeCfg is not checked here and fails when its TypeProtocol is read below.
			if (loggingComm == null) throw new ArgumentNullException(nameof(loggingComm));
			if (loggingSys == null) throw new ArgumentNullException(nameof(loggingSys));
			if (factoryCommunicationProtocol == null) throw new ArgumentNullException(nameof(factoryCommunicationProtocol));
			if (devices == null) throw new ArgumentNullException(nameof(devices));
			if (wrapper == null) throw new ArgumentNullException(nameof(wrapper));

			// Any protocol without its own case falls into the default branch and is polled by
			// DevicesSyncPollingManager.
			switch (nodeCfg.TypeProtocol)
			{
				case TypeCommunicationProtocol.ModbusTcp:
					return new DevicesMultiThreadPollingManager(loggingComm, loggingSys, factoryCommunicationProtocol, devices, wrapper, nodeCfg.TypeProtocol, nodeCfg.FullName, nodeCfg.InterfaceParams);

				default:
					return new DevicesSyncPollingManager(loggingComm, loggingSys, factoryCommunicationProtocol, devices, wrapper, nodeCfg.TypeProtocol, nodeCfg.FullName, nodeCfg.InterfaceParams);
			}

		}
	}
}
