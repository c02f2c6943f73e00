/*
 * Drives the configuration editor the way the view does, through ConfigTreeAreaViewModel commands
 * and parameter rows. After each step the tests check the shared ConfigurationServer model,
 * validation errors, the follow-up action list and the undo stack. Every test starts from an empty
 * configuration built in the constructor. The messenger is reset before the view models are made
 * and again after the tree is disposed, so registrations never cross tests. The "Messenger"
 * collection keeps these classes from running in parallel. The actions area is never handed to the
 * tree, yet its list is asserted after tree commands alone.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using OPCNet.Common;
using OPCNet.Common.Concrete;
using OPCNet.Common.TypeData;
using OPCNet.Configuration.Devices;
using OPCNet.Model.Base;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using OPCNet.TreeViewModule.TypableValue;
using OPCNet.TreeViewModule.ViewModel;
using OPCNet.ViewModel;
using OPCNet.ViewModel.AdditionalActions;
using OPCNet.ViewModel.AdditionalActions.Factory;
using OPCNet.ViewModel.TreeElements;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using PluginsCommonAccessLibrary.Enums;
using Xunit;

namespace OPCNet.Tests
{
    /// <summary>
    /// The configuration editor's view models, as the main view model joins them: the tree area over a configuration,
    /// the element view models with their parameter trees, the clipboard, undo and the follow-up actions.
    /// </summary>
    [Collection("Messenger")]
    public class ConfigurationViewModelTests : IDisposable
    {
        /// <summary>
        /// The model behind the tree; the tests read _config.Server to see what the view-model
        /// commands actually changed.
        /// </summary>
        private readonly ConfigurationServer _config = new ConfigurationServer();
        /// <summary>
        /// The same undo manager the tree's UndoCommand pops from, so every undone step in these
        /// tests comes off this stack.
        /// </summary>
        private readonly UndoManager _undo = new UndoManager();
        private readonly ConfigTreeAreaViewModel _tree;
        private readonly AdditionalActionsAreaViewModel _actions;

        public ConfigurationViewModelTests()
        {
            // Cleared before any view model exists, so the registrations made by the area and tree
            // constructors go into a fresh messenger.
            Messenger.Reset();
            _actions = new AdditionalActionsAreaViewModel(new FactoryAdditionalActions(), new FactoryAdditionalActionParameters());
            _tree = new ConfigTreeAreaViewModel(_config, _undo, new CopyPasteManager(), new StandartDeviceManager(new StandartDevicesFileStorage(), new CodesysDevicesStorage()));
        }

        public void Dispose()
        {
            // The tree is disposed while the messenger still holds its registrations; only then is
            // everything cleared for the next test.
            _tree.Dispose();
            Messenger.Reset();
        }

        /// <summary>
        /// The selection is cast to an element view model, so a selection of another view-model
        /// type throws InvalidCastException.
        /// </summary>
        private BaseElementViewModel Selected => (BaseElementViewModel) _tree.SelectedElement;

        private static TreeNodeParameterViewModel Parameter(BaseElementViewModel element, string name)
        {
            // Only direct children of each catalog are searched, and Single throws if the display
            // name is missing or appears twice. A renamed parameter therefore fails the test at
            // the lookup rather than at an assertion.
            return element.TreeNodeCatalogs.SelectMany(c => c.Children).OfType<TreeNodeParameterViewModel>().Single(p => p.Name == name);
        }

        /// <summary>
        /// As the tree view does: the shown enumeration, cloned, with another key chosen.
        /// </summary>
        private static void Choose(TreeNodeParameterViewModel parameter, Enum key)
        {
            // The clone is edited and then assigned whole, so the row receives a new value object
            // through its setter, as from an edit in the view, and the shown instance is never
            // mutated.
            var value = (IEnumeration) parameter.Value.Clone();
            // The enum is converted to its integer value to match the enumeration's Key. Single
            // throws if the row does not offer that key.
            value.SelectedValue = value.Enumerations.Single(e => e.Key == Convert.ToInt32(key));
            parameter.Value = value;
        }

        private DeviceElementViewModel AddDevice(NodeElementViewModel node)
        {
            // The node must be selected first, because AddNewChildCommand adds under the current
            // selection and then selects the new device.
            _tree.SelectedElement = node;
            _tree.AddNewChildCommand.Execute(null);
            return (DeviceElementViewModel) Selected;
        }

        [Fact]
        public void TreeIsBuiltThroughTheElementsWithFollowUpActions()
        {
            // From the tree's initial selection, Add creates a node and selects it. That fills the
            // follow-up list with device choices for the node's default protocol (ModbusRtu, as
            // the protocol test checks).
            _tree.AddNewChildCommand.Execute(null);
            var node = (NodeElementViewModel) Selected;
            Assert.Equal(new[] { "Добавить устройство", "Добавить устройство AI-4", "Добавить устройство PLC" }, _actions.Actions.Select(a => a.Title));
            // The actions follow the node's protocol family.
            Choose(Parameter(node, "Протокол"), TypeCommunicationProtocol.Jalmenex);
            Assert.Equal(new[] { "Добавить устройство", "Добавить устройство TR-1" }, _actions.Actions.Select(a => a.Title));
            // Undoing the protocol change brings back the first list, so index 1 below is again
            // the AI-4 action.
            _tree.UndoCommand.Execute(null);

            // The AI-4 action is run with its own CommandParameter and brings its three tags with
            // it. The device takes its name from the template, as the full name below shows.
            _actions.Actions[1].Command.Execute(_actions.Actions[1].CommandParameter);
            var device = (DeviceElementViewModel) Selected;
            Assert.Equal(new[] { "DeviceCode", "SensorType", "Value" }, device.TagsList.Select(t => t.Name));
            // Follow-up actions are found by title; after each command they are rebuilt for the
            // newly selected element.
            _actions.Actions.Single(a => a.Title == "Добавить группу тегов").Command.Execute(null);
            var group = (TagGroupElementViewModel) Selected;
            _actions.Actions.Single(a => a.Title == "Добавить тег").Command.Execute(null);

            // FullName joins node, device, group and tag names with dots. Last() picks the new
            // tag, because the template's three tags come first.
            Assert.Equal("Node1.AI-4.Group1.Tag1", _config.Server.FindChildren<TagElement>().Last().FullName);
            Assert.Same(group, Selected.Parent);
            // A tag has no follow-up actions, so the list empties once it is selected.
            Assert.Empty(_actions.Actions);
            Assert.Equal(new[] { "Устройство" , "Группа тегов" }, new[] { HelperTypeViewModelElement.ToTitle(device), HelperTypeViewModelElement.ToTitle(group) });

            // A node's protocol set in its parameter tree gives its devices and tags the params of that protocol.
            Choose(Parameter(node, "Протокол"), TypeCommunicationProtocol.Jalmenex);
            // Switching the protocol replaces the tag params of every tag under the node, template
            // tags included.
            Assert.IsType<TagJalmenexParams>(_config.Server.FindChildren<TagElement>().First().TagParams);
            // The first template tag now has Jalmenex params with no device parameter set, so that
            // row reports an error. The error reaches the server row, which is no longer valid.
            Assert.Equal(Statuses.Error, Parameter(node.ChildElements[0].TagsList[0], "Параметр прибора").Status);
            Assert.False(_tree.Server[0].IsValid);
        }

        [Fact]
        public void DeviceParametersAreValidatedByProtocol()
        {
            // The first device takes address 1; the second gets a free default, as the Ok status
            // of its address row shows.
            _tree.AddNewChildCommand.Execute(null);
            var node = (NodeElementViewModel) Selected;
            var first = AddDevice(node);
            var second = AddDevice(node);
            var address = Parameter(second, "Адрес");
            Assert.Equal(Statuses.Ok, address.Status);

            // The RTU address range is 1 to 247, so 248 is rejected.
            address.Value = new NumericValue<int>(248);
            Assert.Equal("Адрес должен быть от 1 до 247", address.Error);
            address.Value = new NumericValue<int>(1);
            // An address can be in range and still clash with a sibling; the clash also makes the
            // whole node invalid.
            Assert.Equal("Устройство с таким адресом уже есть в узле", address.Error);
            Assert.False(node.IsValid);
            // A free address clears the error and makes the node valid again.
            address.Value = new NumericValue<int>(2);
            Assert.True(node.IsValid);

            // Zero is below the timeout minimum of 1 ms, and 1001 repeats is above the maximum of
            // 1000.
            Parameter(second, "Время ожидания ответа, мс").Value = new NumericValue<int>(0);
            Parameter(second, "Число повторов").Value = new NumericValue<int>(1001);
            var period = Parameter(second, "Период опроса");
            // The unit is chosen before the text is parsed; with hours, 600 exceeds the unit's
            // limit of 512.
            Choose(period, TypeTimeInterval.Hour);
            // FromText parses the typed text into a new value, which is then assigned like an edit
            // from the view.
            period.Value = ((ITextValue) period.Value).FromText("600");
            Assert.Equal(new[] { "Время ожидания должно быть от 1 до 300000 мс", "Число повторов должно быть от 0 до 1000", "Значение должно быть от 1 до 512" },
                new[] { "Время ожидания ответа, мс", "Число повторов", "Период опроса" }.Select(n => Parameter(second, n).Error));
            // The out-of-range period is still written to the model as 600 hours; validation only
            // marks the row.
            Assert.Equal(TimeSpan.FromHours(600), ((DeviceElement) second.Element).PollingInterval.ToTimeSpan());

            // Jalmenex: the address range follows the address length; Modbus TCP: IP and port, unique over the server.
            ((NodeElement) node.Element).TypeProtocol = TypeCommunicationProtocol.Jalmenex;
            var jalmenex = (DeviceElementViewModel) node.ChildElements[0];
            // With the default address length, 300 is out of range; choosing the long address
            // length makes the same value valid.
            Parameter(jalmenex, "Адрес").Value = new NumericValue<int>(300);
            Assert.NotNull(Parameter(jalmenex, "Адрес").Error);
            Choose(Parameter(jalmenex, "Длина адреса"), TypeJalmenexLengthNetworkAddress.LongAddress);
            Assert.Null(Parameter(jalmenex, "Адрес").Error);
            ((NodeElement) node.Element).TypeProtocol = TypeCommunicationProtocol.ModbusTcp;
            // Both devices start with the same IP address under Modbus TCP, so the first reports a
            // duplicate.
            var tcp = node.ChildElements.Cast<DeviceElementViewModel>().ToList();
            Assert.True(Parameter(tcp[0], "IP-адрес").IsVisible);
            Assert.Equal("Устройство с таким IP-адресом уже есть", Parameter(tcp[0], "IP-адрес").Error);
            // Changing the second device's IP clears the first device's error, so uniqueness is
            // checked again for every device, not just the edited one.
            Parameter(tcp[1], "IP-адрес").Value = new IpValue(IPAddress.Parse("10.0.0.2"));
            Assert.Null(Parameter(tcp[0], "IP-адрес").Error);
            // A port of 0 is below the 1 to 65535 range.
            Parameter(tcp[1], "Порт").Value = new NumericValue<int>(0);
            Assert.Equal("Порт должен быть от 1 до 65535", Parameter(tcp[1], "Порт").Error);
        }

        [Fact]
        public void DeviceIsCopiedAndCutBetweenNodesAndUndone()
        {
            _tree.AddNewChildCommand.Execute(null);
            var first = (NodeElementViewModel) Selected;
            var device = AddDevice(first);
            ((DeviceElement) device.Element).TimeOut = 250;
            _tree.SelectedElement = _tree.Server[0];
            _tree.AddNewChildCommand.Execute(null);
            var second = (NodeElementViewModel) Selected;

            _tree.SelectedElement = device;
            _tree.CopyCommand.Execute(null);
            _tree.SelectedElement = _tree.Server[0];
            // A device cannot be pasted under the server row, so Paste is disabled there.
            Assert.False(_tree.PasteCommand.CanExecute(null));
            _tree.SelectedElement = second;
            // Each paste of a copy adds a new device. The second is renamed Device2 so names stay
            // unique in the node, and the copy gets a new Id while keeping the timeout.
            _tree.PasteCommand.Execute(null);
            _tree.PasteCommand.Execute(null);
            Assert.Equal(new[] { "Device1", "Device2" }, second.ChildElements.Select(d => d.Name));
            Assert.Equal(250, ((DeviceElement) second.ChildElements[1].Element).TimeOut);
            Assert.NotEqual(device.Id, second.ChildElements[0].Id);

            _tree.SelectedElement = device;
            // A cut moves the original: it leaves the first node, is renamed Device3 to avoid a
            // clash, keeps its Id and empties the clipboard, so Paste is disabled afterwards.
            _tree.CutCommand.Execute(null);
            _tree.SelectedElement = second;
            _tree.PasteCommand.Execute(null);
            Assert.Empty(first.ChildElements);
            Assert.Equal("Device3", second.ChildElements[2].Name);
            Assert.Equal(device.Id, second.ChildElements[2].Id);
            Assert.False(_tree.PasteCommand.CanExecute(null));

            _tree.SelectedElement = second.ChildElements[0];
            // Deleting a device moves the selection to its parent node; undo puts the device back
            // at its place.
            _tree.DeleteCommand.Execute(null);
            Assert.Same(second, Selected);
            _tree.UndoCommand.Execute(null);
            Assert.Equal(new[] { "Device1", "Device2", "Device3" }, second.ChildElements.Select(d => d.Name));
            // The move is undone in its steps: the paste, the new name, the cut.
            _tree.UndoCommand.Execute(null);
            _tree.UndoCommand.Execute(null);
            _tree.UndoCommand.Execute(null);
            Assert.Equal(new[] { "Device1", "Device2" }, second.ChildElements.Select(d => d.Name));
            Assert.Equal(new[] { "Device1" }, first.ChildElements.Select(d => d.Name));
        }

        [Fact]
        public void TagsAreAddedToADeviceLaterAndAnUndoneAddLeavesTheSelection()
        {
            _tree.AddNewChildCommand.Execute(null);
            var device = AddDevice((NodeElementViewModel) Selected);
            _tree.SelectedElement = _tree.Server[0];
            // A second node is added so that selecting the device below moves the selection away
            // from the node that Add last created.
            _tree.AddNewChildCommand.Execute(null);

            // The toolbar Add does nothing on a device; the device's own commands add groups and tags.
            _tree.SelectedElement = device;
            // The toolbar Add is disabled on a device; groups and tags come only from the device's
            // own commands.
            Assert.False(_tree.AddNewChildCommand.CanExecute(null));
            device.AddNewTagGroupCommand.Execute(null);
            var group = (TagGroupElementViewModel) Selected;
            // On a tag group the toolbar Add creates a tag, which FullName places under node,
            // device and group.
            _tree.AddNewChildCommand.Execute(null);
            Assert.Equal("Node1.Device1.Group1.Tag1", _config.Server.FindChildren<TagElement>().Single().FullName);

            // Each undone add selects the element that was selected before that add: first the
            // group, then the device.
            _tree.UndoCommand.Execute(null);
            Assert.Same(group, Selected);
            _tree.UndoCommand.Execute(null);
            Assert.Same(device, Selected);
            // After both undos the device is still selected, so Delete removes it from the model
            // as well.
            _tree.DeleteCommand.Execute(null);
            Assert.Empty(_config.Server.FindChildren<DeviceElement>());
        }

        [Fact]
        public void UndoingAProtocolChangeBringsBackTheLineAndTagSettings()
        {
            _tree.AddNewChildCommand.Execute(null);
            var node = (NodeElementViewModel) Selected;
            var nodeConfig = (NodeElement) node.Element;
            var line = (NodeInterfaceSerialParams) nodeConfig.InterfaceParams;
            // Non-default line settings, so the loop can check that undo restores these exact
            // values on the same instance.
            line.Port = "COM9";
            line.BaudRate = 38400;
            AddDevice(node).AddNewTagCommand.Execute(null);
            var tag = (TagElement) Selected.Element;
            var place = (TagModbusParams) tag.TagParams;
            // Non-default tag settings, checked after every undo on the same TagModbusParams
            // instance.
            tag.TypeDataValue = 5;
            place.Register = TypeModbusRegister.InputRegister;
            place.Address = 20;

            // A new line (Modbus TCP), then new tag params (Jalmenex): each undone in one step.
            foreach (var protocol in new[] { TypeCommunicationProtocol.ModbusTcp, TypeCommunicationProtocol.Jalmenex })
            {
                // Each protocol is chosen and undone at once, so each pass starts again from
                // ModbusRtu with the original line and tag params.
                Choose(Parameter(node, "Протокол"), protocol);
                _tree.UndoCommand.Execute(null);
                Assert.Equal(TypeCommunicationProtocol.ModbusRtu, nodeConfig.TypeProtocol);
                Assert.Same(line, nodeConfig.InterfaceParams);
                Assert.Equal(("COM9", 38400u), (line.Port, line.BaudRate));
                Assert.Same(place, tag.TagParams);
                Assert.Equal((5, TypeModbusRegister.InputRegister, 20), (tag.TypeDataValue, place.Register, place.Address));
            }

            // The rows that the tree's binding re-reads when the node resets them edit the new protocol's params.
            BaseElementViewModel row = null, tagRow = null;
            // The handler reads the rows the moment the node raises ChildElements, as a binding
            // would. If the node never raised it, row stays null and the lookups below fail.
            node.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(node.ChildElements)) return;
                row = node.ChildElements.Single();
                tagRow = row.ChildElements.Single();
            };
            // The new protocol must already be in place when the change is raised, or the rows
            // read by the handler would lack Jalmenex parameters.
            Choose(Parameter(node, "Протокол"), TypeCommunicationProtocol.Jalmenex);
            Assert.NotNull(Parameter(row, "Длина адреса"));
            Assert.NotNull(Parameter(tagRow, "Параметр прибора"));
        }

        [Fact]
        public void ASelectionOfSeveralElementsIsClearedAsACollectionViewFollowsIt()
        {
            _tree.AddNewChildCommand.Execute(null);
            var node = Selected;
            // The server row joins the multi-selection, so it holds both the node and the server.
            _tree.SelectedElements.Add(_tree.Server[0]);
            // As a collection view: its own copy, changed only by one item at its index, once the item has left.
            var shown = _tree.SelectedElements.ToList();
            // Mirrors a collection view: Add inserts at the given index, and Remove must name
            // exactly the item at that index. After each removal the copy must equal the live
            // collection.
            _tree.SelectedElements.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    shown.Insert(e.NewStartingIndex, (ViewModelBase) e.NewItems[0]);
                    return;
                }
                Assert.Equal(NotifyCollectionChangedAction.Remove, e.Action);
                Assert.Same(shown[e.OldStartingIndex], Assert.Single(e.OldItems));
                shown.RemoveAt(e.OldStartingIndex);
                Assert.Equal(shown, _tree.SelectedElements);
            };
            // Setting a single selection clears the other items one by one through these events,
            // leaving only the node.
            _tree.SelectedElement = node;
            Assert.Equal(new ViewModelBase[] { node }, shown);
        }
    }
}
