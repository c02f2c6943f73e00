using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Properties;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Properties;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.Common.ModbusConfigurations.Communications;
using Jalmenex.Common.Tools.Logging;
using Modbus.Device;

namespace CommonFileConfigurationCommunication.Communications
{
	/// <summary>
	/// A device on Modbus: its address, services and the exchanges of its parameters over a master
	/// that the concrete communication opens.
	/// </summary>
	[DataContract(IsReference = true)]
	public abstract class DeviceModbusCommunication : IDeviceCommunication
	{
		[DataMember]
		private Dictionary<string, IDeviceService> _availableServices;

		protected DeviceModbusCommunication(string address, byte modbusAddress, string version, string additionalInfo, IReadOnlyDictionary<string, IDeviceService> services)
		{
			Address = address;
			ModbusAddress = modbusAddress;
			Version = version;
			AdditionalInfo = additionalInfo;
			// The services themselves stay shared with the caller's dictionary.
			_availableServices = services?.ToDictionary(pair => pair.Key, pair => pair.Value) ?? new Dictionary<string, IDeviceService>();
		}

		/// <summary>
		/// The name of the plug-in that offers these devices, as a Jalmenex device reports it too; the line's
		/// protocol (Modbus RTU) is told by the protocol info service.
		/// </summary>
		public string ProtocolName => FenleLix.Localization.Properties.Resources.OwenProtocol;

		[DataMember]
		public string Address { get; private set; }

		[DataMember]
		public byte ModbusAddress { get; private set; }

		[DataMember]
		public string Version { get; private set; }

		[DataMember]
		public string AdditionalInfo { get; private set; }

		public string IdentityHash { get; protected set; }

		public Device CurrentDevice { get; set; }

		public Bitmap OnlineImage => null;

		public Bitmap OfflineImage => null;

		public IReadOnlyDictionary<string, IDeviceService> AvailableServices => _availableServices;

		public abstract Task<DeviceOnlineStatus> CheckIsOnline();

		/// <summary>
		/// Reading is the same exchange as updating.
		/// </summary>
		public virtual Task<ReadWriteResult> ReadParameters(IEnumerable<Parameter> parameters)
		{
			return UpdateParameters(parameters);
		}

		public abstract Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters);

		public abstract Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters);

		public abstract Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters);

		public abstract Task<Device> RereadDevice(string password, CancellationToken cancellationToken);

		/// <summary>
		/// Services are registered under the name of their type or interface, so T must be that one.
		/// </summary>
		public T GetService<T>() where T : class
		{
			IDeviceService service;
			_availableServices.TryGetValue(typeof(T).Name, out service);
			return service as T;
		}

		public IDictionary<string, IDeviceService> GetServices()
		{
			return _availableServices;
		}

		protected Task<ReadWriteResult> UpdateModbusParameters(ModbusMaster master, byte address, IList<Parameter> parameters)
		{
			return Exchange(parameters, false, async parameter =>
				parameter.UpdateValueFromDevice(await ((ModbusParameterCommunication)parameter.CommunicationParameters).ReadData(master, address, parameter.Value)));
		}

		/// <summary>
		/// A written parameter is no longer changed; a failed one stays marked for the next attempt.
		/// </summary>
		protected Task<ReadWriteResult> WriteModbusParameters(ModbusMaster master, byte address, IList<Parameter> parameters)
		{
			return Exchange(parameters, true, async parameter =>
			{
				await ((ModbusParameterCommunication)parameter.CommunicationParameters).WriteData(master, address, parameter.Value);
				parameter.IsChanged = false;
			});
		}

		/// <summary>
		/// Parameters that fail to read are logged and left out.
		/// </summary>
		protected async Task<Dictionary<Parameter, object>> ReadModbusParametersValues(ModbusMaster master, byte address, IList<Parameter> parameters)
		{
			var result = new Dictionary<Parameter, object>();
			foreach (var parameter in parameters)
			{
				try
				{
					result[parameter] = await ((ModbusParameterCommunication)parameter.CommunicationParameters).ReadData(master, address, parameter.Value);
				}
				catch (Exception ex)
				{
					JalmenexLogging.LogErrorException(GetType(), nameof(ReadModbusParametersValues), parameter.FullName, ex);
				}
			}

			return result;
		}

		/// <summary>
		/// A lost line fails this and every later parameter; a timeout or a refused request fails this
		/// parameter only.
		/// </summary>
		private async Task<ReadWriteResult> Exchange(IList<Parameter> parameters, bool isWrite, Func<Parameter, Task> exchange)
		{
			var successful = new List<Parameter>();
			var failed = new List<Parameter>();
			var message = string.Empty;
			foreach (var parameter in parameters)
			{
				try
				{
					await exchange(parameter);
					successful.Add(parameter);
				}
				catch (Exception ex) when (ex is InvalidOperationException || ex is IOException)
				{
					JalmenexLogging.LogErrorException(GetType(), nameof(Exchange), parameter.Name, ex, parameter.CommunicationParameters?.ToString());
					failed.AddRange(parameters.Except(successful).Except(failed));
					message = isWrite ? CommonResources.WriteParamsDisconnectError : CommonResources.ReadParamsDisconnectError;
					break;
				}
				catch (TimeoutException ex)
				{
					JalmenexLogging.LogErrorException(GetType(), nameof(Exchange), parameter.Name, ex, parameter.CommunicationParameters?.ToString());
					failed.Add(parameter);
					message = isWrite ? CommonResources.WriteParamsTimeoutError : CommonResources.ReadParamsTimeoutError;
				}
				catch (Exception ex)
				{
					JalmenexLogging.LogErrorException(GetType(), nameof(Exchange), parameter.Name, ex, parameter.CommunicationParameters?.ToString());
					failed.Add(parameter);
					if (string.IsNullOrWhiteSpace(message))
					{
						message = isWrite ? CommonResources.WriteUnknownError : CommonResources.ReadUnknownError;
					}
				}
			}

			if (!failed.Any())
			{
				return new ReadWriteResult(successful);
			}

			return new ReadWriteResult(successful, failed, successful.Any() ? ReadWriteStatus.PartialSuccess : ReadWriteStatus.Failure, message);
		}
	}
}
