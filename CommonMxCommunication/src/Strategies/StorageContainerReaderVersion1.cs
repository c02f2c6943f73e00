/*
 * Parses a version-1 storage container into a tree of nodes. ReadStorageContainerTree runs a fixed
 * sequence: locate and read the 68-byte header, then the property table, the node and descriptor
 * areas, and the strings, and finally walk the node records. Each step stores its result in fields
 * that later steps read, so the order cannot change and one instance should parse one container at
 * a time. Offsets in the header are relative to _headerPosition. Decoded strings go into the
 * static ContainerStringCollection, which is shared beyond this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Properties;
using Configurer.CommonObjects.DeviceInfoClasses;

namespace CommonMxCommunication.Strategies
{
    public class StorageContainerReaderVersion1 : IStorageContainerReaderStrategy
    {
        private const int HeaderLenght = 68;

        /// <summary>
        /// Start of the header inside the container; every later offset adds it.
        /// </summary>
        private int _headerPosition;

        private StorageContainerHeader _header;

        private List<NodeProperty> _properties;

        private List<NodeDescriptor> _descriptors;

        private readonly List<AdditionalStatus> _additionalStatuses;

        private StorageContainerHeader ReadStorageContainerHeader(byte[] storageContainer)
        {
            _headerPosition = SkipToHeaderPosition(storageContainer);

            return ArraysHelpers
                .ByteArrayToStructure<StorageContainerHeader>(storageContainer.Skip(_headerPosition).Take(HeaderLenght)
                    .ToArray());
        }

        /// <summary>
        /// The property area follows the header directly. It starts with a 2-byte size followed by
        /// 4-byte entries. A size of 10 reads entries at 2 and 6, giving two properties.
        /// </summary>
        private List<NodeProperty> ReadProperties(byte[] storageContainer)
        {
            var propertyStorage = storageContainer.Skip(_headerPosition + HeaderLenght).ToArray();

            var propertySize = BitConverter.ToInt16(propertyStorage.Take(2).ToArray(), 0);

            propertyStorage = propertyStorage.Take(propertySize + 2).ToArray();

            var properties = new List<NodeProperty>();

            for (var k = 2; k < propertySize; k += 4)
            {
                properties.Add(
                    ArraysHelpers.ByteArrayToStructure<NodeProperty>(propertyStorage.Skip(k).Take(4).ToArray()));
            }
            return properties;
        }

        /// <summary>
        /// Each descriptor is prefixed by a one-byte length, so bytes 03 a b c 01 d give [a b c]
        /// and [d]. A zero length yields an empty descriptor and advances one byte. A length
        /// running past the area gives a shortened last descriptor.
        /// </summary>
        private List<NodeDescriptor> ReadDescriptors(byte[] storageContainer, int descriptorOffset,
            short descriptorAreaSize, int descriptorAreaSizeLenght)
        {
            var descriptorStorage =
                storageContainer.Skip(descriptorOffset + descriptorAreaSizeLenght)
                    .Take(descriptorAreaSize)
                    .ToArray();

            var descriptors = new List<NodeDescriptor>();

            var offset = 0;

            while (offset < descriptorStorage.Length)
            {
                var descriptorLenght = descriptorStorage[offset];
                descriptors.Add(new NodeDescriptor(descriptorStorage.Skip(offset + 1).Take(descriptorLenght).ToArray()));

                offset += descriptorLenght + 1;
            }

            return descriptors;
        }

        /// <summary>
        /// The property, string and stream sizes are read at 16, 20 and 36, past a 40-byte fixed
        /// part. With 10, 20 and 3 the header starts at 40+24+10+20 = 94, the same point where
        /// DeviceReaderVersion1 reads its version byte.
        /// </summary>
        private static int SkipToHeaderPosition(byte[] storageContainer)
        {
            var propertyAreaSize = BitConverter.ToInt32(storageContainer.Skip(16).Take(4).ToArray(), 0);
            var stringAreaSize = BitConverter.ToInt32(storageContainer.Skip(20).Take(4).ToArray(), 0);
            var streamAreaSize = BitConverter.ToInt32(storageContainer.Skip(36).Take(4).ToArray(), 0);

            return 40 + 8 * streamAreaSize + propertyAreaSize + stringAreaSize;
        }

        public StorageContainerReaderVersion1(List<AdditionalStatus> additionalStatuses)
        {
            _additionalStatuses = additionalStatuses;
        }

        public List<Node> ReadStorageContainerTree(byte[] storageContainer)
        {
            _header = ReadStorageContainerHeader(storageContainer);

            _properties = ReadProperties(storageContainer);

            // The node area begins at NodeOffset with its own 2-byte size.
            var nodeStorage = storageContainer.Skip((int) _header.NodeOffset + _headerPosition).ToArray();
            var nodeAreaSize = BitConverter.ToInt16(nodeStorage.Take(2).ToArray(), 0);

            // The descriptor area immediately follows the node area, including that area's 2-byte
            // size prefix.
            var descriptorOffset = (int) _header.NodeOffset + 2 + nodeAreaSize + _headerPosition;

            var descriptorAreaSize = BitConverter.ToInt16(storageContainer.Skip(descriptorOffset).Take(2).ToArray(), 0);

            _descriptors = ReadDescriptors(storageContainer, descriptorOffset, descriptorAreaSize, 2);

            // Must run before the tree walk, which may rely on the freshly loaded string
            // collection.
            ReadStrings(storageContainer);

            return ReadConfigurationTree(storageContainer, nodeAreaSize, 2);
        }

        /// <summary>
        /// Strings are zero-terminated and decoded with code page 1251. The static collection is
        /// replaced on each call. Consecutive zeros yield empty strings, so positions are kept.
        /// Trailing bytes with no terminator are dropped.
        /// </summary>
        private void ReadStrings(byte[] storageContainer)
        {
            var stringStorrage =
                storageContainer.Skip(_headerPosition + (int) _header.StringOffset).ToArray();

            var stringAreaSize = BitConverter.ToInt16(stringStorrage.Take(2).ToArray(), 0);

            stringStorrage = stringStorrage.Skip(2).Take(stringAreaSize).ToArray();

            var stringBytes = new List<byte>();

            ContainerStringCollection.StringAreaSize = stringAreaSize;
            ContainerStringCollection.Strings = new List<string>();

            for (var i = 0; i < stringStorrage.Length; i++)
            {
                var symb = stringStorrage[i];

                if (symb != 0)
                {
                    stringBytes.Add(symb);
                }
                else
                {
                    ContainerStringCollection.Strings.Add(Encoding.GetEncoding(1251).GetString(stringBytes.ToArray()));
                    stringBytes.Clear();
                }
            }
        }

        /// <summary>
        /// Node records are stored flat in preorder. Each record is a property binding, then the
        /// value, then the descriptor indexes. A close marker ends the current node. For A, B,
        /// close, close: A (depth 1), B as A's child (depth 2), then back to A (depth 1), then
        /// depth 0, where A is added and the result is [A]. A top-level node never closed is not
        /// returned.
        /// </summary>
        private List<Node> ReadConfigurationTree(byte[] storageContainer, short nodesAreaSize, int nodesAreaSizeLength)
        {
            try
            {
                var configurationTree = storageContainer.Skip(_headerPosition + (int) _header.NodeOffset + nodesAreaSizeLength)
                    .Take(nodesAreaSize)
                    .ToArray();

                // A non-positive record or marker length would keep position from advancing.
                var nodeLenght = _header.NodeValueSize + _header.DescriptorSize + _header.PropertySize;

                var zeroNodeLenght = _header.PropertySize;

                if (nodeLenght <= 0 || zeroNodeLenght <= 0)
                    throw new ArgumentException();

                var position = 0;

                var depth = 0;

                var nodeIndex = 0;

                var levelNodes = new List<Node>();

                Node node = null;

                while (position < nodesAreaSize)
                {
                    if (PeekIsZeroNode(zeroNodeLenght, position, configurationTree))
                    {
                        // Returning to depth zero means a top-level node has
                        // just closed and is added to the result.
                        depth--;

                        position += zeroNodeLenght;

                        if (depth == 0)
                        {
                            levelNodes.Add(node);
                        }

                        // A close marker with no open node dereferences null; that exception, like
                        // every other failure here, is rethrown as TreeConstructingException.
                        node = node.Parent;

                        continue;
                    }

                    // Layout inside a record: binding at 0, value at PropertySize, descriptor
                    // indexes after the value.
                    var nodeValue =
                        configurationTree.Skip(position + _header.PropertySize)
                            .Take(_header.NodeValueSize)
                            .ToArray();

                    var descriptorsIndexes =
                        configurationTree.Skip(position + _header.PropertySize + _header.NodeValueSize)
                            .Take(_header.DescriptorSize)
                            .ToArray();

                    var propertyBinding = configurationTree.Skip(position).Take(_header.PropertySize).ToArray();

                    var property = Node.GetProperty(_properties, propertyBinding);

                    var currentNode = new Node(property, propertyBinding, descriptorsIndexes,
                        nodeValue, node, _descriptors, nodeIndex, position);

                    if (node != null)
                    {
                        node.Children.Add(currentNode);
                    }

                    depth++;

                    node = currentNode;

                    position += nodeLenght;
                }

                return levelNodes;
            }
            catch (Exception ex)
            {
                throw new TreeConstructingException(Resources.TreeDeserializationError, ex);
            }
        }

        /// <summary>
        /// A one-byte marker is 0xFF. Anything longer is checked only on its first two bytes being
        /// 0xFF.
        /// </summary>
        private static bool PeekIsZeroNode(int zeroNodeLenght, int position, byte[] configurationTree)
        {
            if (zeroNodeLenght == 1)
                return configurationTree[position] == 0xFF;

            return (configurationTree[position] == 0xFF && configurationTree[position + 1] == 0xFF);
        }
    }
}
