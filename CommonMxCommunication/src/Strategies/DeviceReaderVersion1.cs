/*
 * Version-1 parser for the decrypted program layout. GetMxRawDevice scans the container table into
 * _containers and then uses it to cut out storage container 2 and list all container ids. Because
 * those helpers read that shared field, GetMxRawDevice must run before them on each program.
 * ReadStorageContainerVersion skips the storage container's prefix and its areas, and returns one
 * byte of the configuration block that follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Interfaces;

namespace CommonMxCommunication.Strategies
{
    internal class DeviceReaderVersion1 : IDeviceProgramReaderStrategy
    {
        /// <summary>
        /// Maps container id to byte offset; replaced on every GetMxRawDevice call.
        /// </summary>
        private ILookup<int, int> _containers;

        private const int StorageContainerId = 2;

        public MxRawDevice GetMxRawDevice(byte[] workingProgram)
        {
            _containers = ContainersOffsets(workingProgram);
            return new MxRawDevice(workingProgram, GetStorageContainer(workingProgram), GetProgramContainersIds());
        }

        public int ReadStorageContainerVersion(byte[] storageContainer)
        {
            var configuration = ReadConfiguration(storageContainer);

            // The version is the byte at index 2 of the configuration block; the same constant
            // that names the storage container id is used as this index.
            return configuration[StorageContainerId];
        }

        private byte[] GetStorageContainer(byte[] workingProgram)
        {
            if (_containers.Contains(StorageContainerId))
            {
                // If the id appears more than once, the first occurrence is used.
                var offset = _containers[StorageContainerId].First();

                // The length comes from the container's own size field at offset+4. It includes
                // the 8-byte id/size header, so the slice keeps that header.
                var length = BitConverter.ToInt32(workingProgram.Skip(offset + 4).Take(4).ToArray(), 0);

                return workingProgram.Skip(offset).Take(length).ToArray();
            }

            // No storage container means the program cannot be parsed; the exception carries no
            // message.
            throw new ArgumentException();
        }

        private IEnumerable<int> GetProgramContainersIds()
        {
            // Lookup keys, so each distinct id appears once even if it is repeated in the table.
            return from container in _containers
                select container.Key;
        }

        /// <summary>
        /// Получение описания контейнеров в рабочей программе
        /// </summary>
        /// <param name="workingProgram">Рабочая программа</param>
        /// <returns>Список кортежей: номер контейнера и смещение в рабочей программе</returns>
        private ILookup<int, int> ContainersOffsets(byte[] workingProgram)
        {
            var list = new List<Tuple<int, int>>();

            // The container count sits at bytes 16–19, and the first container starts at byte 20.
            var count = BitConverter.ToInt32(workingProgram.Skip(16).Take(4).ToArray(), 0);

            // Containers lie back to back, each starting with a 4-byte id and a 4-byte size that
            // counts the whole container. With a count of 2 and a first size of 100, the entries
            // sit at offsets 20 and 120.
            var offset = 20;

            for (var i = 0; i < count; i++)
            {
                // At least 8 bytes must remain to read the id and the size.
                if (offset > workingProgram.Length - 8)
                    throw new ArgumentException();

                var key = BitConverter.ToInt32(workingProgram.Skip(offset).Take(4).ToArray(), 0);
                var size = BitConverter.ToInt32(workingProgram.Skip(offset + 4).Take(4).ToArray(), 0);

                // A size of zero or less would stop the offset from advancing. A size past the end
                // of the buffer would point outside the program.
                if (size <= 0 || size > workingProgram.Length - offset)
                    throw new ArgumentException();

                list.Add(new Tuple<int, int>(key, offset));

                offset += size;
            }

            return list.ToLookup(container => container.Item1, container => container.Item2);
        }

        private byte[] ReadConfiguration(byte[] storageContainer)
        {
            // The fields after the 16-byte prefix give the property area size (0), the string area
            // size (4) and the stream entry count (20). After the 24-byte area header, the reader
            // skips those areas, with 8 bytes per stream entry. Property 10, string 20 and stream
            // 3 skip 16+24+24+10+20 = 94 bytes.
            storageContainer = storageContainer.Skip(16).ToArray();

            var propertyAreaSize = BitConverter.ToInt32(storageContainer.Skip(0).Take(4).ToArray(), 0);
            var stringAreaSize = BitConverter.ToInt32(storageContainer.Skip(4).Take(4).ToArray(), 0);
            var streamAreaSize = BitConverter.ToInt32(storageContainer.Skip(20).Take(4).ToArray(), 0);

            storageContainer = storageContainer.Skip(24).ToArray();

            return storageContainer.Skip(8 * streamAreaSize + propertyAreaSize + stringAreaSize).ToArray();
        }
    }
}
