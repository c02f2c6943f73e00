/*
 * Builds the protocol property catalog shown for a device, with one builder per protocol family.
 * Each builder wraps its parameter nodes in a single catalog node, and every parameter node binds
 * one property of the protocol params object by its name. A node reads its changed mark through
 * getChanged once, when it is built, and reports later marks through setChanged under the same
 * property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPCNet.Common;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Localization;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using OPCNet.TreeViewModule.TypableValue;
using OPCNet.TreeViewModule.ViewModel;
using OPCNet.ViewModel.Base;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;

namespace OPCNet.ViewModel.TreeElements.Property
{
    /// <summary>
    /// Каталоги параметров устройства, свои у каждого семейства протоколов.
    /// </summary>
    public static class DeviceProtocolParamsCatalog
    {
        public static ITreeNode GetModbusParamsCatalog(DeviceElementViewModel deviceViewModel, List<ITreeNode> treeNodes, DeviceElement device, IUndoManager undoManager,
            DeviceModbusParams devParams, Action<string, bool> setChanged, Func<string, bool> getChanged)
        {
            // Modbus devices expose only ReverseWordOrder, edited as a yes/no enumeration taken
            // from the cached TypeBool dictionary.
            return Catalog(Parameter(AppResources.OPCNet_UI_PropertyNameReverseWordOrder, devParams, nameof(devParams.ReverseWordOrder), undoManager, setChanged, getChanged, @"EnumTemplate",
                () => new EnumerationBoolValue(devParams.ReverseWordOrder, EnumDictionaryContainer.GetFromCache(typeof(TypeBool)))));
        }

        /// <summary>
        /// Длина адреса меняет допустимые адреса устройства: параметры общего каталога показывают новую проверку.
        /// </summary>
        public static ITreeNode GetJalmenexParamsCatalog(DeviceElementViewModel deviceViewModel, List<ITreeNode> treeNodes, DeviceElement device, IUndoManager undoManager,
            DeviceJalmenexParams devParams, Action<string, bool> setChanged, Func<string, bool> getChanged)
        {
            // LengthAddress is an enum, shown through its int value in the
            // TypeJalmenexLengthNetworkAddress dictionary.
            return Catalog(Parameter(AppResources.OPCNet_UI_PropertyNameLengthAddress, devParams, nameof(devParams.LengthAddress), undoManager, setChanged, getChanged, @"EnumTemplate",
                () => new EnumerationValue((int) devParams.LengthAddress, EnumDictionaryContainer.GetFromCache(typeof(TypeJalmenexLengthNetworkAddress))),
                (u, v) =>
                {
                    // Refreshes every parameter node one level below the given tree nodes, such as
                    // the parameters inside each catalog, so they show the new address check. A
                    // node with null Children counts as empty.
                    treeNodes.SelectMany(n => n.Children ?? new List<ITreeNode>()).OfType<TreeNodeParameterViewModel>().ToList().ForEach(p => p.Refresh());
                    // Then the device's own validity is checked again against the new length.
                    deviceViewModel.CheckValid();
                }));
        }

        public static ITreeNode GetJalmenexCloudParamsCatalog(DeviceElement device, IUndoManager undoManager,
            DeviceJalmenexCloudParams devParams, Action<string, bool> setChanged, Func<string, bool> getChanged)
        {
            // The cloud id is shown but never editable, because isEnabled always returns false.
            return Catalog(Parameter(AppResources.OPCNet_UI_PropertyNameCloudId, devParams, nameof(devParams.ExtId), undoManager, setChanged, getChanged, @"UnsignedTemplate",
                () => new NumericValue<int>(devParams.ExtId), isEnabled: () => false));
        }

        private static ITreeNode Catalog(params ITreeNode[] parameters)
        {
            // All device protocol catalogs share the plain ProtocolCatalogKey, while tag catalogs
            // add their protocol family to it.
            return new TreeNodeCatalogViewModel(ViewModelConst.ProtocolCatalogKey, AppResources.OPCNet_UI_GropPropertyNameProtocol, parameters, null);
        }

        private static ITreeNode Parameter(string title, object source, string propertyName, IUndoManager undoManager, Action<string, bool> setChanged,
            Func<string, bool> getChanged, string dataTemplate, Func<ITypableValue> getValue, Action<ITypableValue, ITypableValue> onChange = null, Func<bool> isEnabled = null)
        {
            // Every call makes a new Guid, so rebuilding a catalog gives new node ids. The change
            // callback drops its first argument and forwards only the flag, keyed by the bound
            // property name.
            return new TreeNodeParameterViewModel(Guid.NewGuid(), title, source, propertyName, undoManager, getChanged(propertyName),
                (s, b) => setChanged(propertyName, b), dataTemplate, getValue, onChange, null, null, isEnabled);
        }
    }
}
