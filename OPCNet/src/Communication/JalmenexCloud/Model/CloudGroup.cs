using System.Collections.Generic;

namespace OPCNet.Communication.JalmenexCloud.Model
{
	/// <summary>
	/// Устройство или группа в облаке: дочерние группы и параметры.
	/// </summary>
	public class CloudGroup : BaseCloudNode
	{
		public List<BaseCloudNode> ChildNodes { get; set; } = new List<BaseCloudNode>();
	}
}
