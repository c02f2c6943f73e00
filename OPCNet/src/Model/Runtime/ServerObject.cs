/*
 * Runtime server whose Nodes property returns a fresh list of its NodeObject children on each
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using OPCNet.Model.Configuration;

namespace OPCNet.Model.Runtime
{
	public class ServerObject : BaseObject
	{
		public ServerObject(ServerElement config)
			: base(config)
		{
		}

		public List<NodeObject> Nodes => ChildElements.OfType<NodeObject>().ToList();
	}
}
