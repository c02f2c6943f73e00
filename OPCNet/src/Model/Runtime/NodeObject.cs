/*
 * Runtime node that keeps its configuration and the line protocol assigned to it while the server
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using OPCNet.Communication;
using OPCNet.Model.Configuration;

namespace OPCNet.Model.Runtime
{
	public class NodeObject : BaseObject
	{
		public NodeObject(NodeElement config)
			: base(config)
		{
			Config = config;
		}

		public NodeElement Config { get; }

		/// <summary>
		/// Протокол линии узла, пока сервер работает.
		/// </summary>
		public ICommunicationProtocol Protocol { get; set; }

		/// <summary>
		/// A new list is filtered from the children on every read, so adding to or removing from it
		/// leaves the child elements unchanged.
		/// </summary>
		public List<DeviceObject> Devices => ChildElements.OfType<DeviceObject>().ToList();
	}
}
