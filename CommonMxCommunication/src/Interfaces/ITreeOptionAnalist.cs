using System.Collections.Generic;
using CommonMxCommunication.DeviceStructs;
using Configurer.CommonObjects.DeviceInfoClasses;

namespace CommonMxCommunication.Interfaces
{
	/// <summary>
	/// Gives a node the options its place in the tree calls for.
	/// </summary>
	public interface ITreeOptionAnalist
	{
		void SetNodeOptions(Node node, List<AdditionalStatus> additionalStatuses);
	}
}
