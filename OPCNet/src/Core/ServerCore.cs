/*
 * Turns the current configuration into a tree of runtime objects and starts one polling manager
 * per node that has devices. Start stops any earlier run, rebuilds Server through the recursive
 * Build, then gives each node's devices, the node's config and the shared request queue Wrapper to
 * a manager from the factory, and takes the node's Protocol back from it. Stop halts and drops all
 * managers, and their count alone decides IsRunning.
 */
using System.Collections.Generic;
using System.Linq;
using OPCNet.Common.Interfaces;
using OPCNet.Communication;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Configuration.Configurations;
using OPCNet.Logging;
using OPCNet.Model.Configuration;
using OPCNet.Model.Runtime;

namespace OPCNet.Core
{
	/// <summary>
	/// Работающий сервер: объекты среды исполнения, построенные по текущей конфигурации, и менеджер опроса на каждый узел.
	/// Чтения и записи тегов идут через Wrapper.
	/// </summary>
	public class ServerCore
	{
		private readonly IConfiguratorManager _configuratorManager;
		private readonly IFactoryCommunicationProtocol _factoryCommunicationProtocol;
		private readonly IFactoryDevicesPollingManager _factoryDevicesPollingManager;
		private readonly ILoggingSys _loggingSys;
		/// <summary>
		/// Non-empty only between a Start that found devices and the next Stop.
		/// </summary>
		private readonly List<IDevicesPollingManager> _pollingManagers = new List<IDevicesPollingManager>();

		public ServerCore(IConfiguratorManager configuratorManager, IFactoryCommunicationProtocol factoryCommunicationProtocol,
			IFactoryDevicesPollingManager factoryDevicesPollingManager, ILoggingComm loggingComm, ILoggingSys loggingSys)
		{
			_configuratorManager = configuratorManager;
			_factoryCommunicationProtocol = factoryCommunicationProtocol;
			_factoryDevicesPollingManager = factoryDevicesPollingManager;
			_loggingSys = loggingSys;
			LogComm = loggingComm;
			// Server is never null, even before the first Start.
			Server = new ServerObject(new ServerElement());
		}

		public ServerObject Server { get; private set; }

		public IOpcRequestQueue Wrapper { get; } = new OpcRequestQueue();

		public ILoggingComm LogComm { get; }

		public bool IsRunning => _pollingManagers.Count > 0;

		public void Start()
		{
			// Drops the managers of an earlier run, so a second Start rebuilds them rather than
			// doubling them.
			Stop();
			// The configuration root must be a ServerElement, or the cast fails.
			Server = (ServerObject) Build(_configuratorManager.Configuration.Server);
			// If no node has devices, no manager starts, so IsRunning stays false even though the
			// start is logged.
			foreach (var node in Server.Nodes.Where(n => n.Devices.Count > 0))
			{
				var manager = _factoryDevicesPollingManager.GetInstance(LogComm, _loggingSys, _factoryCommunicationProtocol,
					node.Devices.Cast<ICommunicationDevice>().ToList(), Wrapper, node.Config);
				node.Protocol = manager.Protocol;
				_pollingManagers.Add(manager);
				manager.Start();
			}
			LogComm.Info(Server.Name, "Server started");
		}

		public void Stop()
		{
			if (!IsRunning) return;
			_pollingManagers.ForEach(m => m.Stop());
			_pollingManagers.Clear();
			LogComm.Info(Server.Name, "Server stopped");
		}

		private static BaseObject Build(TreeObject element)
		{
			BaseObject runtime;
			switch (element)
			{
				case ServerElement server:
					runtime = new ServerObject(server);
					break;
				case NodeElement node:
					runtime = new NodeObject(node);
					break;
				case DeviceElement device:
					runtime = new DeviceObject(device);
					break;
				case GroupElement group:
					runtime = new GroupObject(group);
					break;
				// Every other element must be a TagElement, or the cast throws.
				default:
					runtime = new TagObject((TagElement) element);
					break;
			}
			foreach (var child in element.ChildElements)
			{
				// Recursion gives each child its own runtime object, in the same order as the
				// configuration.
				runtime.ChildElements.Add(Build(child));
			}
			return runtime;
		}
	}
}
