/*
 * Creates a protocol instance for a protocol type and its interface parameters, and gives the
 * table of tag value types that a node's protocol uses.
 */
using OPCNet.Common.TypeData;
using OPCNet.Communication;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;

namespace OPCNet.Common.Interfaces
{
	public interface IFactoryCommunicationProtocol
	{
		ICommunicationProtocol GetInstance(IPackageLogging logging, TypeCommunicationProtocol typeProtocol, NodeInterfaceParams nodeInterfaceParams);

		ITypeValues GetProtocolTypeValues(NodeElement nodeCfg);
	}
}
