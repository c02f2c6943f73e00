/*
 * Presents one tag in the configuration tree: a general catalog with the enabled flag, access and
 * data type, and a protocol catalog whose parameters depend on the runtime type of the tag's
 * params object. Data type names come from FactoryTypeValues for the tag's protocol family. A
 * change of TypeDataValue is relayed as a change of TypeValue, so the shown type name follows it.
 * Tags are leaves: they have no children and cannot get one.
 */
using System.Collections.Generic;
using OPCNet.Common;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Configuration.Devices;
using OPCNet.Localization;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using OPCNet.TreeViewModule.TypableValue;
using OPCNet.TreeViewModule.ViewModel;
using OPCNet.ViewModel.Base;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;

namespace OPCNet.ViewModel.TreeElements
{
    /// <summary>
    /// Тег: тип данных, доступ и место значения в устройстве (по протоколу). У тега облака меняются только
    /// комментарий и опрос.
    /// </summary>
    public class TagElementViewModel : BaseElementViewModel
    {
        private readonly TagElement _tagConfig;

        public TagElementViewModel(TagElement tagConfig, IUndoManager undoManager, ICopyPasteManager copyPasteManager, IStandartDevicesManager standartDevicesManager, BaseElementViewModel parent)
            : base(tagConfig, undoManager, copyPasteManager, standartDevicesManager, parent)
        {
            // Kept as TagElement so protocol data is reached without casting the base element.
            _tagConfig = tagConfig;
            // The type names for the tag's protocol family, indexed by TypeDataValue.
            var typeValues = FactoryTypeValues.GetInstance(_tagConfig.TypeFamilyProtocol);
            // Under a cloud node, access and data type are switched off by their own
            // !IsUnderCloudNode condition, and the catalog gets the same condition as a whole.
            // Enabled carries no condition of its own.
            TreeNodes.Add(GeneralCatalog(() => !IsUnderCloudNode,
                Parameter(AppResources.OPCNet_UI_PropertyNameEnabled, _tagConfig, nameof(TagElement.Enabled), @"EnumTemplate",
                    () => new EnumerationBoolValue(_tagConfig.Enabled, EnumDictionaryContainer.GetFromCache(typeof(TypeBool)))),
                Parameter(AppResources.OPCNet_UI_PropertyNameTagAccess, _tagConfig, nameof(TagElement.AccessPermissions), @"EnumTemplate",
                    () => Enumeration(_tagConfig.AccessPermissions), null, null, () => !IsUnderCloudNode),
                Parameter(AppResources.OPCNet_UI_PropertyNameTagType, _tagConfig, nameof(TagElement.TypeDataValue), @"EnumTemplate",
                    () => new EnumerationValue(_tagConfig.TypeDataValue, typeValues.Types), null, null, () => !IsUnderCloudNode)));
            // The catalog key ends with the protocol family, so tags of different families get
            // different keys. Its parameters are built once, here, from the TagParams present at
            // that moment.
            TreeNodes.Add(new TreeNodeCatalogViewModel(ViewModelConst.ProtocolCatalogKey + _tagConfig.TypeFamilyProtocol, AppResources.OPCNet_UI_GropPropertyNameProtocol,
                GetProtocolParameters(), null));
        }

        /// <summary>
        /// Название типа данных тега.
        /// </summary>
        public string TypeValue => FactoryTypeValues.GetInstance(_tagConfig.TypeFamilyProtocol).Types[_tagConfig.TypeDataValue];

        protected override IEnumerable<BaseElementViewModel> GetChildElements()
        {
            // A tag is a leaf: it has no children, and CanAddNewChild keeps the add command off.
            return new BaseElementViewModel[0];
        }

        protected override void AddNewChild()
        {
        }

        protected override bool CanAddNewChild()
        {
            return false;
        }

        protected override void OnElementPropertyChanged(string propertyName)
        {
            base.OnElementPropertyChanged(propertyName);
            if (propertyName == nameof(TagElement.TypeDataValue))
            {
                // TypeValue is derived from TypeDataValue and has no change event of its own, so
                // it is announced here as well.
                RaisePropertyChanged(nameof(TypeValue));
            }
        }

        private ITreeNode[] GetProtocolParameters()
        {
            // Chosen by the runtime type of TagParams. Any other type, or null, falls to default
            // and gives an empty catalog.
            switch (_tagConfig.TagParams)
            {
                case TagModbusParams modbus:
                    return new ITreeNode[]
                    {
                        Parameter(AppResources.OPCNet_UI_PropertyNameTagRegister, modbus, nameof(modbus.Register), @"EnumTemplate", () => Enumeration(modbus.Register)),
                        Parameter(AppResources.OPCNet_UI_PropertyNameTagAddress, modbus, nameof(modbus.Address), @"UnsignedTemplate", () => new NumericValue<int>(modbus.Address),
                            validate: () => modbus.Address >= 0 && modbus.Address <= 65535 ? null : AppResources.OPCNet_ValidationTagAddressError)
                    };
                case TagJalmenexParams jalmenex:
                    return new ITreeNode[]
                    {
                        Parameter(AppResources.OPCNet_UI_PropertyNameTagParameter, jalmenex, nameof(jalmenex.ParameterName), @"StringTemplate", () => new StringValue(jalmenex.ParameterName ?? string.Empty),
                            validate: () => jalmenex.ParameterName.IsStringMissing() ? AppResources.OPCNet_ValidationTagParameterMissing : null),
                        Parameter(AppResources.OPCNet_UI_PropertyNameTagIndex, jalmenex, nameof(jalmenex.Index), @"UnsignedTemplate", () => new NumericValue<int>(jalmenex.Index))
                    };
                case TagJalmenexCloudParams cloud:
                    return new ITreeNode[]
                    {
                        Parameter(AppResources.OPCNet_UI_PropertyNameCloudId, cloud, nameof(cloud.ExtId), @"UnsignedTemplate", () => new NumericValue<int>(cloud.ExtId), isEnabled: () => false)
                    };
                default:
                    return new ITreeNode[0];
            }
        }
    }
}
