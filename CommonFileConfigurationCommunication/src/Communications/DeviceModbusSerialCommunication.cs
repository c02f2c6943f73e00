/*
 * Talks to one Modbus RTU device over a serial port whose settings are kept as serialized fields.
 * Every write, update or read first runs an online check on a pooled port connection. It throws if
 * the device is in conflict or offline. It then takes a pooled connection again, builds an RTU
 * master on its transport and hands the work to base-class helpers. The online check reads
 * configured parameters, compares them with expected values and stores an identity hash of what it
 * read. Each pooled connection is released in a finally block, so the port goes back to the pool
 * even when a call throws.
 */
namespace CommonFileConfigurationCommunication.Communications
{
	using System;
	using System.Collections.Generic;
	using System.IO.Ports;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Threading;
	using System.Threading.Tasks;
	using CommunicationManager;
	using Communications;
	using Configurer.CommonObjects.CommunicationClasses;
	using Configurer.CommonObjects.ConfigurationClasses;
	using Configurer.CommonObjects.Exceptions;
	using Configurer.CommonObjects.ProjectClasses;
	using Modbus.Device;
	using Jalmenex.Common.ModbusConfigurations.Communications;
	using Jalmenex.Common.Tools.Logging;
	using Jalmenex.CommonConfiguration.Extensions;
	using Services;

	[DataContract]
	public class DeviceModbusSerialCommunication : DeviceModbusCommunication
	{
		/// <summary>
		/// The five port settings are data members, so a serialized device keeps the port it was
		/// reached on; each pooled connection is looked up by all five.
		/// </summary>
		[DataMember]
		private readonly int _baudRate;
		[DataMember]
		private readonly Parity _parity;
		[DataMember]
		private readonly int _dataBits;
		[DataMember]
		private readonly StopBits _stopBits;
		[DataMember]
		private readonly string _serialPort;

		/// <summary>
		/// Millisecond timeouts for the Modbus transport. The read timeout is set for the online
		/// check, update and read, and the write timeout only for writes.
		/// </summary>
		private const int ModbusReadTimeout = 150;
		private const int ModbusWriteTimeout = 150;

		/// <summary>
		/// The display name joins address and port; address 5 on "COM3" gives "5 (COM3)".
		/// </summary>
		public DeviceModbusSerialCommunication(byte address, string version, string additionalInfo, int baudRate, Parity parity, int dataBits, StopBits stopBits, string serialPort, IReadOnlyDictionary<string, Configurer.CommonObjects.CommunicationClasses.IDeviceService> services) : base(string.Format("{0} ({1})", address, serialPort), address, version, additionalInfo, services)
		{
			this._baudRate = baudRate;
			this._parity = parity;
			this._dataBits = dataBits;
			this._stopBits = stopBits;
			this._serialPort = serialPort;
		}

		/// <summary>
		/// Rebuilds a device from another one with new port settings, reusing the source's version,
		/// info and services. byte.Parse throws when the address text is not a whole number from 0
		/// to 255.
		/// </summary>
		public DeviceModbusSerialCommunication(DeviceModbusSerialCommunication communication, SerialPortDeviceCommunicationSettings settings) : base(string.Format("{0} ({1})", settings.Address, settings.SerialPort), byte.Parse(settings.Address), communication.Version, communication.AdditionalInfo, communication.AvailableServices)
		{
			// Services that load through the communication are pointed at the new settings, which
			// changes the service objects taken from the source communication.
			foreach (var loaderRequiredService in communication.AvailableServices.Values.OfType<ICommunicationRequiredService>())
			{
				loaderRequiredService.Loader.CommunicationSettings = settings;
			}
			this._baudRate = settings.BaudRate;
			this._parity = settings.Parity;
			this._dataBits = settings.DataBits;
			this._stopBits = settings.StopBits;
			this._serialPort = settings.SerialPort;
		}

		public override async Task<DeviceOnlineStatus> CheckIsOnline()
		{
			// Passes all of the current device's parameters; only the first of them is used, and
			// only when no online-check service exists.
			return await this.CheckIsOnline(this.CurrentDevice.AllDeviceParameters);
		}

		private async Task<DeviceOnlineStatus> CheckIsOnline(IEnumerable<Parameter> parameters)
		{			
			try
			{
				// A failure to get the pooled connection lands in the outer catch and gives
				// Offline without logging.
				var comCommunication = CommunicationPool.GetSerialPortConnection(this._serialPort, this._baudRate, this._parity, this._dataBits, this._stopBits);
				try
				{
					var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
					master.Transport.ReadTimeout = ModbusReadTimeout;

					try
					{
						var onlineCheckService = this.GetService<OnlineCheckService>();

						var hashList = new List<int>();

						// Without an online-check service, a successful read of the first
						// parameter counts as online; the value is not compared and nothing is
						// hashed. An empty list gives a null parameter, whose access throws and is
						// logged as Offline.
						if (onlineCheckService == null)
						{
							var parameter = parameters.FirstOrDefault();
							await ((ModbusParameterCommunication)parameter.CommunicationParameters).ReadData(master, this.ModbusAddress, parameter.Value);
						}
						else
						{
							foreach (var parameter in onlineCheckService.OnlineCheckParameters)
							{
								var data = await ((ModbusParameterCommunication)parameter.CommunicationParameters).ReadData(master, this.ModbusAddress, parameter.Value);

								// The first mismatch returns Offline at once, so IdentityHash
								// keeps its earlier value.
								if (!data.Equals(parameter.Value))
								{
									return DeviceOnlineStatus.Offline;
								}

								hashList.Add(((ModbusParameterCommunication)parameter.CommunicationParameters).GetIdentityHashCode(data));
							}
						}

						bool isConflict = false;

						var conflictCheckService = this.GetService<ConflictCheckService>();

						if (conflictCheckService != null)
						{
							// A mismatch only flags a conflict and the loop goes on, so every
							// conflict parameter is read and hashed.
							foreach (var parameter in conflictCheckService.ConflictCheckParameters)
							{
								var data = await ((ModbusParameterCommunication)parameter.CommunicationParameters).ReadData(master, this.ModbusAddress, parameter.Value);

								if (!data.Equals(parameter.Value))
								{
									isConflict = true;
								}

								hashList.Add(((ModbusParameterCommunication)parameter.CommunicationParameters).GetIdentityHashCode(data));
							}
						}

						// Hashes from the online reads come first, then those from the conflict
						// reads. With no services the list is empty but the hash is still set.
						this.IdentityHash = hashList.CalculateCollectionHash().ToString();

						if (isConflict)
						{
							return DeviceOnlineStatus.Conflict;
						}

						return DeviceOnlineStatus.Online;
					}
					catch (Exception exception)
					{
						JalmenexLogging.LogErrorException(typeof(DeviceModbusSerialCommunication), "", "", exception);
						return DeviceOnlineStatus.Offline;
					}
				}
				finally
				{
					CommunicationPool.ReleaseConnection(comCommunication);
				}
			}
			catch (Exception)
			{
				return DeviceOnlineStatus.Offline;
			}
		}

		public override async Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
		{
			// Materialized once so the same list serves both the check and the write.
			var paramList = parameters as IList<Parameter> ?? parameters.ToList();
			var status = await CheckIsOnline(paramList);

			// Conflict is tested before the general not-online case so it gets its own exception.
			if (status == DeviceOnlineStatus.Conflict)
			{
				throw new DeviceConflictException(this.Address);
			}

			if (status != DeviceOnlineStatus.Online)
			{
				throw new DeviceOfflineException(this.Address);
			}

			// A new pooled connection is taken because the online check has already released its
			// own.
			var comCommunication = CommunicationPool.GetSerialPortConnection(this._serialPort, this._baudRate, this._parity, this._dataBits, this._stopBits);
			try
			{
				var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
				master.Transport.WriteTimeout = ModbusWriteTimeout;

				return await this.WriteModbusParameters(master, this.ModbusAddress, paramList);
			}
			finally
			{
				CommunicationPool.ReleaseConnection(comCommunication);
			}
		}

		public override async Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
		{
			var paramList = parameters as IList<Parameter> ?? parameters.ToList();
			// Same check-then-act order as writing, but the master gets a read timeout.
			var status = await CheckIsOnline(paramList);

			if (status == DeviceOnlineStatus.Conflict)
			{
				throw new DeviceConflictException(this.Address);
			}

			if (status != DeviceOnlineStatus.Online)
			{
				throw new DeviceOfflineException(this.Address);
			}

			var comCommunication = CommunicationPool.GetSerialPortConnection(this._serialPort, this._baudRate, this._parity, this._dataBits, this._stopBits);
			try
			{
				var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
				master.Transport.ReadTimeout = ModbusReadTimeout;

				return await this.UpdateModbusParameters(master, this.ModbusAddress, paramList);
			}
			finally
			{
				CommunicationPool.ReleaseConnection(comCommunication);
			}
		}

		public override async Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
		{
			var paramList = parameters as IList<Parameter> ?? parameters.ToList();
			// Reads run only after a passing online check, on a separate pooled connection.
			var status = await CheckIsOnline(paramList);

			if (status == DeviceOnlineStatus.Conflict)
			{
				throw new DeviceConflictException(this.Address);
			}

			if (status != DeviceOnlineStatus.Online)
			{
				throw new DeviceOfflineException(this.Address);
			}

			var comCommunication = CommunicationPool.GetSerialPortConnection(this._serialPort, this._baudRate, this._parity, this._dataBits, this._stopBits);
			try
			{
				var master = ModbusSerialMaster.CreateRtu(comCommunication.Transport);
				master.Transport.ReadTimeout = ModbusReadTimeout;

				return await this.ReadModbusParametersValues(master, this.ModbusAddress, paramList);
			}
			finally
			{
				CommunicationPool.ReleaseConnection(comCommunication);
			}
		}

		public override Task<Device> RereadDevice(string password, CancellationToken cancellationToken)
		{
			// Rereading is not supported for serial devices; this always throws.
			throw new NotSupportedException();
		}
	}
}
