/*
 * Runtime counterpart of a group configuration element, with nothing beyond what the base object
 * takes from its configuration.
 */
using OPCNet.Model.Configuration;

namespace OPCNet.Model.Runtime
{
	public class GroupObject : BaseObject
	{
		public GroupObject(GroupElement config)
			: base(config)
		{
		}
	}
}
