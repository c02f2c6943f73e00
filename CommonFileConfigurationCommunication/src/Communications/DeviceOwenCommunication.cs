/*
 * Talks to one Owen-protocol device on a serial port through a single JalmenexMasterLoader that
 * every read and write shares. Each public read, update or write first runs the private online
 * check. That check reads the parameters listed by an OnlineCheckService and a
 * ConflictCheckService, both found by type name in the services dictionary, sets IdentityHash from
 * the values read, and yields Online, Offline or Conflict. The public call throws on anything but
 * Online. The parameters are then read or written one at a time, and the outcomes are gathered
 * into a ReadWriteResult of successful and failed parameters. ReadParametersValues skips the check
 * and only returns values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonFileConfigurationCommunication.Services;
using CommonFileConfigurationCommunication.Services.JalmenexProtocol;
using Configurer.CommonObjects;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Properties;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Jalmenex.CommonConfiguration.Extensions;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using JallaDex.Types;

namespace CommonFileConfigurationCommunication.Communications
{
	/// <summary>
	/// Only members marked DataMember are serialized; IdentityHash has no such mark, so it is not
	/// part of the stored state and is rebuilt by the next online check.
	/// </summary>
	[DataContract]
	public class DeviceOwenCommunication : IDeviceCommunication
	{
		[DataMember] private AddressLengthType _addressLength;
		[DataMember] public List<Type> KnownTypes { get; private set; }

		public string ProtocolName
		{
			get { return Resources.OwenProtocol; }
		}

		/// <summary>
		/// Display text built as the bus address followed by the port in parentheses, for example
		/// address "16" on a port shown as "COM3" gives "16 (COM3)"; the conflict and offline
		/// exceptions carry this text.
		/// </summary>
		[DataMember] public string Address { get; private set; }

        [DataMember]
        private readonly int _address;

		[DataMember] public string Version { get; private set; }
		/// <summary>
		/// Set at the end of an online check that reaches Online or Conflict; an Offline result
		/// leaves the previous value in place.
		/// </summary>
		public string IdentityHash { get; private set; }

		[DataMember] public string AdditionalInfo { get; private set; }

		/// <summary>
		/// CheckIsOnline() and WriteParameters run their online check over this device's
		/// AllDeviceParameters, so it must be set before either is called.
		/// </summary>
		[DataMember] public Device CurrentDevice { get; set; }

        [DataMember]
        public List<Configurer.CommonObjects.ConfigurationClasses.Parameter> OnlineCheckParameters;

		/// <summary>
		/// Keyed by the simple type name of a service type, without namespace, which is the key
		/// GetService looks up.
		/// </summary>
		[DataMember]
		private Dictionary<string, IDeviceService> _availableServices;

		[DataMember] public Bitmap OnlineImage { get; private set; }

		[DataMember] public Bitmap OfflineImage { get; private set; }

		/// <summary>
		/// Holds the serial settings; every ReadData and WriteData call in this class goes through
		/// this one loader.
		/// </summary>
		[DataMember]
		private readonly JalmenexMasterLoader _loader;

        public DeviceOwenCommunication(OwenSerialPortDeviceCommunicationSettings comSettings, string version, string addInfo, IReadOnlyDictionary<string, IDeviceService> services)
		{
			_addressLength = comSettings.AddressLengthType;
			Address = $"{comSettings.Address} ({comSettings.SerialPort})";

            // int.Parse throws FormatException when comSettings.Address is not a whole number, so
            // construction fails here.
            _address = int.Parse(comSettings.Address);
            Version = version;
			AdditionalInfo = addInfo;
            _loader = new JalmenexMasterLoader { CommunicationSettings = comSettings };

			if (services != null)
			{
				// ToDictionary builds a new dictionary, but the service objects in it are the same
				// instances as in the caller's collection.
				_availableServices = services.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
			}
			else
			{
				// With no services given, only a protocol info service is registered, under the
				// name of IProtocolInfoService. With no online-check service present, the online
				// check falls back to reading a single parameter.
				_availableServices = new Dictionary<string, IDeviceService>();
				AvailableServices.Add(typeof(IProtocolInfoService).Name, new JalmenexProtocolInfo(Resources.OwenProtocol));
			}
		}

		/// <summary>
		/// Builds a communication object for new port settings that keeps the version, extra info
		/// and services of an existing one.
		/// </summary>
		public DeviceOwenCommunication(OwenSerialPortDeviceCommunicationSettings comSettings, DeviceOwenCommunication communication)
			: this(comSettings, communication.Version, communication.AdditionalInfo, communication.AvailableServices)
		{
			_loader = new JalmenexMasterLoader { CommunicationSettings = comSettings };
			// The chained constructor copied only the dictionary, so these are the same service
			// objects the new instance holds; pointing their loaders at comSettings changes them
			// for both the old and the new instance.
			foreach (var ds in communication.AvailableServices.Values.OfType<ICommunicationRequiredService>())
			{
				ds.Loader.CommunicationSettings = comSettings;
			}
		}

		public async Task<DeviceOnlineStatus> CheckIsOnline()
		{
		    // CurrentDevice is dereferenced before the private check's try block, so a null device
		    // throws here instead of giving Offline.
		    return await CheckIsOnline(CurrentDevice.AllDeviceParameters);
		}

        /// <summary>
        /// Any exception inside becomes Offline: failed reads, a cast to the wrong communication
        /// type, or First() on an empty parameter list.
        /// </summary>
        private async Task<DeviceOnlineStatus> CheckIsOnline(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Parameter> parameters)
	    {
	        try
	        {
                var onlineCheckService = this.GetService<OnlineCheckService>();
	            var hashList = new List<int>();

	            // Without an online-check service the device counts as reachable if the first
	            // parameter can be read; the value is not compared and no hash is collected.
	            if (onlineCheckService == null)
	            {
	                var communication = (JalmenexParameterCommunication)parameters.First().CommunicationParameters;
	                await _loader.ReadData(communication.Hash, communication.ChannelIndex, communication.Index);
	            }
	            else
	            {
	                foreach (var parameter in onlineCheckService.OnlineCheckParameters)
	                {
	                    var com = (JalmenexParameterCommunication)parameter.CommunicationParameters;
	                    var val = await com.ReadData(_loader, parameter);
	                    // A value that differs from the expected one ends the check at once,
	                    // before IdentityHash is updated.
	                    if (!val.Equals(parameter.Value)) return DeviceOnlineStatus.Offline;

	                    hashList.Add(com.GetIdentityHashCode(val));
	                }
	            }

	            bool isConflict = false;
	            var conflictService = GetService<ConflictCheckService>();
	            if (conflictService != null)
	            {
	                // Unlike the online loop, a mismatch here does not stop early: every conflict
	                // parameter is read so that all of them feed the hash, and Conflict is
	                // reported only afterwards.
	                foreach (var parameter in conflictService.ConflictCheckParameters)
	                {
	                    var com = (JalmenexParameterCommunication) parameter.CommunicationParameters;
	                    var val = await com.ReadData(_loader, parameter);
	                    if (!val.Equals(parameter.Value)) isConflict = true;
	                    hashList.Add(com.GetIdentityHashCode(val));
	                }
	            }

	            // The hash covers online-check values first, then conflict values, each in the
	            // order of its service's list.
	            IdentityHash = hashList.CalculateCollectionHash().ToString();

                if (isConflict) return DeviceOnlineStatus.Conflict;
	            return DeviceOnlineStatus.Online;
	        }
	        catch (Exception)
	        {
	            return DeviceOnlineStatus.Offline;
	        }
	    }

		public async Task<ReadWriteResult> WriteParameters(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Parameter> parameters)
		{
			// The check runs over the whole device's parameters, not the ones being written, so
			// the fallback reads the device's first parameter.
			var isOnlineStatus = await CheckIsOnline(CurrentDevice.AllDeviceParameters);
			if (isOnlineStatus == DeviceOnlineStatus.Conflict) throw new DeviceConflictException(Address);
			if (isOnlineStatus != DeviceOnlineStatus.Online) throw new DeviceOfflineException(Address);

			return await WriteOwenParameters(parameters);
		}

		public async Task<ReadWriteResult> UpdateParameters(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Parameter> parameters)
		{
			// Materialized once so the online check and the read loop walk the same items without
			// enumerating a lazy sequence twice.
			var paramList = parameters as IList<Configurer.CommonObjects.ConfigurationClasses.Parameter> ?? parameters.ToList();

			var onlineStatus = await CheckIsOnline(paramList);
			if (onlineStatus == DeviceOnlineStatus.Conflict) throw new DeviceConflictException(Address);
			if (onlineStatus != DeviceOnlineStatus.Online) throw new DeviceOfflineException(Address);

			return await UpdateOwenParameters(paramList);
		}

		private async Task<ReadWriteResult> UpdateOwenParameters(IList<Configurer.CommonObjects.ConfigurationClasses.Parameter> parameters)
		{
			const string method = "UpdateOwenParameters";
			var type = typeof(DeviceModbusCommunication);
			var sucessful = new List<Configurer.CommonObjects.ConfigurationClasses.Parameter>();
			var failed = new List<Configurer.CommonObjects.ConfigurationClasses.Parameter>();

			var message = string.Empty;
		    foreach (var parameter in parameters)
		    {
                // The cast sits outside the try, so a parameter with another communication type
                // throws out of the method instead of being counted as failed.
                var parameterCom = (JalmenexParameterCommunication)parameter.CommunicationParameters;
		        try
		        {
                    var value = await parameterCom.ReadData(_loader, parameter);
                    parameter.UpdateValueFromDevice(value);

		            sucessful.Add(parameter);
		        }
		        catch (InvalidOperationException ex)
		        {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
		            // A lost connection marks this parameter and every one not yet processed as
		            // failed and stops the loop; Except(failed) keeps earlier failures from being
		            // added twice. Example: A, B, C, D where B times out and C throws IOException
		            // gives successful [A] and failed [B, C, D] with the disconnect message.
		            failed.AddRange(parameters.Except(sucessful).Except(failed));
		            message = CommonResources.ReadParamsDisconnectError;
		            break;
		        }
		        catch (IOException ex)
		        {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
                    failed.AddRange(parameters.Except(sucessful).Except(failed));
                    message = CommonResources.ReadParamsDisconnectError;
                    break;
                }
                catch (TimeoutException ex)
		        {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
                    // A timeout fails only this parameter and the loop goes on; the timeout
                    // message replaces any earlier message.
                    failed.Add(parameter);
                    message = CommonResources.ReadParamsTimeoutError;
                }
                catch (Exception ex)
                {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
                    failed.Add(parameter);
                    // Other errors keep any earlier message and set the generic one only when none
                    // is set yet.
                    if (string.IsNullOrWhiteSpace(message)) message = CommonResources.ReadUnknownError;
                }
            }

		    // Empty input has no failures and yields a plain success with an empty list.
		    if (!failed.Any()) return new ReadWriteResult(sucessful);
		    // Mixed outcomes give PartialSuccess; with nothing successful the result is Failure,
		    // each carrying the last chosen message.
		    if (sucessful.Any()) return new ReadWriteResult(sucessful, failed, ReadWriteStatus.PartialSuccess, message);
		    return new ReadWriteResult(sucessful, failed, ReadWriteStatus.Failure, message);
        }

		/// <summary>
		/// Reads without an online check and without updating the parameters' values.
		/// </summary>
		public async Task<Dictionary<Configurer.CommonObjects.ConfigurationClasses.Parameter, object>> ReadParametersValues(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Parameter> parameters)
		{
			var result = new Dictionary<Configurer.CommonObjects.ConfigurationClasses.Parameter, object>();
			foreach (var parameter in parameters)
			{
				try
				{
					var value = await ((JalmenexParameterCommunication) parameter.CommunicationParameters).ReadData(_loader, parameter);
				    // Null values and parameters whose read throws are left out, so callers must
				    // expect missing keys.
				    if (value != null)
				    {
				        result[parameter] = value;
				    }
				}
				catch (Exception ex)
				{
					JalmenexLogging.LogErrorException(typeof(DeviceModbusCommunication), "ReadParametersValues",
						$"{parameter.FullName}", ex, "");
				}
			}
			return result;
		}

		#region OwenMethods
		/// <summary>
		/// Applies the same failure rules as UpdateOwenParameters, but also accepts a sequence and
		/// materializes it itself because the disconnect branch enumerates it again.
		/// </summary>
		protected async Task<ReadWriteResult> ReadOwenParameters(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Parameter> parameters)
		{
			const string method = "ReadOwenParameters";
			var type = typeof(DeviceModbusCommunication);
			var sucessful = new List<Configurer.CommonObjects.ConfigurationClasses.Parameter>();
			var failed = new List<Configurer.CommonObjects.ConfigurationClasses.Parameter>();

		    var enumerableParams = parameters as IList<Configurer.CommonObjects.ConfigurationClasses.Parameter> ?? parameters.ToList();
			var message = string.Empty;
		    foreach (var parameter in enumerableParams)
		    {
                var parameterCom = (JalmenexParameterCommunication)parameter.CommunicationParameters;
		        try
		        {
                    var value = await parameterCom.ReadData(_loader, parameter);
                    parameter.UpdateValueFromDevice(value);

		            sucessful.Add(parameter);
		        }
		        catch (InvalidOperationException ex)
		        {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
		            failed.AddRange(enumerableParams.Except(sucessful).Except(failed));
		            message = CommonResources.ReadParamsDisconnectError;
		            break;
		        }
		        catch (IOException ex)
		        {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
                    failed.AddRange(enumerableParams.Except(sucessful).Except(failed));
                    message = CommonResources.ReadParamsDisconnectError;
                    break;
                }
                catch (TimeoutException ex)
		        {
                    JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
                    failed.Add(parameter);
                    message = CommonResources.ReadParamsTimeoutError;
                }
                catch (Exception ex)
                {
		            JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
		            failed.Add(parameter);
		            if (string.IsNullOrWhiteSpace(message)) message = CommonResources.ReadUnknownError;
                }
            }

           	if (!failed.Any()) return new ReadWriteResult(sucessful);
			if (sucessful.Any()) return new ReadWriteResult(sucessful, failed, ReadWriteStatus.PartialSuccess, message);
            return new ReadWriteResult(sucessful, failed, ReadWriteStatus.Failure, message);
        }

		/// <summary>
		/// Logging of start, finish and elapsed time wraps the whole loop; the finally block runs
		/// on every return and on exceptions that escape, such as a failed cast.
		/// </summary>
		protected async Task<ReadWriteResult> WriteOwenParameters(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Parameter> parameters)
		{
			const string method = "WriteOwenParameters";
			var type = GetType();
			var sw = new Stopwatch();
			sw.Start();
			JalmenexLogging.LogMethodStartingFinished(type, method, "", true, "");
			var sucessful = new List<Configurer.CommonObjects.ConfigurationClasses.Parameter>();
			var failed = new List<Configurer.CommonObjects.ConfigurationClasses.Parameter>();
			var message = string.Empty;
			try
			{
			    foreach (var parameter in parameters)
			    {
			        var parameterCom = (JalmenexParameterCommunication) parameter.CommunicationParameters;
				    try
			        {
			            await parameterCom.WriteData(_loader, parameter);
                        // IsChanged is cleared only after WriteData returns, so a parameter whose
                        // write fails stays marked as changed.
                        parameter.IsChanged = false;
                        sucessful.Add(parameter);
			        }
                    catch (InvalidOperationException ex)
                    {
                        JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
                        // Everything not yet written or failed, including the parameter that just
                        // failed, joins the failed list, and writing stops because the connection is
                        // treated as lost.
                        failed = failed.Concat(parameters.Except(sucessful).Except(failed)).ToList();
                        message = CommonResources.WriteParamsDisconnectError;
                        break;
                    }
                    catch (IOException ex)
                    {
                        JalmenexLogging.LogErrorException(type, method, parameter.Name, ex, parameterCom.ToString());
                        failed = failed.Concat(parameters.Except(sucessful).Except(failed)).ToList();
                        message = CommonResources.WriteParamsDisconnectError;
                        break;
		            }
		            catch (TimeoutException)
			        {
				        // Timeouts and other errors here fail only this parameter and let the
				        // remaining writes continue.
				        failed.Add(parameter);
				        message = CommonResources.WriteParamsTimeoutError;
			        }
			        catch (Exception)
			        {
				        failed.Add(parameter);
				        if (string.IsNullOrWhiteSpace(message)) message = CommonResources.WriteUnknownError;
			        }
			    }

			    if (!failed.Any()) return new ReadWriteResult(sucessful);
			    if (sucessful.Any()) return new ReadWriteResult(sucessful, failed, ReadWriteStatus.PartialSuccess, message);
			    return new ReadWriteResult(sucessful, failed, ReadWriteStatus.Failure, message);
			}
			finally
			{
				JalmenexLogging.LogMethodStartingFinished(type, method, "", false, "");
				sw.Stop();
				JalmenexLogging.LogElapsedTime(type, method, sw.Elapsed);
			}
		}

		/// <summary>
		/// Unlike WriteParameters, the online check here uses the requested parameters, so the
		/// fallback reads the first of these.
		/// </summary>
		public async Task<ReadWriteResult> ReadParameters(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Parameter> parameters)
		{
			var paramList = parameters as IList<Configurer.CommonObjects.ConfigurationClasses.Parameter> ?? parameters.ToList();

			var onlineStatus = await CheckIsOnline(paramList);
			if (onlineStatus == DeviceOnlineStatus.Conflict) throw new DeviceConflictException(Address);
			if (onlineStatus != DeviceOnlineStatus.Online) throw new DeviceOfflineException(Address);

			return await ReadOwenParameters(paramList);
		}
		#endregion

		/// <summary>
		/// A file-configured device has no password to read it again with.
		/// </summary>
		public Task<Device> RereadDevice(string password, System.Threading.CancellationToken cancellationToken)
		{
			throw new NotSupportedException();
		}

	    /// <summary>
	    /// Falls back to a new empty dictionary when the field is null; that dictionary is not
	    /// stored, so anything added to it is lost.
	    /// </summary>
	    internal Dictionary<string, IDeviceService> AvailableServices => _availableServices ?? new Dictionary<string, IDeviceService>();
	    /// <summary>
	    /// Looks up typeof(T).Name, so T must be the exact type whose name the service was
	    /// registered under; returns null when the name is absent or the stored service is not a T.
	    /// </summary>
	    public T GetService<T>()
	        where T : class
	    {
	        var name = typeof(T).Name;

	        IDeviceService service;
	        AvailableServices.TryGetValue(name, out service);
            if (service == null) Console.WriteLine();
	        return service as T;
	    }

	    /// <summary>
	    /// Returns the live dictionary when the field is set, so changes made by the caller are
	    /// seen by later GetService calls and online checks.
	    /// </summary>
	    public IDictionary<string, IDeviceService> GetServices()
	    {
	        return AvailableServices;
	    }
	}
}
