/*
 * Wraps one communication node for the editing tree: its protocol parameter, a line-parameters
 * catalog built from whichever interface-parameter type the node holds, and child view models for
 * its devices. Devices are added three ways: blank with the next free address, cloned from a
 * protocol-family template, or built from a cloud group whose children are passed down to the new
 * device view model. Changing the protocol first snapshots the node's, devices' and tags' previous
 * parameters for undo. The resulting property notices then rebuild the interface catalog, the
 * children and the template list.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication.JalmenexCloud.Model;
using OPCNet.Configuration.Devices;
using OPCNet.Localization;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using OPCNet.TreeViewModule.ViewModel;
using OPCNet.ViewModel.Base;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;

namespace OPCNet.ViewModel.TreeElements
{
    /// <summary>
    /// Узел связи: протокол и параметры линии (у узла Modbus TCP их нет: адрес и порт - у каждого устройства); его дочерние элементы - устройства (новые, из шаблонов, из облака).
    /// </summary>
    public class NodeElementViewModel : BaseElementViewModel
    {
        private readonly NodeElement _nodeConfig;
        /// <summary>
        /// Created on first read and kept.
        /// </summary>
        private ICommand _addDeviceFromTemplateCommand;

        public NodeElementViewModel(NodeElement nodeConfig, IUndoManager undoManager, ICopyPasteManager copyPasteManager, IStandartDevicesManager standartDevicesManager, BaseElementViewModel parent)
            : base(nodeConfig, undoManager, copyPasteManager, standartDevicesManager, parent)
        {
            _nodeConfig = nodeConfig;
            // TreeNodes[0] is the general catalog holding the protocol, and TreeNodes[1] is the
            // interface catalog that OnElementPropertyChanged replaces by index, so this order
            // must be kept.
            TreeNodes.Add(GeneralCatalog(null,
                Parameter(AppResources.OPCNet_UI_PropertyNameProtocol, _nodeConfig, nameof(NodeElement.TypeProtocol), @"EnumTemplate",
                    () => Enumeration(_nodeConfig.TypeProtocol), saveReplaced: SaveProtocolParams)));
            TreeNodes.Add(GetInterfaceCatalog());
        }

        /// <summary>
        /// Шаблоны устройств семейства протоколов узла.
        /// </summary>
        public IEnumerable<DeviceElement> DeviceTemplates => StandartDevManager.GetDevices(_nodeConfig.TypeProtocol.ToFamily());

        /// <summary>
        /// Disabled for a null template and under a cloud node.
        /// </summary>
        public ICommand AddDeviceFromTemplateCommand => _addDeviceFromTemplateCommand ??
            (_addDeviceFromTemplateCommand = new RelayCommand<DeviceElement>(AddDeviceFromTemplate, t => t != null && !IsUnderCloudNode));

        protected override IEnumerable<BaseElementViewModel> GetChildElements()
        {
            // Only DeviceElement children get view models; children of other types are skipped.
            return _nodeConfig.ChildElements.OfType<DeviceElement>()
                .Select(d => new DeviceElementViewModel(d, UndoManager, CopyPasteManager, StandartDevManager, this)).ToList();
        }

        /// <summary>
        /// Новое устройство со следующим свободным адресом; у узла облака устройства только из облака.
        /// </summary>
        protected override void AddNewChild()
        {
            AddNewElement<DeviceElement>(d => d.Address = NextAddress());
        }

        protected override bool CanAddNewChild()
        {
            return !IsUnderCloudNode;
        }

        private void AddDeviceFromTemplate(DeviceElement template)
        {
            // The template is cloned so it stays unchanged; the copy is adapted to the node's
            // protocol family before it gets the next address.
            var device = (DeviceElement) template.Clone();
            device.AdaptToProtocol(_nodeConfig.TypeProtocol.ToFamily());
            device.Address = NextAddress();
            // If any sibling has the same name, the node supplies a free name; otherwise the
            // template's name is kept.
            if (_nodeConfig.ChildElements.Any(c => c.Name == device.Name))
            {
                device.Name = _nodeConfig.GetFreeChildName(device.Name);
            }
            AddChild(device);
            // After adding, the additional-action check runs for the new device, and the device is
            // selected as the additional element by Id.
            CheckForAdditionalAction(device.Id, TypeActionOnElement.Adding);
            SelectedAdditionalElement(device.Id);
        }

        /// <summary>
        /// Устройство облака становится устройством узла, его группы и параметры - группами и тегами.
        /// </summary>
        public override BaseElementViewModel AddChildFromJalmenexCloud(BaseCloudNode cloudNode)
        {
            // The cloud node's name becomes the device name and its Id is stored as ExtId; the
            // cast requires this node's device parameters to be the cloud kind.
            var device = _nodeConfig.CreateNewChild<DeviceElement>(cloudNode.Name);
            ((DeviceJalmenexCloudParams) device.DeviceParams).ExtId = cloudNode.Id;
            AddChild(device);
            // AddChild must have produced a view model for the new device; Single throws
            // otherwise.
            var deviceVm = ChildElements.Single(c => c.Element == device);
            // cloudNode must be a CloudGroup; each of its children is handed to the device view
            // model's AddChildFromJalmenexCloud.
            foreach (var child in ((CloudGroup) cloudNode).ChildNodes)
            {
                deviceVm.AddChildFromJalmenexCloud(child);
            }
            return deviceVm;
        }

        /// <summary>
        /// Смена протокола заменяет параметры линии узла, параметры его устройств и тегов и тип данных тегов: отмена
        /// возвращает их прежними.
        /// </summary>
        private Action SaveProtocolParams()
        {
            // These values are read now, before the protocol change replaces them.
            var interfaceParams = _nodeConfig.InterfaceParams;
            var devices = _nodeConfig.FindChildren<DeviceElement>().Select(d => (Device: d, d.DeviceParams)).ToList();
            var tags = _nodeConfig.FindChildren<TagElement>().Select(t => (Tag: t, t.TagParams, t.TypeDataValue)).ToList();
            // The returned action puts every saved value back on the same element objects.
            return () =>
            {
                _nodeConfig.InterfaceParams = interfaceParams;
                devices.ForEach(d => d.Device.DeviceParams = d.DeviceParams);
                tags.ForEach(t =>
                {
                    t.Tag.TagParams = t.TagParams;
                    t.Tag.TypeDataValue = t.TypeDataValue;
                });
            };
        }

        private int NextAddress()
        {
            // Highest device address plus one, or 1 when there are no devices. Devices at 1, 5 and
            // 3 give 6: gaps are not filled.
            return _nodeConfig.ChildElements.OfType<DeviceElement>().Select(d => d.Address).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>
        /// Новый протокол даёт узлу новые параметры линии, а устройствам и тегам - параметры своего семейства.
        /// </summary>
        protected override void OnElementPropertyChanged(string propertyName)
        {
            base.OnElementPropertyChanged(propertyName);
            if (propertyName == nameof(NodeElement.InterfaceParams))
            {
                (TreeNodes[1] as TreeNodeCatalogViewModel)?.Dispose();
                TreeNodes[1] = GetInterfaceCatalog();
                RaisePropertyChanged(nameof(TreeNodeCatalogs));
            }
            if (propertyName == nameof(NodeElement.TypeProtocol))
            {
                // The device view models are rebuilt because the devices' parameters changed with
                // the protocol. The template list is refreshed because it depends on the protocol
                // family.
                ResetChildElements();
                RaisePropertyChanged(nameof(DeviceTemplates));
            }
        }

        private ITreeNode GetInterfaceCatalog()
        {
            var parameters = new List<ITreeNode>();
            // Serial and cloud parameters get editors; any other interface type gives an empty
            // catalog.
            switch (_nodeConfig.InterfaceParams)
            {
                case NodeInterfaceSerialParams serial:
                    // A null string is shown as empty text.
                    parameters.Add(Parameter(AppResources.OPCNet_UI_PropertyNameSerialPort, serial, nameof(serial.Port), @"StringTemplate", () => new StringValue(serial.Port ?? string.Empty)));
                    parameters.Add(Parameter(AppResources.OPCNet_UI_PropertyNameBaudRate, serial, nameof(serial.BaudRate), @"UnsignedTemplate", () => new NumericValue<uint>(serial.BaudRate)));
                    parameters.Add(Parameter(AppResources.OPCNet_UI_PropertyNameParity, serial, nameof(serial.Parity), @"EnumTemplate", () => Enumeration(serial.Parity)));
                    parameters.Add(Parameter(AppResources.OPCNet_UI_PropertyNameDataBits, serial, nameof(serial.DataBits), @"UnsignedTemplate", () => new NumericValue<uint>(serial.DataBits)));
                    parameters.Add(Parameter(AppResources.OPCNet_UI_PropertyNameStopBits, serial, nameof(serial.StopBits), @"EnumTemplate", () => Enumeration(serial.StopBits)));
                    break;
                case NodeInterfaceJalmenexCloudParams cloud:
                    parameters.Add(Parameter(AppResources.OPCNet_UI_PropertyNameLogin, cloud, nameof(cloud.Login), @"StringTemplate", () => new StringValue(cloud.Login ?? string.Empty)));
                    parameters.Add(Parameter(AppResources.OPCNet_UI_PropertyNamePassword, cloud, nameof(cloud.Psw), @"StringTemplate", () => new StringValue(cloud.Psw ?? string.Empty)));
                    break;
            }
            // The catalog key includes the parameter type name, so each interface kind gets its
            // own key.
            return new TreeNodeCatalogViewModel(ViewModelConst.ProtocolCatalogKey + _nodeConfig.InterfaceParams.GetType().Name, AppResources.OPCNet_UI_GropPropertyNameInterface, parameters.ToArray(), null);
        }
    }
}
