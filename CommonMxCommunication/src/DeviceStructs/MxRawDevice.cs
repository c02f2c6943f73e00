/*
 * Holds a device's raw program bytes, its storage container bytes and its container ids in
 * get-only properties set by the constructor; MxProtocolDevice exposes the ids as
 * DeviceContainers.
 */
using System.Collections.Generic;

namespace CommonMxCommunication.DeviceStructs
{
    public class MxRawDevice
    {
        public byte[] StorageContainer { get; }
        public byte[] DeviceProgram { get; }
        public IEnumerable<int> ContainersIds { get; }

        public MxRawDevice(byte[] deviceProgram, byte[] storageContainer, IEnumerable<int> containersIds)
        {
            DeviceProgram = deviceProgram;
            StorageContainer = storageContainer;
            ContainersIds = containersIds;
        }

    }
}
