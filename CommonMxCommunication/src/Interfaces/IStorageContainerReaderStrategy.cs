using System.Collections.Generic;
using CommonMxCommunication.DeviceStructs;

namespace CommonMxCommunication.Interfaces
{
	/// <summary>
	/// Reads the node trees of a storage container: the configuration tree first, then the complex types.
	/// </summary>
	public interface IStorageContainerReaderStrategy
	{
		List<Node> ReadStorageContainerTree(byte[] storageContainer);
	}
}
