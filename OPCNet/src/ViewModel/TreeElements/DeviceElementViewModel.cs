/*
 * Presents one device of the configuration tree as an editable view model. The constructor builds
 * a General catalog of parameter nodes, each bound to a DeviceElement property and given a value
 * factory, a change callback, optional predicates and a validator. It then appends a catalog
 * chosen by the runtime type of DeviceParams. GetChildElements wraps tag and group children in
 * their own view models, which share this element's undo, copy-paste and standard-device managers.
 * The two add commands are disabled under JalmenexCloud nodes, and each validator returns null for
 * a valid value or a localized message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using OPCNet.Common;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication.JalmenexCloud.Model;
using OPCNet.Configuration.Devices;
using OPCNet.Localization;
using OPCNet.Model.Base;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using OPCNet.TreeViewModule.TypableValue;
using OPCNet.TreeViewModule.ViewModel;
using OPCNet.ViewModel.AdditionalActions;
using OPCNet.ViewModel.Base;
using OPCNet.ViewModel.TreeElements.Property;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;

namespace OPCNet.ViewModel.TreeElements
{
    public class DeviceElementViewModel : BaseElementViewModel
    {
        /// <summary>
        /// The device model that every parameter node, validator and command reads; lambdas below
        /// read it when invoked, so they see the current values rather than a snapshot.
        /// </summary>
        private readonly DeviceElement _devConfig;

		/// <summary>
		/// Initialise a new instance of <see cref="DeviceElementViewModel"/> class.
		/// </summary>
        public DeviceElementViewModel(DeviceElement devConfig, IUndoManager undoManager, ICopyPasteManager copyPasteManager, IStandartDevicesManager standartDevicesManager, BaseElementViewModel parent)
			:base(devConfig, undoManager, copyPasteManager, standartDevicesManager, parent)
        {
            // Assigned before any catalog is built, because the node arguments pass _devConfig
            // directly and the factory lambdas dereference it.
            _devConfig = devConfig;
            // Each TreeNodeParameterViewModel pairs a property name with GetChanged/SetChanged for
            // that same name, so the property string and the changed-flag key must stay identical
            // when renaming.
            TreeNodes.Add(new TreeNodeCatalogViewModel(ViewModelConst.GeneralCatalogKey, AppResources.OPCNet_UI_GropPropertyNameGeneral,
                new ITreeNode[]
					{
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameName,
							_devConfig,
							@"Name",
							undoManager,
							GetChanged(@"Name"),
							(s, b) => SetChanged(@"Name", b),
							@"StringTemplate",
							() => new StringValue(_devConfig.Name ?? string.Empty),
							(u, v) =>
								{
									// Only Name raises a property notification on this view model
									// before revalidating the parent; the other parameters'
									// callbacks only call CheckValidParent.
									RaisePropertyChanged(@"Name");
									// Runs after every Name edit, since a name change can alter
									// the validity reported by the parent element.
									CheckValidParent();
								},
							null,
							null,
							() => !_devConfig.TypeParams.Contains(TypeCommunicationProtocol.JalmenexCloud),
							() => ValidateName(_devConfig.Name)
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameComment,
							_devConfig,
							@"Comment",
							undoManager,
							GetChanged(@"Comment"),
							(s, b) => SetChanged(@"Comment", b),
							@"StringTemplate",
							() => new StringValue(_devConfig.Comment ?? string.Empty)
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameEnabled,
							_devConfig,
							@"Enabled",
							undoManager,
							GetChanged(@"Enabled"),
							(s, b) => SetChanged(@"Enabled", b),
							@"EnumTemplate",
							() =>
							new EnumerationBoolValue(_devConfig.Enabled,
								EnumDictionaryContainer.GetFromCache(typeof (TypeBool)))
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameDeviceAddresIp,
							_devConfig,
							@"AddressIp",
							undoManager,
							GetChanged(@"AddressIp"),
							(s, b) => SetChanged(@"AddressIp", b),
							@"IpAddressСonstraintsTemplate",
							() => new IpValue(_devConfig.AddressIp),
							(u, v) =>
							{
								
								// IP uniqueness is judged across sibling devices, so an edit here
								// can change the parent's validity as well as this node's.
								CheckValidParent();
							},
							null,
							IsAddressIpApplicable,
							null,
							() => ValidateAddressIp(_devConfig.AddressIp)
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameDevicePortIp,
							_devConfig,
							@"PortIp",
							undoManager,
							GetChanged(@"PortIp"),
							(s, b) => SetChanged(@"PortIp", b),
							@"UnsignedTemplate",
							() => new NumericValue<int>(_devConfig.PortIp),
							(u, v) =>
							{
								
								// Port nodes use IsPortIpApplicable, which is true only when the
								// nearest NodeElement uses ModbusTcp.
								CheckValidParent();
							},
							null,
							IsPortIpApplicable,
							null,
							() => ValidatePortIp(_devConfig.PortIp)
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameDeviceAddres,
							_devConfig,
							@"Address",
							undoManager,
							GetChanged(@"Address"),
							(s, b) => SetChanged(@"Address", b),
							@"UnsignedTemplate",
							() => new NumericValue<int>(_devConfig.Address),
							(u, v) =>
							{
								
								// Address uniqueness is checked against other devices of the same
								// node, so the parent is revalidated after each change.
								CheckValidParent();
							},
							null,
							() => !_devConfig.TypeParams.Contains(TypeCommunicationProtocol.JalmenexCloud),
							null,
							() => ValidateAddress(_devConfig.Address)
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameDeviceTimeout,
							_devConfig,
							@"TimeOut",
							undoManager,
							GetChanged(@"TimeOut"),
							(s, b) => SetChanged(@"TimeOut", b),
							@"UnsignedTemplate",
							() => new NumericValue<int>(_devConfig.TimeOut),
							(u, v) =>
							{
								
								// Like Address, TimeOut passes a predicate that is false whenever
								// TypeParams contains JalmenexCloud, but in a later argument slot
								// than Name's predicate.
								CheckValidParent();
							},
							null,
							() => !_devConfig.TypeParams.Contains(TypeCommunicationProtocol.JalmenexCloud),
							null,
							() => ValidateTimeout(_devConfig.TimeOut)
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameDeviceRetries,
							_devConfig,
							@"Retries",
							undoManager,
							GetChanged(@"Retries"),
							(s, b) => SetChanged(@"Retries", b),
							@"UnsignedTemplate",
							() => new NumericValue<int>(_devConfig.Retries),
							(u, v) =>
							{
								
								// Retries and the parameters after it pass null in every predicate
								// slot, so no protocol condition is attached to them.
								CheckValidParent();
							},
							null,
							null,
							null,
							() => ValidateRetries(_devConfig.Retries)
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameDeviceRequestsPause,
							_devConfig,
							@"RequestsPause",
							undoManager,
							GetChanged(@"RequestsPause"),
							(s, b) => SetChanged(@"RequestsPause", b),
							@"UnsignedTemplate",
							() => new NumericValue<int>(_devConfig.RequestsPause),
							(u, v) =>
							{
								
								CheckValidParent();
							},
							null,
							null,
							null,
							() => ValidateRequestsPause(_devConfig.RequestsPause)
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameDevicePollingInterval,
							_devConfig,
							@"PollingInterval",
							undoManager,
							GetChanged(@"PollingInterval"),
							(s, b) => SetChanged(@"PollingInterval", b),
							@"TimeIntervalTemplate",
							() => new TimeIntervalValue(_devConfig.PollingInterval,
                                EnumDictionaryContainer.GetFromCache(typeof (TypeTimeInterval))),
							(u, v) =>
							{
								
								// The polling interval is edited as a number plus a unit from
								// TypeTimeInterval, and ValidatePollingInterval applies a range
								// that depends on that unit.
								CheckValidParent();
							},
							null,
							null,
							null,
							() => ValidatePollingInterval(_devConfig.PollingInterval)
							),
						new TreeNodeParameterViewModel(
							Guid.NewGuid(), 
							AppResources.OPCNet_UI_PropertyNameDeviceInitialPhase,
							_devConfig,
							@"InitialPhase",
							undoManager,
							GetChanged(@"InitialPhase"),
							(s, b) => SetChanged(@"InitialPhase", b),
							@"TimeIntervalTemplate",
							() => new TimeIntervalValue(_devConfig.InitialPhase,
								EnumDictionaryContainer.GetFromCache(typeof (TypeTimeInterval))),
							(u, v) =>
							{
								
								// InitialPhase uses the same unit-based ranges as the polling
								// interval but allows zero.
								CheckValidParent();
							},
							null,
							null,
							null,
							() => ValidateInitialPhase(_devConfig.InitialPhase)
							)
					}, null));
			// The second catalog depends on the concrete DeviceParams type; unsupported types make
			// GetProtocolDependentCatalogInstance throw, which aborts construction of this view
			// model.
			var devProtocolDependentCatalog = GetProtocolDependentCatalogInstance(_devConfig.DeviceParams);
			// The shown branches never return null themselves, so this check only matters if a
			// catalog factory returns null.
			if (devProtocolDependentCatalog != null)
			{
				TreeNodes.Add(devProtocolDependentCatalog);
			}

		}

        /// <summary>
        /// Builds child view models from the model's ChildElements in their stored order; children
        /// that are neither TagElement nor GroupElement get no view model.
        /// </summary>
        protected override IEnumerable<BaseElementViewModel> GetChildElements()
        {
            var list = new List<BaseElementViewModel>();
            foreach (var childElement in _devConfig.ChildElements)
            {
                // Two independent type checks rather than else-if; a child matching neither is
                // skipped silently.
                if (childElement is TagElement)
                    list.Add(
                        new TagElementViewModel(childElement as TagElement, UndoManager, CopyPasteManager, StandartDevManager,
                            this));
                if (childElement is GroupElement)
                    list.Add(new TagGroupElementViewModel(childElement as GroupElement, UndoManager, CopyPasteManager, StandartDevManager, this));
            }
            return list;
        }

        /// <summary>
        /// Modbus and Jalmenex catalogs also receive this view model and TreeNodes, while the
        /// JalmenexCloud catalog gets only the model, undo manager and change-flag delegates.
        /// </summary>
        private ITreeNode GetProtocolDependentCatalogInstance(DeviceParams devParams)
        {
            if (devParams is DeviceModbusParams)
                return DeviceProtocolParamsCatalog.GetModbusParamsCatalog(this, TreeNodes, _devConfig, UndoManager,
                    devParams as DeviceModbusParams, SetChanged, GetChanged);
            if (devParams is DeviceJalmenexParams)
                return DeviceProtocolParamsCatalog.GetJalmenexParamsCatalog(this, TreeNodes, _devConfig, UndoManager,
                    devParams as DeviceJalmenexParams, SetChanged, GetChanged);
            if (devParams is DeviceJalmenexCloudParams)
                return DeviceProtocolParamsCatalog.GetJalmenexCloudParamsCatalog(_devConfig, UndoManager,
                    devParams as DeviceJalmenexCloudParams, SetChanged, GetChanged);

            // Every device must carry Modbus, Jalmenex or JalmenexCloud params. Any other type makes
            // the constructor throw, so a new protocol needs a branch here.
            throw new ApplicationException(@"Device parameters not supported");
        }

        /// <summary>
        /// Intentionally empty; adding children on a device goes through the tag and group commands
        /// below.
        /// </summary>
        protected override void AddNewChild()
        {
        }

        /// <summary>
        /// Groups and tags are added by AddNewTagGroupCommand and AddNewTagCommand; the general Add does nothing on a
        /// device, so it is never enabled.
        /// </summary>
        protected override bool CanAddNewChild()
        {
            return false;
        }

        #region CommandAddNewChild

        private ICommand _addNewTagGroupCommand;

        /// <summary>
        /// The RelayCommand is created on first access and cached, so bindings always receive the
        /// same instance; CanAddNewTagGroup supplies its CanExecute.
        /// </summary>
        public ICommand AddNewTagGroupCommand => _addNewTagGroupCommand ?? 
			(_addNewTagGroupCommand = new RelayCommand(AddNewTagGroup, CanAddNewTagGroup));

        private bool CanAddNewTagGroup()
		{
			// Manual groups are blocked under JalmenexCloud nodes, where children come only from
			// cloud import. This assumes a NodeElement parent always exists; a null parent would
			// throw.
			var parent = _devConfig.FindParent<NodeElement>();
			if(parent.TypeProtocol == TypeCommunicationProtocol.JalmenexCloud)
				return false;
			return true;
		}

        private void AddNewTagGroup()
        {
            // The group is created in the model first, then AddChild brings it into the tree; the
            // additional-action check and selection look it up by Id, so they must follow
            // AddChild.
            var newChild = _devConfig.CreateNewChild<GroupElement>("");
			AddChild(newChild);
			//Проверяем нужно ли совершить какое-либо действие по отношению к элементу
			CheckForAdditionalAction(newChild.Id, TypeActionOnElement.Adding);
			SelectedAdditionalElement(newChild.Id);
        }

        private ICommand _addNewTagCommand;

        /// <summary>
        /// Cached in the same way as the group command, with CanAddNewTag as its CanExecute.
        /// </summary>
        public ICommand AddNewTagCommand => _addNewTagCommand ?? 
			(_addNewTagCommand = new RelayCommand(AddNewTag, CanAddNewTag));

        private bool CanAddNewTag()
		{
			// Manual tags follow the same JalmenexCloud rule as groups, with the same reliance on a
			// non-null parent NodeElement.
			var parent = _devConfig.FindParent<NodeElement>();
			if (parent.TypeProtocol == TypeCommunicationProtocol.JalmenexCloud)
				return false;
			return true;
		}

        private void AddNewTag()
        {
            var newChild = _devConfig.CreateNewChild<TagElement>("");
			// Sets a protocol-specific default data type: Modbus tags get 1 and Jalmenex tags get
			// 0; any other family keeps the value CreateNewChild assigned.
			switch (newChild.TypeFamilyProtocol)
			{
				case TypeFamilyProtocol.Modbus:
					newChild.TypeDataValue = 1;
					break;
				case TypeFamilyProtocol.Jalmenex:
					newChild.TypeDataValue = 0;
					break;
			}
			// Same order as for groups: add to the tree, run additional actions for the new Id,
			// then select it.
			AddChild(newChild);
			//Проверяем нужно ли совершить какое-либо действие по отношению к элементу
			CheckForAdditionalAction(newChild.Id, TypeActionOnElement.Adding);
			SelectedAdditionalElement(newChild.Id);
        }

        #endregion
        /// <summary>
        /// Accepts 0 through 1000 inclusive, so zero retries is valid; for example 1000 passes and
        /// 1001 returns the error message.
        /// </summary>
        private string ValidateRetries(int value)
        {
			if (value >= 0 && value <= 1000)
				return null;
			return AppResources.OPCNet_ValidationDeviceRetriesError;

        }

        /// <summary>
        /// Accepts 1 through 300000; a timeout of 0 is rejected, unlike RequestsPause.
        /// </summary>
        private string ValidateTimeout(int value)
        {
			if (value >= 1 && value <= 300000)
				return null;
			return AppResources.OPCNet_ValidationDeviceTimeoutError;
        }
        /// <summary>
        /// Accepts 0 through 300000, so no pause between requests is allowed.
        /// </summary>
        private string ValidateRequestsPause(int value)
        {
			if (value >= 0 && value <= 300000)
				return null;
			return AppResources.OPCNet_ValidationDeviceRequestsPauseError;
        }
		private string ValidateAddress(int value)
		{
			// Modbus devices must use 1..247. Jalmenex limits depend on address length: 0..254 for
			// short addresses, otherwise 0..2039. Other protocols skip the range check and go
			// straight to uniqueness.
			if (_devConfig.DeviceParams is DeviceModbusParams
				&& (value < 1 || value > 247))

				return string.Format(AppResources.OPCNet_ValidationDeviceAddressError, 1, 247);
			// For example, a Jalmenex device with a long address passes at 300, while the same
			// value with ShortAddress fails against 0..254.
			if (_devConfig.DeviceParams is DeviceJalmenexParams)
			{
				if ((_devConfig.DeviceParams as DeviceJalmenexParams).LengthAddress == TypeJalmenexLengthNetworkAddress.ShortAddress)
				{
					if (value < 0 || value > 254)
						return string.Format(AppResources.OPCNet_ValidationDeviceAddressError, 0, 254);
				}
				else if (value < 0 || value > 2039)
					return string.Format(AppResources.OPCNet_ValidationDeviceAddressError, 0, 2039);
			}
			// The uniqueness check compares devices under the same NodeElement and is skipped for
			// ModbusTcp nodes, whose devices ValidateAddressIp checks by IP instead; with no
			// parent node it is skipped too.
			var node = _devConfig.FindParent<NodeElement>();
			//Проверка элементов устройств на унимальность адреса 
			if (node != null &&
			    node.TypeProtocol != TypeCommunicationProtocol.ModbusTcp &&
			    node.FindChildren<DeviceElement>().Any(d => d.Id != _devConfig.Id && d.Address == _devConfig.Address))
				return AppResources.OPCNet_ValidationDeviceAddressUnique;
			return null;
		}
        private string ValidateAddressIp(IPAddress value)
        {
			if (value.Equals(IPAddress.Any) || value.Equals(IPAddress.Broadcast) || value.Equals(IPAddress.None))
				return AppResources.OPCNet_ValidationDeviceAddressIpError;
            // Uniqueness spans the whole server, across every node, but the only devices compared
            // are those whose direct parent is a ModbusTcp NodeElement; the device itself is
            // excluded by Id.
            var serverElement = _devConfig.FindParent<ServerElement>();
            if (serverElement != null &&
                serverElement.FindChildren<DeviceElement>().Any(d =>
                {
                    if (d.Id == _devConfig.Id)
                        return false;
                    var parentNode = d.ParentElement as NodeElement;
                    return parentNode != null &&
                           parentNode.TypeProtocol == TypeCommunicationProtocol.ModbusTcp &&
                           d.AddressIp.Equals(_devConfig.AddressIp);
                }))
                return AppResources.OPCNet_ValidationDeviceAddressIpUnique;
			return null;
		}
		/// <summary>
		/// Full TCP port range except 0; for example 502 passes and 0 or 65536 return the formatted
		/// error with bounds 1 and 65535.
		/// </summary>
		private string ValidatePortIp(int value)
		{
			if (value >= 1 && value <= 65535)
				return null;
			return string.Format(AppResources.OPCNet_ValidationDevicePortIpError, 1, 65535);
		}
		/// <summary>
		/// Upper bounds depend on the unit: 65535 for milliseconds and seconds, 32767 for minutes,
		/// 512 for hours, all with a minimum of 1. For example 90 minutes passes and 600 hours
		/// fails; units not listed here pass unchecked.
		/// </summary>
		private string ValidatePollingInterval(TimeInterval value)
		{
			switch (value.TypeInterval)
			{
				case TypeTimeInterval.Millisecond:
				case TypeTimeInterval.Second:
					if (value.NumberInterval < 1 ||
						value.NumberInterval > 65535)
						return AppResources.OPCNet_ValidationNumberIntervalOver;
					break;
				case TypeTimeInterval.Minute:
					if (value.NumberInterval < 1 ||
						value.NumberInterval > 32767)
						return AppResources.OPCNet_ValidationNumberIntervalOverMinute;
					break;
				case TypeTimeInterval.Hour:
					if (value.NumberInterval < 1 ||
						value.NumberInterval > 512)
						return AppResources.OPCNet_ValidationNumberIntervalOverHour;
					break;
			}
			return null;
		}
		/// <summary>
		/// Mirrors ValidatePollingInterval with a lower bound of 0 and distinct messages, so a zero
		/// initial phase is valid in any unit.
		/// </summary>
		private string ValidateInitialPhase(TimeInterval value)
		{
			switch (value.TypeInterval)
			{
				case TypeTimeInterval.Millisecond:
				case TypeTimeInterval.Second:
					if (value.NumberInterval < 0 ||
						value.NumberInterval > 65535)
						return AppResources.OPCNet_ValidationNumberIntervalOver0;
					break;
				case TypeTimeInterval.Minute:
					if (value.NumberInterval < 0 ||
						value.NumberInterval > 32767)
						return AppResources.OPCNet_ValidationNumberIntervalOverMinute0;
					break;
				case TypeTimeInterval.Hour:
					if (value.NumberInterval < 0 ||
						value.NumberInterval > 512)
						return AppResources.OPCNet_ValidationNumberIntervalOverHour0;
					break;
			}
			return null;
		}

        /// <summary>
        /// IP address is applicable only when the nearest NodeElement exists and uses ModbusTcp; a
        /// device with no node parent gets false.
        /// </summary>
        private bool IsAddressIpApplicable()
	    {
	        var ndDevice = _devConfig.FindParent<NodeElement>();
	        if (ndDevice == null) return false;
	        return ndDevice.TypeProtocol == TypeCommunicationProtocol.ModbusTcp;
	    }

        /// <summary>
        /// Same rule as IsAddressIpApplicable, kept separate so the port node has its own
        /// predicate.
        /// </summary>
        private bool IsPortIpApplicable()
	    {
	        var ndDevice = _devConfig.FindParent<NodeElement>();
	        if (ndDevice == null) return false;
	        return ndDevice.TypeProtocol == TypeCommunicationProtocol.ModbusTcp;
	    }
    }
}
