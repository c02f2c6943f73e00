using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Коммуникация устройства без подключения. The device is always offline: it offers no
	///     service and every exchange throws DeviceOfflineException. The services it had are kept so
	///     that a real communication can take them back.
	/// </summary>
	[DataContract(IsReference = true)]
	public class DeviceOfflineCommunication : IDeviceCommunication
	{
		[DataMember]
		private Dictionary<string, IDeviceService> _possibleDeviceServices;

		public DeviceOfflineCommunication(IReadOnlyDictionary<string, IDeviceService> possibleDeviceServices, string protocolName, string version)
		{
			_possibleDeviceServices = possibleDeviceServices.ToDictionary(pair => pair.Key, pair => pair.Value);
			ProtocolName = protocolName;
			Version = version;
		}

		public IReadOnlyDictionary<string, IDeviceService> PossibleDeviceServices => _possibleDeviceServices;

		[DataMember]
		public string ProtocolName { get; private set; }

		[DataMember]
		public string Version { get; private set; }

		public string Address => string.Empty;
		public string AdditionalInfo => string.Empty;
		public string IdentityHash => string.Empty;
		public Device CurrentDevice { get; set; }
		public Bitmap OnlineImage => null;
		public Bitmap OfflineImage => null;

		public Task<DeviceOnlineStatus> CheckIsOnline()
		{
			return Task.FromResult(DeviceOnlineStatus.Offline);
		}

		public Task<ReadWriteResult> ReadParameters(IEnumerable<Parameter> parameters)
		{
			throw new DeviceOfflineException(Address);
		}

		public Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
		{
			throw new DeviceOfflineException(Address);
		}

		public Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
		{
			throw new DeviceOfflineException(Address);
		}

		public Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
		{
			throw new DeviceOfflineException(Address);
		}

		public Task<Device> RereadDevice(string password, CancellationToken cancellationToken)
		{
			throw new DeviceOfflineException(Address);
		}

		public T GetService<T>() where T : class
		{
			return null;
		}

		/// <summary>
		/// The kept services, so that another offline or online communication can carry them on.
		/// </summary>
		public IDictionary<string, IDeviceService> GetServices()
		{
			return new Dictionary<string, IDeviceService>(_possibleDeviceServices);
		}
	}
}
