/*
 * Tests the configuration tree in memory, from element creation and default names through to
 * protocol-specific params and search. It also checks cloning, the clipboard's paste rules, the
 * undo order, saving and loading through ConfiguratorManager, device templates from two storages,
 * and each protocol family's type table. No test needs a device or network.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using OPCNet.Common;
using OPCNet.Common.Concrete;
using OPCNet.Common.TypeData;
using OPCNet.Configuration.Configurations;
using OPCNet.Configuration.Devices;
using OPCNet.Model.Base;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using Xunit;

namespace OPCNet.Tests
{
    /// <summary>
    /// The configuration tree Server -> Node -> Device -> Group -> Tag, its clipboard, undo, storage and device templates.
    /// </summary>
    public class ConfigurationModelTests
    {
        /// <summary>
        /// Creates a child with CreateNewChild, then adds it to the parent's ChildElements. An
        /// empty name gets a numbered default such as "Node1" or "Tag2".
        /// </summary>
        private static T Add<T>(BaseElement parent, string name = "") where T : BaseElement, new()
        {
            var child = parent.CreateNewChild<T>(name);
            parent.ChildElements.Add(child);
            return child;
        }

        [Fact]
        public void TreeIsBuiltAndSearchedWithParamsOfItsProtocol()
        {
            var server = new ConfigurationServer().Server;
            var node = Add<NodeElement>(server);
            node.TypeProtocol = TypeCommunicationProtocol.Jalmenex;
            var device = Add<DeviceElement>(node);
            var group = Add<GroupElement>(device);
            var tag = Add<TagElement>(group);
            var second = Add<TagElement>(group);

            // Numbering counts elements of the same type under the same parent, so the second tag
            // in Group1 becomes Tag2.
            Assert.Equal(new[] { "Node1", "Device1", "Group1", "Tag1", "Tag2" }, new BaseElement[] { node, device, group, tag, second }.Select(e => e.Name));
            // The full name starts at the node; the server is not part of it.
            Assert.Equal("Node1.Device1.Group1.Tag1", tag.FullName);
            Assert.Same(node, tag.FindParent<NodeElement>());
            // FindParent also matches the element itself.
            Assert.Same(device, device.FindParent<DeviceElement>());
            Assert.Equal(new[] { tag, second }, server.FindChildren<TagElement>());
            Assert.IsType<DeviceJalmenexParams>(device.DeviceParams);
            Assert.IsType<TagJalmenexParams>(tag.TagParams);
            Assert.IsType<NodeInterfaceSerialParams>(node.InterfaceParams);

            // A new protocol gives the line, the devices and the tags the params of its family.
            node.TypeProtocol = TypeCommunicationProtocol.ModbusTcp;
            Assert.IsType<NodeInterfaceModbusTcpParams>(node.InterfaceParams);
            Assert.IsType<DeviceModbusParams>(device.DeviceParams);
            Assert.Equal(TypeFamilyProtocol.Modbus, second.TypeFamilyProtocol);
        }

        /// <summary>
        /// Cloning a device copies its properties and children with new Ids, and leaves the copy
        /// with no parent.
        /// </summary>
        [Fact]
        public void CloneCopiesTheSubtreeWithNewIds()
        {
            var node = new NodeElement { Name = "Node1" };
            var device = Add<DeviceElement>(node, "Dev");
            device.Address = 17;
            Add<TagElement>(Add<GroupElement>(device));

            var copy = (DeviceElement) device.Clone();

            Assert.Equal(17, copy.Address);
            Assert.Null(copy.ParentElement);
            Assert.Equal(device.FindChildren<BaseElement>().Select(e => e.Name), copy.FindChildren<BaseElement>().Select(e => e.Name));
            // No Id anywhere in the copied subtree may repeat an Id from the original.
            Assert.Empty(device.FindChildren<BaseElement>().Select(e => e.Id).Intersect(copy.FindChildren<BaseElement>().Select(e => e.Id)));
            // The node's protocol was never set, and the cloned tag has Modbus params.
            Assert.IsType<TagModbusParams>(copy.FindChildren<TagElement>().Single().TagParams);
        }

        /// <summary>
        /// Copied devices paste only into a node. A cut group and tag paste into a device or a
        /// group but not into a tag, and not into a device under a cloud node. A cut gives back its
        /// originals once.
        /// </summary>
        [Fact]
        public void ClipboardPastesOnlyIntoTheAllowedParents()
        {
            var server = new ServerElement();
            var node = Add<NodeElement>(server);
            var device = Add<DeviceElement>(node);
            var group = Add<GroupElement>(device);
            var tag = Add<TagElement>(group);
            var clipboard = new CopyPasteManager();

            Assert.False(clipboard.CanPaste(node));
            clipboard.CopyObjects(new ICloneable[] { device });
            Assert.True(clipboard.CanPaste(node));
            Assert.False(clipboard.CanPaste(server));
            Assert.False(clipboard.CanPaste(device));
            // After a copy, GetObjects returns clones, so the pasted device has a new Id.
            var pasted = (DeviceElement) clipboard.GetObjects().Single();
            Assert.NotEqual(device.Id, pasted.Id);

            clipboard.CutObjects(new ICloneable[] { group, tag });
            Assert.True(clipboard.CanPaste(device));
            Assert.True(clipboard.CanPaste(group));
            Assert.False(clipboard.CanPaste(tag));
            node.TypeProtocol = TypeCommunicationProtocol.JalmenexCloud;
            Assert.False(clipboard.CanPaste(device));

            // A cut gives the originals once.
            Assert.Same(group, clipboard.GetObjects().First());
            // After the cut's originals were taken once, nothing is left to paste, even into a
            // device that would be allowed.
            Assert.False(clipboard.CanPaste(Add<DeviceElement>(Add<NodeElement>(server))));
        }

        /// <summary>
        /// The manager records changes that were already made. Undo reverses them newest first: the
        /// rename, then the removal (the device goes back at index 0), then the addition.
        /// </summary>
        [Fact]
        public void UndoReversesTheChangesInTurn()
        {
            var node = new NodeElement();
            var device = Add<DeviceElement>(node);
            var undo = new UndoManager();
            var added = Add<DeviceElement>(node);
            undo.AddElement(node.ChildElements, added);
            node.ChildElements.Remove(device);
            // Index 0 is where the device stood, so undoing the removal puts it back in front of
            // the added device.
            undo.RemoveElement(node.ChildElements, device, 0);
            var oldName = added.Name;
            added.Name = "Renamed";
            undo.ChangeProperty(added, nameof(DeviceElement.Name), oldName);

            undo.Undo();
            Assert.Equal(oldName, added.Name);
            undo.Undo();
            Assert.Equal(new[] { device, added }, node.ChildElements);
            undo.Undo();
            Assert.Equal(new[] { device }, node.ChildElements);
            Assert.False(undo.CanUndo);
        }

        [Fact]
        public void ConfigurationIsSavedAndLoadedWithEveryProtocolsParams()
        {
            // A unique temp folder keeps runs apart. File names below are relative to this folder.
            var folder = Path.Combine(Path.GetTempPath(), "opcnet-" + Guid.NewGuid());
            var manager = new ConfiguratorManager(new ConfigurationCryptoFileStorage(folder));
            var server = manager.Configuration.Server;
            // Creates one node per protocol, in the enum's order. The casts and indexes below (0
            // serial, 2 Modbus TCP, 3 Jalmenex, 4 cloud) rely on that order.
            foreach (var protocol in Enum.GetValues(typeof(TypeCommunicationProtocol)).Cast<TypeCommunicationProtocol>())
            {
                var node = Add<NodeElement>(server, protocol.ToString());
                node.TypeProtocol = protocol;
                Add<TagElement>(Add<DeviceElement>(node));
            }
            var rtu = (NodeInterfaceSerialParams) server.FindChildren<NodeElement>()[0].InterfaceParams;
            rtu.Port = "COM7";
            rtu.Parity = Parity.Even;
            var tcpDevice = server.FindChildren<NodeElement>()[2].FindChildren<DeviceElement>()[0];
            tcpDevice.AddressIp = IPAddress.Parse("10.0.0.5");
            tcpDevice.PollingInterval = new TimeInterval(5, TypeTimeInterval.Minute);
            ((TagModbusParams) tcpDevice.FindChildren<TagElement>()[0].TagParams).Address = 300;
            ((DeviceJalmenexParams) server.FindChildren<DeviceElement>()[3].DeviceParams).LengthAddress = TypeJalmenexLengthNetworkAddress.LongAddress;
            ((NodeInterfaceJalmenexCloudParams) server.FindChildren<NodeElement>()[4].InterfaceParams).Login = "user";
            manager.Save("a.cfg");

            // New clears the configuration, so the assertions that follow can only pass on what
            // Open read back.
            manager.New();
            manager.Open("a.cfg");

            var loaded = manager.Configuration.Server;
            // Ids and full names must come back in the same order for every element.
            Assert.Equal(server.FindChildren<BaseElement>().Select(e => (e.Id, e.FullName)), loaded.FindChildren<BaseElement>().Select(e => (e.Id, e.FullName)));
            var nodes = loaded.FindChildren<NodeElement>();
            Assert.Equal(Enum.GetValues(typeof(TypeCommunicationProtocol)).Cast<TypeCommunicationProtocol>(), nodes.Select(n => n.TypeProtocol));
            Assert.Equal(Parity.Even, ((NodeInterfaceSerialParams) nodes[0].InterfaceParams).Parity);
            var device = nodes[2].FindChildren<DeviceElement>()[0];
            Assert.Equal("10.0.0.5", device.AddressIp.ToString());
            // The interval of 5 minutes must survive as a TimeSpan of 5 minutes.
            Assert.Equal(TimeSpan.FromMinutes(5), device.PollingInterval.ToTimeSpan());
            Assert.Equal(300, ((TagModbusParams) device.FindChildren<TagElement>()[0].TagParams).Address);
            Assert.Equal(TypeJalmenexLengthNetworkAddress.LongAddress, ((DeviceJalmenexParams) nodes[3].FindChildren<DeviceElement>()[0].DeviceParams).LengthAddress);
            Assert.Equal("user", ((NodeInterfaceJalmenexCloudParams) nodes[4].InterfaceParams).Login);
            Assert.IsType<TagJalmenexCloudParams>(nodes[4].FindChildren<TagElement>()[0].TagParams);

            // A plain JSON file in the same folder must be refused with InvalidDataException.
            File.WriteAllText(Path.Combine(folder, "plain.cfg"), "{\"Name\":\"x\"}");
            Assert.Throws<InvalidDataException>(() => manager.Open("plain.cfg"));
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Templates for a family are gathered from both storages. Jalmenex has one regulator,
        /// whose second tag reads "SP", and the cloud family has none.
        /// </summary>
        [Fact]
        public void DeviceTemplatesAreTakenFromBothStoragesByFamily()
        {
            var templates = new StandartDeviceManager(new StandartDevicesFileStorage(), new CodesysDevicesStorage());

            Assert.Equal(new[] { "AI-4", "PLC" }, templates.GetDevices(TypeFamilyProtocol.Modbus).Select(d => d.Name));
            var regulator = templates.GetDevices(TypeFamilyProtocol.Jalmenex).Single();
            Assert.Equal("SP", ((TagJalmenexParams) regulator.FindChildren<TagElement>()[1].TagParams).ParameterName);
            Assert.Empty(templates.GetDevices(TypeFamilyProtocol.JalmenexCloud));
        }

        /// <summary>
        /// Each family maps a type index to a .NET type and a type name. For example, Modbus index
        /// 5 is float and Modbus type 1 is "Int16". An unknown family, 99, throws
        /// ArgumentException.
        /// </summary>
        [Fact]
        public void EachProtocolFamilyHasItsTagTypes()
        {
            Assert.Equal(typeof(float), FactoryTypeValues.GetInstance(TypeFamilyProtocol.Modbus).GetValueType(5));
            Assert.Equal("Int16", FactoryTypeValues.GetInstance(TypeFamilyProtocol.Modbus).Types[1]);
            Assert.Equal(typeof(string), FactoryTypeValues.GetInstance(TypeFamilyProtocol.Jalmenex).GetValueType(3));
            Assert.Equal(typeof(bool), FactoryTypeValues.GetInstance(TypeFamilyProtocol.JalmenexCloud).GetValueType(2));
            Assert.Throws<ArgumentException>(() => FactoryTypeValues.GetInstance((TypeFamilyProtocol) 99));
        }
    }
}
