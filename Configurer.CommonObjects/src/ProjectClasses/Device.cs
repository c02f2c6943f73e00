using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Options;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Crypto;

namespace Configurer.CommonObjects.ProjectClasses
{
	/// <summary>
	///     Устройство проекта: дерево параметров и коммуникация, через которую оно читается и пишется
	/// </summary>
	[DataContract(IsReference = true)]
	public class Device
	{
		/// <summary>
		/// Access rights under which a parameter's value is written to the device.
		/// </summary>
		public static readonly AccessRights[] WriteRights =
		{
			AccessRights.WriteOnly, AccessRights.ReadWrite, AccessRights.ReadWriteByPassword,
			AccessRights.OperatorWrite, AccessRights.ManufacturerWrite, AccessRights.TuningReadTuningWrite
		};

		[DataMember]
		private IDeviceCommunication _deviceCommunication;

		private bool _isDeviceOnline;
		private bool _isDeviceConflict;
		private IReadOnlyList<Parameter> _allDeviceParameters;

		/// <summary>
		/// statuses is kept as the same list, so statuses added to it later reach the device too.
		/// key is the password hash (byte[]) of a protected device.
		/// </summary>
		public Device(ParameterCatalogue rootParameterCatalogue, IDeviceCommunication deviceCommunication, string deviceName,
					  List<AdditionalStatus> statuses = null, object key = null)
		{
			Id = Guid.NewGuid();
			RootParameterCatalogue = rootParameterCatalogue;
			DeviceName = deviceName;
			Statuses = statuses ?? new List<AdditionalStatus>();
			Key = (byte[])key;
			DeviceCommunication = deviceCommunication;
		}

		/// <summary>
		/// Types a device may hold behind interfaces or object, needed to save and open it.
		/// </summary>
		public static List<Type> KnownTypes { get; } = new List<Type>
		{
			typeof(CommunicationOption),
			typeof(CommunicationConfigurationOption),
			typeof(TimeSettingsOption),
			typeof(AdditionalIdOption),
			typeof(BaseStringValidator),
			typeof(LinkedValueValidator),
			typeof(NumericValidator<long>),
			typeof(NumericValidator<ulong>),
			typeof(NumericValidator<decimal>),
			typeof(NumericValidator<FixPoint>),
			typeof(NumericValidator<DateTime>),
			typeof(NumericValidator<TimeSpan>),
			typeof(FixPoint),
			typeof(EnumValue),
			typeof(List<ValueTypes.Enum>),
			typeof(DeviceOfflineCommunication),
			typeof(SerialPortDeviceCommunicationSettings),
			typeof(OwenSerialPortDeviceCommunicationSettings)
		};

		[DataMember]
		public Guid Id { get; private set; }

		[DataMember]
		public string DeviceName { get; private set; }

		/// <summary>
		/// Null for a device whose description could not be read.
		/// </summary>
		[DataMember]
		public ParameterCatalogue RootParameterCatalogue { get; private set; }

		[DataMember]
		public List<AdditionalStatus> Statuses { get; private set; }

		/// <summary>
		///     Хэш пароля устройства; null, если пароль не задан
		/// </summary>
		[DataMember]
		public byte[] Key { get; set; }

		/// <summary>
		/// Setting a communication makes this device its CurrentDevice.
		/// </summary>
		public IDeviceCommunication DeviceCommunication
		{
			get { return _deviceCommunication; }
			set
			{
				_deviceCommunication = value;
				if(value != null)
				{
					value.CurrentDevice = this;
				}
			}
		}

		/// <summary>
		/// Every parameter of the tree: a catalogue's own parameters before those of its
		/// sub-catalogues.
		/// </summary>
		public IReadOnlyList<Parameter> AllDeviceParameters
		{
			get { return _allDeviceParameters ?? (_allDeviceParameters = CollectParameters(RootParameterCatalogue)); }
		}

		public bool IsPasswordProtected
		{
			get { return Key != null && Key.Length > 0; }
		}

		/// <summary>
		/// A protected device opened from a project stays locked until its password is verified.
		/// </summary>
		public bool IsLocked { get; set; }

		public bool IsDeviceOnline
		{
			get { return _isDeviceOnline; }
			set
			{
				if(_isDeviceOnline == value) { return; }

				_isDeviceOnline = value;
				DeviceOnlineStatusChanged?.Invoke(this, value);
			}
		}

		/// <summary>
		/// Another device answers at this device's address.
		/// </summary>
		public bool IsDeviceConflict
		{
			get { return _isDeviceConflict; }
			set
			{
				if(_isDeviceConflict == value) { return; }

				_isDeviceConflict = value;
				DeviceConflictStatusChanged?.Invoke(this, value);
			}
		}

		public event EventHandler<bool> DeviceOnlineStatusChanged;

		public event EventHandler<bool> DeviceConflictStatusChanged;

		/// <summary>
		/// Reads every parameter that has communication settings and is readable.
		/// </summary>
		public Task<ReadWriteResult> ReadAllParameters()
		{
			return DeviceCommunication.ReadParameters(ReadableParameters());
		}

		/// <summary>
		/// Writes every writable parameter; nothing is written while any of them holds an invalid
		/// value.
		/// </summary>
		public Task<ReadWriteResult> WriteAllParameters()
		{
			var parameters = AllDeviceParameters
				.Where(parameter => parameter.CommunicationParameters != null && WriteRights.Contains(parameter.AccessRights))
				.ToList();
			var wrongParameters = parameters.Where(parameter => parameter.IsValueError).ToList();
			if(wrongParameters.Any())
			{
				throw new ParameterErrorValueException(wrongParameters);
			}

			return DeviceCommunication.WriteParameters(parameters);
		}

		/// <summary>
		/// Compares the project's values with the device's: a parameter whose value differs keeps
		/// the project's value and is marked as edited, so that it can be written.
		/// </summary>
		public async Task CheckParameterValuesForDifference()
		{
			var deviceValues = await DeviceCommunication.ReadParametersValues(ReadableParameters());
			foreach(var pair in deviceValues.Where(pair => !Equals(pair.Key.Value, pair.Value)))
			{
				pair.Key.IsChanged = true;
				pair.Key.Status = new EditedStatus();
			}
		}

		public bool VerifyPassword(string password)
		{
			return IsPasswordProtected && new CryptoService().GenerateHash(password).SequenceEqual(Key);
		}

		/// <summary>
		/// True when the other tree has the same parameters, in the same order, of the same kind (see
		/// Parameter.ParameterTypeEquality), so values can be copied between them by position.
		/// </summary>
		public bool CompareTrees(ParameterCatalogue rootParameterCatalogue)
		{
			var otherParameters = CollectParameters(rootParameterCatalogue);
			return otherParameters.Count == AllDeviceParameters.Count
				   && AllDeviceParameters.Zip(otherParameters, (own, other) => own.ParameterTypeEquality(other)).All(equal => equal);
		}

		/// <summary>
		/// Communication settings of the parameter that the device numbers with this id (its
		/// AdditionalIdOption), or null.
		/// </summary>
		public IParametersCommunication GetParameterCommunicationById(int id)
		{
			return AllDeviceParameters
				.FirstOrDefault(parameter => parameter.Options.OfType<AdditionalIdOption>().Any(option => option.Id == id))
				?.CommunicationParameters;
		}

		public Parameter GetParameterByCommunication(IParametersCommunication communication)
		{
			if(communication == null) { return null; }

			return AllDeviceParameters.FirstOrDefault(parameter => ReferenceEquals(parameter.CommunicationParameters, communication));
		}

		private IEnumerable<Parameter> ReadableParameters()
		{
			return AllDeviceParameters.Where(parameter => parameter.CommunicationParameters != null && parameter.AccessRights != AccessRights.WriteOnly);
		}

		/// <summary>
		/// The catalogue's own parameters first, then its sub-catalogues', in order.
		/// </summary>
		public static IReadOnlyList<Parameter> CollectParameters(ParameterCatalogue catalogue)
		{
			var parameters = new List<Parameter>();
			if(catalogue != null)
			{
				parameters.AddRange(catalogue.Parameters);
				foreach(var subCatalogue in catalogue.SubCatalogues)
				{
					parameters.AddRange(CollectParameters(subCatalogue));
				}
			}

			return parameters;
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			IsLocked = IsPasswordProtected;
			if(_deviceCommunication != null)
			{
				_deviceCommunication.CurrentDevice = this;
			}
		}
	}
}
