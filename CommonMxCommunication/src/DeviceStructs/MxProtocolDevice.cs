using System.Collections.Generic;

namespace CommonMxCommunication.DeviceStructs
{
    /// <summary>
    /// Device model
    /// </summary>
    public class MxProtocolDevice
    {
        private readonly MxRawDevice _rawDevice;

        /// <summary>
        /// Collections of complex types
        /// </summary>
        public List<Node> ComplexTypes { get; private set; }
        /// <summary>
        /// Corresponds to the root of ConfigurationTree
        /// </summary>
        public Node ConfigurationTree { get; private set; }

        /// <summary>
        /// Device version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Device name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Device containers Ids
        /// </summary>
        public IEnumerable<int> DeviceContainers => _rawDevice.ContainersIds;
        /// <summary>
        /// Built lazily on first read and never rebuilt, so later changes to ConfigurationTree do
        /// not show up in it.
        /// </summary>
        private IReadOnlyList<Node> _allNodesFlatten;

        /// <summary>
        /// Collections of Nodes of Tree.
        /// </summary>
        public IReadOnlyList<Node> AllNodesFlatten
        {
            get
            {
                if (_allNodesFlatten == null)
                {
                    List<Node> nodes = new List<Node>();
                    nodes.AddRange(FlatTree(ConfigurationTree));
                    _allNodesFlatten = nodes;
                }
                return _allNodesFlatten;
            }
        }

        public MxProtocolDevice(Node configurationTree, List<Node> complexTypes, MxRawDevice rawDevice, string version)
        {
            _rawDevice = rawDevice;
            ConfigurationTree = configurationTree;
            ComplexTypes = complexTypes;
            Version = version;
        }
        /// <summary>
        /// Depth-first pre-order traversal: each node comes before its children. A very deep tree
        /// recurses just as deep.
        /// </summary>
        private IEnumerable<Node> FlatTree(Node node)
        {
            List<Node> list = new List<Node> {node};
            foreach (Node child in node.Children)
            {
                list.AddRange(FlatTree(child));
            }
            return list;
        }
    }
}
